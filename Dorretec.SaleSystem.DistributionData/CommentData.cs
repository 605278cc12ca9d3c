/*
 * CommentData here adds no members; CommentSubsiteProvider.CreateInstance returns one, per
 * LibraryTests.
 */
using Dorretec.SaleSystem.Comments;

namespace Dorretec.SaleSystem.DistributionData
{
    public class CommentData : CommentSubsiteProvider
    {
    }
}
