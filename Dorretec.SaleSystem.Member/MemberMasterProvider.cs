/*
 * Holds one member provider, created once by the static constructor, which every CreateInstance
 * call returns.
 */
using Dorretec.Core;
namespace Dorretec.SaleSystem.Member
{
    public abstract class MemberMasterProvider : MemberProvider
    {
        private static readonly MemberMasterProvider _defaultInstance;
        static MemberMasterProvider()
        {
            // If the created object is not a MemberMasterProvider, the as cast stores null.
            _defaultInstance = (DataProviders.CreateInstance("Dorretec.SaleSystem.Data.MemberData,Dorretec.SaleSystem.Data") as MemberMasterProvider);
        }
        public static MemberMasterProvider CreateInstance()
        {
            return MemberMasterProvider._defaultInstance;
        }
    }
}
