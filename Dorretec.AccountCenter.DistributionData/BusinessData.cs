/*
 * BusinessData here adds no members; TradeSubsiteProvider.CreateInstance returns one, per
 * LibraryTests.
 */
using Dorretec.AccountCenter.Business;

namespace Dorretec.AccountCenter.DistributionData
{
    public class BusinessData : TradeSubsiteProvider
    {
    }
}
