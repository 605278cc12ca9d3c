/*
 * Builds one member provider from the distribution data assembly on first use and returns it from
 * every CreateInstance call.
 */
using Dorretec.Core;
namespace Dorretec.SaleSystem.Member
{
    public abstract class MemberSubsiteProvider : MemberProvider
    {
        private static readonly MemberSubsiteProvider _defaultInstance;
        static MemberSubsiteProvider()
        {
            // A failed as cast leaves the field null, so CreateInstance then returns null.
            _defaultInstance = (DataProviders.CreateInstance("Dorretec.SaleSystem.DistributionData.MemberData,Dorretec.SaleSystem.DistributionData") as MemberSubsiteProvider);
        }
        public static MemberSubsiteProvider CreateInstance()
        {
            return MemberSubsiteProvider._defaultInstance;
        }
    }
}
