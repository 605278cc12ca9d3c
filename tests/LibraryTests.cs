/*
 * Checks the Dorretec libraries: that each provider factory hands out its named data class, that
 * the tested factories cache one instance while PurchaseOrderProvider builds a new one per call,
 * that a purchase order is stored only when its transaction commits, and that
 * TaskPrintInfo.OrdersCount counts table rows.
 */
using System;
using System.Data;
using System.Data.Common;
using Dorretec.AccountCenter.Business;
using Dorretec.AccountCenter.Comments;
using Dorretec.AccountCenter.Profile;
using Dorretec.Entities.Sales;
using Dorretec.SaleSystem.Comments;
using Dorretec.SaleSystem.Member;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        [Fact]
        public void Factories_hand_out_their_named_data_classes()
        {
            // FullName is compared because the Data and DistributionData namespaces use the same
            // class names, so only the namespace tells a master class from a subsite one.
            Assert.Equal("Dorretec.AccountCenter.Data.BusinessData", TradeMasterProvider.CreateInstance().GetType().FullName);
            Assert.Equal("Dorretec.AccountCenter.DistributionData.BusinessData", TradeSubsiteProvider.CreateInstance().GetType().FullName);
            Assert.Equal("Dorretec.AccountCenter.Data.CommentData", CommentMasterDataProvider.CreateInstance().GetType().FullName);
            Assert.Equal("Dorretec.AccountCenter.DistributionData.CommentData", CommentSubsiteDataProvider.CreateInstance().GetType().FullName);
            Assert.Equal("Dorretec.AccountCenter.Data.ProfileData", PersonalMasterProvider.CreateInstance().GetType().FullName);
            Assert.Equal("Dorretec.AccountCenter.DistributionData.ProfileData", PersonalSubsiteProvider.CreateInstance().GetType().FullName);
            Assert.Equal("Dorretec.SaleSystem.Data.CommentData", CommentMasterProvider.CreateInstance().GetType().FullName);
            Assert.Equal("Dorretec.SaleSystem.DistributionData.CommentData", CommentSubsiteProvider.CreateInstance().GetType().FullName);
            Assert.Equal("Dorretec.SaleSystem.Data.MemberData", MemberMasterProvider.CreateInstance().GetType().FullName);
            Assert.Equal("Dorretec.SaleSystem.DistributionData.MemberData", MemberSubsiteProvider.CreateInstance().GetType().FullName);
            Assert.Equal("Dorretec.AccountCenter.DistributionData.PurchaseOrderData", PurchaseOrderProvider.CreateInstance().GetType().FullName);

            // Assert.Same checks both calls return the identical object, so these two factories
            // cache their instance.
            Assert.Same(TradeMasterProvider.CreateInstance(), TradeMasterProvider.CreateInstance());
            Assert.Same(MemberSubsiteProvider.CreateInstance(), MemberSubsiteProvider.CreateInstance());
            // PurchaseOrderProvider gives a new object on each call.
            Assert.NotSame(PurchaseOrderProvider.CreateInstance(), PurchaseOrderProvider.CreateInstance());
        }

        [Fact]
        public void A_purchase_order_is_written_only_when_its_transaction_commits()
        {
            // A fresh database, so PO-1 and PO-2 do not already exist.
            using (DbConnection connection = Database.Create())
            {
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    // CreatePurchaseOrder returns true because the insert affects one row inside
                    // the still-open transaction.
                    Assert.True(PurchaseOrderProvider.CreateInstance().CreatePurchaseOrder(new OrderInfo { OrderId = "PO-1", OrderTotal = 12.5m }, transaction));
                    transaction.Commit();
                }
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    // This insert also returns true; only the rollback that follows decides that
                    // the row is not kept.
                    Assert.True(PurchaseOrderProvider.CreateInstance().CreatePurchaseOrder(new OrderInfo { OrderId = "PO-2", OrderTotal = 3m }, transaction));
                    transaction.Rollback();
                }

                // Both queries run outside any transaction after both have ended; Convert turns
                // whatever numeric type the provider returns into decimal and long for comparison.
                Assert.Equal(12.5m, Convert.ToDecimal(Database.Execute(connection, "SELECT OrderTotal FROM PurchaseOrders WHERE OrderId = 'PO-1'")));
                Assert.Equal(0L, Convert.ToInt64(Database.Execute(connection, "SELECT COUNT(*) FROM PurchaseOrders WHERE OrderId = 'PO-2'")));
            }
        }

        [Fact]
        public void OrdersCount_counts_the_rows_of_the_orders_table()
        {
            DataTable orders = new DataTable();
            orders.Columns.Add("OrderId");
            orders.Rows.Add("PO-1");
            orders.Rows.Add("PO-2");

            // Two rows in the Orders table give a count of 2.
            Assert.Equal(2, new TaskPrintInfo { Orders = orders }.OrdersCount);
            // A TaskPrintInfo with no Orders table set counts 0 rather than throwing.
            Assert.Equal(0, new TaskPrintInfo().OrdersCount);
        }
    }
}
