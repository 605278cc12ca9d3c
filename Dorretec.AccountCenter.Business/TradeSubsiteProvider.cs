/*
 * Supplies one shared TradeProvider implementation, loaded by type name from the DistributionData
 * assembly when this class is first initialized.
 */
namespace Dorretec.AccountCenter.Business
{
    using Dorretec.Core;
    using Dorretec.Entities.Sales;
    using System.Data.Common;
    using System.Runtime.CompilerServices;

    public abstract class TradeSubsiteProvider : TradeProvider
    {
        /// <summary>
        /// Built once at type initialization; the as-cast leaves it null if the loaded object is
        /// not a TradeSubsiteProvider.
        /// </summary>
        private static readonly TradeSubsiteProvider _defaultInstance = (DataProviders.CreateInstance("Dorretec.AccountCenter.DistributionData.BusinessData,Dorretec.AccountCenter.DistributionData") as TradeSubsiteProvider);

        protected TradeSubsiteProvider()
        {
        }

        /// <summary>
        /// Every caller gets this same instance, or null.
        /// </summary>
        public static TradeSubsiteProvider CreateInstance()
        {
            return _defaultInstance;
        }
    }
}
