/*
 * Supplies one shared TradeProvider implementation, loaded by type name from the Data assembly
 * when this class is first initialized.
 */
namespace Dorretec.AccountCenter.Business
{
    using Dorretec.Core;
    using Dorretec.Entities;
    using Dorretec.Entities.Sales;
    using System.Data.Common;
    using System.Runtime.CompilerServices;

    public abstract class TradeMasterProvider : TradeProvider
    {
        /// <summary>
        /// Built once at type initialization; the as-cast leaves it null if the loaded object is
        /// not a TradeMasterProvider.
        /// </summary>
        private static readonly TradeMasterProvider _defaultInstance = (DataProviders.CreateInstance("Dorretec.AccountCenter.Data.BusinessData,Dorretec.AccountCenter.Data") as TradeMasterProvider);

        protected TradeMasterProvider()
        {
        }

        public static TradeMasterProvider CreateInstance()
        {
            // Every caller gets this same instance, or null.
            return _defaultInstance;
        }
    }
}
