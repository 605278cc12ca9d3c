/*
 * Abstract contract for saving an order within a caller-supplied database transaction, plus a
 * factory that loads the concrete class by assembly-qualified type name.
 */
namespace Dorretec.AccountCenter.Business
{
    using Dorretec.Core;
    using Dorretec.Entities.Sales;
    using System.Data.Common;

    public abstract class PurchaseOrderProvider
    {
        protected PurchaseOrderProvider()
        {
        }

        public abstract bool CreatePurchaseOrder(OrderInfo order, DbTransaction dbTran);
        public static PurchaseOrderProvider CreateInstance()
        {
            // The lookup runs on each call, and the explicit cast throws if the loaded object is
            // not a PurchaseOrderProvider.
            return (PurchaseOrderProvider)DataProviders.CreateInstance("Dorretec.AccountCenter.DistributionData.PurchaseOrderData,Dorretec.AccountCenter.DistributionData");
        }
    }
}
