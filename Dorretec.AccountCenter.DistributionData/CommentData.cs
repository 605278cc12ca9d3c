/*
 * CommentData here adds no members; CommentSubsiteDataProvider.CreateInstance returns one, per
 * LibraryTests.
 */
using Dorretec.AccountCenter.Comments;

namespace Dorretec.AccountCenter.DistributionData
{
    public class CommentData : CommentSubsiteDataProvider
    {
    }
}
