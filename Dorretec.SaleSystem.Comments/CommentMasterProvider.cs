/*
 * Builds one shared comment provider from a type named in a string, and returns that same object
 * on every CreateInstance call.
 */
namespace Dorretec.SaleSystem.Comments
{
    using Dorretec.Core;

    public abstract class CommentMasterProvider : CommentProvider
    {
        private static readonly CommentMasterProvider _defaultInstance;

        static CommentMasterProvider()
        {
            // The as cast stores null here if the created object is not a CommentMasterProvider.
            _defaultInstance = DataProviders.CreateInstance("Dorretec.SaleSystem.Data.CommentData,Dorretec.SaleSystem.Data") as CommentMasterProvider;
        }

        public static CommentMasterProvider CreateInstance()
        {
            return _defaultInstance;
        }
    }
}
