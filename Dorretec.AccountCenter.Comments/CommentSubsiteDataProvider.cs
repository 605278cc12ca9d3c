/*
 * Creates this comment provider once, on first use of the class, and gives that same object to
 * each caller of CreateInstance.
 */
using Dorretec.Core;

namespace Dorretec.AccountCenter.Comments
{
    public abstract class CommentSubsiteDataProvider : CommentDataProvider
    {
        private static readonly CommentSubsiteDataProvider _defaultInstance;

        static CommentSubsiteDataProvider()
        {
            // A created object of another type makes the as cast give null, which CreateInstance
            // then returns.
            _defaultInstance = DataProviders.CreateInstance("Dorretec.AccountCenter.DistributionData.CommentData,Dorretec.AccountCenter.DistributionData") as CommentSubsiteDataProvider;
        }

        public static CommentSubsiteDataProvider CreateInstance()
        {
            return _defaultInstance;
        }

        protected CommentSubsiteDataProvider()
        {
        }
    }
}
