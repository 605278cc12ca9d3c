/*
 * Inserts one PurchaseOrders row per order inside a transaction the caller owns;
 * PurchaseOrderProvider.CreateInstance hands out this class.
 */
using System.Data.Common;
using Dorretec.AccountCenter.Business;
using Dorretec.Entities.Sales;

namespace Dorretec.AccountCenter.DistributionData
{
    public class PurchaseOrderData : PurchaseOrderProvider
    {
        /// <summary>
        /// Runs on the transaction's own connection and enlists the command in it, so the row
        /// commits or rolls back with the caller's other work; returns true when the insert affects
        /// a row.
        /// </summary>
        public override bool CreatePurchaseOrder(OrderInfo order, DbTransaction dbTran)
        {
            using (DbCommand command = dbTran.Connection.CreateCommand())
            {
                command.Transaction = dbTran;
                command.CommandText = "INSERT INTO PurchaseOrders (OrderId, OrderTotal) VALUES (@OrderId, @OrderTotal)";
                AddParameter(command, "@OrderId", order.OrderId);
                AddParameter(command, "@OrderTotal", order.OrderTotal);
                return command.ExecuteNonQuery() > 0;
            }
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
    }
}
