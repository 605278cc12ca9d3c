/*
 * Sets up a fresh database from schema.sql, then drives library code the way a caller would:
 * writes two purchase orders in one transaction and reads them back, lists the concrete type
 * behind each provider factory, and checks TaskPrintInfo.OrdersCount. It then queues three subsite
 * e-mails and runs SubsiteEmailJob once on a hand-built configuration node. Main owns the one open
 * connection, and the helpers Execute and Print borrow it for each command.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Net.Configuration;
using System.Xml;
using Dorretec.AccountCenter.Business;
using Dorretec.AccountCenter.Comments;
using Dorretec.AccountCenter.Profile;
using Dorretec.Entities.Sales;
using Dorretec.Jobs;
using Dorretec.SaleSystem.Comments;
using Dorretec.SaleSystem.Member;

namespace Example
{
    /// <summary>
    /// Does a library caller's part: writes purchase orders, asks each factory for its provider,
    /// counts a print task's orders, and runs the subsite e-mail job as the scheduler would.
    /// </summary>
    class Program
    {
        static void Main()
        {
            // File.Delete does not throw when the file is absent, so a first run works the same as
            // a repeat run.
            File.Delete("example.db");
            using (DbConnection connection = Open())
            {
                // The schema script runs as a single command, with no @Now parameter because no
                // extra argument is passed.
                Execute(connection, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));

                // Both orders commit together; if either call throws, disposing the uncommitted
                // transaction rolls it back.
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    PurchaseOrderProvider.CreateInstance().CreatePurchaseOrder(new OrderInfo { OrderId = "PO-1001", OrderTotal = 120.50m }, transaction);
                    PurchaseOrderProvider.CreateInstance().CreatePurchaseOrder(new OrderInfo { OrderId = "PO-1002", OrderTotal = 88m }, transaction);
                    transaction.Commit();
                }
                Console.WriteLine("Purchase orders:");
                Print(connection, "SELECT OrderId, OrderTotal FROM PurchaseOrders ORDER BY OrderId");

                Console.WriteLine("Providers:");
                foreach (object provider in new object[] {
                    TradeMasterProvider.CreateInstance(), TradeSubsiteProvider.CreateInstance(), PurchaseOrderProvider.CreateInstance(),
                    CommentMasterDataProvider.CreateInstance(), CommentSubsiteDataProvider.CreateInstance(),
                    PersonalMasterProvider.CreateInstance(), PersonalSubsiteProvider.CreateInstance(),
                    CommentMasterProvider.CreateInstance(), CommentSubsiteProvider.CreateInstance(),
                    MemberMasterProvider.CreateInstance(), MemberSubsiteProvider.CreateInstance() })
                {
                    // Prints each provider's base type name, its concrete type and its assembly,
                    // so the output shows which implementation each factory returned.
                    Console.WriteLine("  " + provider.GetType().BaseType.Name + " -> " + provider.GetType().FullName + ", " + provider.GetType().Assembly.GetName().Name);
                }

                DataTable orders = new DataTable();
                orders.Columns.Add("OrderId");
                orders.Rows.Add("PO-1001");
                orders.Rows.Add("PO-1002");
                orders.Rows.Add("PO-1003");
                // The same property is read on a table of three rows and on an instance whose
                // Orders was never set.
                Console.WriteLine("TaskPrintInfo.OrdersCount: {0} for a table of three rows, {1} with no Orders",
                    new TaskPrintInfo { Orders = orders }.OrdersCount, new TaskPrintInfo().OrdersCount);

                // Clearing the pickup directory first means any .eml files listed after the job
                // runs come from this run.
                string mail = ((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).SpecifiedPickupDirectory.PickupDirectoryLocation;
                Directory.CreateDirectory(mail);
                foreach (string file in Directory.GetFiles(mail))
                    File.Delete(file);
                // All three INSERTs share the one @Now value, so each row starts with the same
                // NextTryTime. Row 2's EmailTo is not a well-formed address, and the final query
                // shows which rows are still queued and their failure counts.
                Execute(connection,
                    "INSERT INTO SubsiteEmails (EmailId, EmailTo, Subject, Body, NextTryTime) VALUES (1, 'shop1@example.com', 'Order PO-1001', 'Your order has shipped.', @Now);" +
                    "INSERT INTO SubsiteEmails (EmailId, EmailTo, Subject, Body, NextTryTime) VALUES (2, 'not an address', 'Order PO-1002', 'Your order has shipped.', @Now);" +
                    "INSERT INTO SubsiteEmails (EmailId, EmailTo, Subject, Body, NextTryTime) VALUES (3, 'shop2@example.com', 'Order PO-1003', 'Your order has shipped.', @Now);",
                    DateTime.Now);
                XmlDocument job = new XmlDocument();
                // The settings go in as attributes of the root element, which is passed to Execute
                // as the job's configuration node.
                job.LoadXml("<job failureInterval=\"15\" numberOfTries=\"3\" />");
                new SubsiteEmailJob().Execute(job.DocumentElement);

                Console.WriteLine("Sent e-mails:");
                foreach (string file in Directory.GetFiles(mail, "*.eml"))
                    Console.WriteLine("  " + file);
                Console.WriteLine("Still queued:");
                Print(connection, "SELECT EmailId, EmailTo, NumberOfFailures, NextTryTime FROM SubsiteEmails");
            }
        }

        /// <summary>
        /// The provider name and connection string both come from the "Dorretec" entry in the
        /// config file. The connection is returned already open, and the caller must dispose it.
        /// </summary>
        static DbConnection Open()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["Dorretec"];
            DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            connection.Open();
            return connection;
        }

        static void Execute(DbConnection connection, string sql, params object[] now)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (now.Length > 0)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@Now";
                    parameter.Value = now[0];
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }

        static void Print(DbConnection connection, string sql)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // GetValues fills the array in column order, and string.Join then writes
                        // each row as one line with the columns separated by " | ".
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        Console.WriteLine("  " + string.Join(" | ", row));
                    }
                }
            }
        }
    }
}
