/*
 * MemberData here adds no members; MemberSubsiteProvider.CreateInstance returns one, per
 * LibraryTests.
 */
using Dorretec.SaleSystem.Member;

namespace Dorretec.SaleSystem.DistributionData
{
    public class MemberData : MemberSubsiteProvider
    {
    }
}
