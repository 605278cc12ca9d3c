/*
 * CommentData adds no members; CommentMasterDataProvider.CreateInstance returns one, as
 * LibraryTests checks.
 */
using Dorretec.AccountCenter.Comments;

namespace Dorretec.AccountCenter.Data
{
    public class CommentData : CommentMasterDataProvider
    {
    }
}
