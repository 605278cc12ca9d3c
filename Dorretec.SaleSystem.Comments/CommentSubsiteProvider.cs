/*
 * Holds one subsite comment provider, created once from a CommentData type in another assembly and
 * returned to every caller.
 */
namespace Dorretec.SaleSystem.Comments
{
    using Dorretec.Core;

    public abstract class CommentSubsiteProvider : CommentProvider
    {
        private static readonly CommentSubsiteProvider _defaultInstance;

        static CommentSubsiteProvider()
        {
            // This runs once before the class is first used; if the as cast fails, null is stored
            // and CreateInstance then returns null.
            _defaultInstance = DataProviders.CreateInstance("Dorretec.SaleSystem.DistributionData.CommentData,Dorretec.SaleSystem.DistributionData") as CommentSubsiteProvider;
        }

        public static CommentSubsiteProvider CreateInstance()
        {
            return _defaultInstance;
        }
    }
}
