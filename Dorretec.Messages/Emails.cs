/*
 * Delivers queued e-mails from the SubsiteEmails table. SendSubsiteEmails opens the connection
 * named in configuration, copies the delivery method and pickup folder into an SmtpClient, and
 * reads every row whose NextTryTime has passed into memory. It then sends each row and, through
 * CreateCommand, either deletes it or stores a raised failure count and a later NextTryTime. Rows
 * are handled one at a time in EmailId order, with no transaction around them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Net.Configuration;
using System.Net.Mail;

namespace Dorretec.Messages
{
    public static class Emails
    {
        /// <summary>
        /// The connection string, in the application's configuration, of the database that holds the
        /// e-mail queue; its providerName picks the ADO.NET provider.
        /// </summary>
        private const string ConnectionStringName = "Dorretec";

        /// <summary>
        /// Sends every queued subsite e-mail that is due, through the SmtpClient that the
        /// application's system.net/mailSettings configure. A sent e-mail leaves the queue; one that
        /// fails is tried again failureInterval minutes later, and leaves the queue once it has
        /// failed numberOfTries times.
        /// </summary>
        public static void SendSubsiteEmails(int failureInterval, int numberOfTries)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[ConnectionStringName];
            // The providerName of the connection string selects the factory, so the same code runs
            // against whichever ADO.NET provider the configuration registers.
            DbProviderFactory factory = DbProviderFactories.GetFactory(settings.ProviderName);
            // The connection and the SmtpClient stay open until every due row has been handled,
            // and both are disposed together at the end.
            using (DbConnection connection = factory.CreateConnection())
            using (SmtpClient smtp = new SmtpClient())
            {
                // Mono's SmtpClient takes only the network settings from the configuration.
                SmtpSection mailSettings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                // With SpecifiedPickupDirectory each sent message is written as a file into the
                // copied folder, which is where the tests look for .eml files.
                smtp.DeliveryMethod = mailSettings.DeliveryMethod;
                smtp.PickupDirectoryLocation = mailSettings.SpecifiedPickupDirectory.PickupDirectoryLocation;
                connection.ConnectionString = settings.ConnectionString;
                connection.Open();
                // One timestamp serves both the due check and every reschedule: with now at 10:00
                // and failureInterval 15, a failed e-mail gets NextTryTime 10:15 however long the
                // earlier sends took.
                DateTime now = DateTime.Now;
                // All due rows are copied out and the reader is closed before any DELETE or UPDATE
                // runs, because many providers allow no other command on a connection while a
                // reader is open on it.
                List<object[]> due = new List<object[]>();
                using (DbCommand select = CreateCommand(connection,
                    "SELECT EmailId, EmailTo, Subject, Body, NumberOfFailures FROM SubsiteEmails WHERE NextTryTime <= @Now ORDER BY EmailId",
                    "@Now", now))
                using (DbDataReader reader = select.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Indexes follow the SELECT list: 0 EmailId, 1 EmailTo, 2 Subject, 3 Body,
                        // 4 NumberOfFailures.
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        due.Add(row);
                    }
                }

                foreach (object[] row in due)
                {
                    object emailId = row[0];
                    // Convert.ToInt32 accepts whichever integer type the provider returns for the
                    // column, such as Int64.
                    int failures = Convert.ToInt32(row[4]);
                    bool sent;
                    // Any exception while building or sending counts as a failure, including the
                    // FormatException that MailMessage raises for an address it cannot parse, so
                    // one bad row does not stop the rest.
                    try
                    {
                        using (MailMessage message = new MailMessage())
                        {
                            message.To.Add((string)row[1]);
                            message.Subject = (string)row[2];
                            message.Body = (string)row[3];
                            smtp.Send(message);
                        }
                        sent = true;
                    }
                    catch (Exception)
                    {
                        sent = false;
                        failures++;
                    }

                    // A sent e-mail, or one whose raised count has reached numberOfTries, is
                    // deleted; otherwise the count and the next try are stored. With numberOfTries
                    // 2, the first failure stores 1 and the second deletes the row; with 1 or
                    // less, the first failure deletes it.
                    DbCommand update = (sent || failures >= numberOfTries)
                        ? CreateCommand(connection, "DELETE FROM SubsiteEmails WHERE EmailId = @EmailId", "@EmailId", emailId)
                        : CreateCommand(connection, "UPDATE SubsiteEmails SET NumberOfFailures = @NumberOfFailures, NextTryTime = @NextTryTime WHERE EmailId = @EmailId",
                            "@NumberOfFailures", failures, "@NextTryTime", now.AddMinutes(failureInterval), "@EmailId", emailId);
                    using (update)
                    {
                        update.ExecuteNonQuery();
                    }
                }
            }
        }

        private static DbCommand CreateCommand(DbConnection connection, string sql, params object[] parameters)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < parameters.Length; i += 2)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = (string)parameters[i];
                parameter.Value = parameters[i + 1];
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }
}
