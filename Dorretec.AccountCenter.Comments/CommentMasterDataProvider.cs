/*
 * Keeps a single comment provider, built on first use of the class and returned by every
 * CreateInstance call.
 */
using Dorretec.Core;

namespace Dorretec.AccountCenter.Comments
{
    public abstract class CommentMasterDataProvider : CommentDataProvider
    {
        private static readonly CommentMasterDataProvider _defaultInstance;

        static CommentMasterDataProvider()
        {
            // If the created object is not this type, the as cast yields null, so CreateInstance
            // returns null.
            _defaultInstance = DataProviders.CreateInstance("Dorretec.AccountCenter.Data.CommentData,Dorretec.AccountCenter.Data") as CommentMasterDataProvider;
        }

        public static CommentMasterDataProvider CreateInstance()
        {
            return _defaultInstance;
        }

        protected CommentMasterDataProvider()
        {
        }
    }
}
