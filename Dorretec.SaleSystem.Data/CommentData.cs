/*
 * CommentData adds no members; CommentMasterProvider.CreateInstance returns one, as LibraryTests
 * checks.
 */
using Dorretec.SaleSystem.Comments;

namespace Dorretec.SaleSystem.Data
{
    public class CommentData : CommentMasterProvider
    {
    }
}
