/*
 * Runs SubsiteEmailJob against a fresh e-mail queue and a clean mail folder, passing its settings
 * as attributes of a job element. The tests check that only due e-mails are sent and removed, that
 * a null node sends nothing, that a failing address is rescheduled after failureInterval minutes
 * and dropped after numberOfTries failures, and that an unreadable attribute falls back to a
 * default.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Xml;
using Dorretec.Jobs;
using Xunit;

namespace Tests
{
    public class SubsiteEmailJobTests
    {
        /// <summary>
        /// The tests expect sent mail as .eml files here, so the configuration's pickup directory
        /// must name this folder.
        /// </summary>
        const string MailFolder = "/tmp/dorretec-tests-mail";
        const string Queue = "INSERT INTO SubsiteEmails (EmailId, EmailTo, Subject, Body, NextTryTime) VALUES (@p0, @p1, 'Order', 'Shipped.', @p2)";

        static DbConnection CreateQueue()
        {
            // The folder is emptied so file counts see only the current test's mail.
            if (Directory.Exists(MailFolder))
                Directory.Delete(MailFolder, true);
            Directory.CreateDirectory(MailFolder);
            return Database.Create();
        }

        /// <summary>
        /// The job receives the job element itself, whose attributes carry failureInterval and
        /// numberOfTries.
        /// </summary>
        static void Run(string node)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(node);
            new SubsiteEmailJob().Execute(document.DocumentElement);
        }

        static object Column(DbConnection connection, string column, int emailId)
        {
            // The column name is concatenated into the SQL; the tests pass only fixed names here.
            return Database.Execute(connection, "SELECT " + column + " FROM SubsiteEmails WHERE EmailId = @p0", emailId);
        }

        [Fact]
        public void Due_emails_are_sent_and_leave_the_queue()
        {
            using (DbConnection connection = CreateQueue())
            {
                // E-mail 1 became due a minute ago; e-mail 2 is not due for 30 minutes.
                Database.Execute(connection, Queue, 1, "shop1@example.com", DateTime.Now.AddMinutes(-1));
                Database.Execute(connection, Queue, 2, "shop2@example.com", DateTime.Now.AddMinutes(30));

                Run("<job failureInterval=\"15\" numberOfTries=\"3\" />");

                string[] sent = Directory.GetFiles(MailFolder, "*.eml");
                // Only the due e-mail produces a file, addressed to its recipient.
                Assert.Single(sent);
                Assert.Contains("To: shop1@example.com", File.ReadAllText(sent[0]));
                // The sent e-mail's row is gone, so the lookup returns null.
                Assert.Null(Column(connection, "EmailId", 1));
                // The e-mail that is not yet due keeps its row with no failures counted.
                Assert.Equal(0, Convert.ToInt32(Column(connection, "NumberOfFailures", 2)));
            }
        }

        [Fact]
        public void Without_a_configuration_node_nothing_is_sent()
        {
            using (DbConnection connection = CreateQueue())
            {
                Database.Execute(connection, Queue, 1, "shop1@example.com", DateTime.Now.AddMinutes(-1));

                // A null node makes the job do nothing: no file is written and the queued row
                // stays.
                new SubsiteEmailJob().Execute(null);

                Assert.Empty(Directory.GetFiles(MailFolder));
                Assert.NotNull(Column(connection, "EmailId", 1));
            }
        }

        [Fact]
        public void A_failing_email_is_retried_after_the_interval_and_dropped_after_the_last_try()
        {
            using (DbConnection connection = CreateQueue())
            {
                // An unparseable address makes each send attempt fail without writing any file.
                Database.Execute(connection, Queue, 1, "not an address", DateTime.Now.AddMinutes(-1));

                Run("<job failureInterval=\"10\" numberOfTries=\"2\" />");
                // The first failure counts 1, below numberOfTries 2, so the row is kept and
                // rescheduled.
                Assert.Equal(1, Convert.ToInt32(Column(connection, "NumberOfFailures", 1)));
                double minutes = (Convert.ToDateTime(Column(connection, "NextTryTime", 1)) - DateTime.Now).TotalMinutes;
                // NextTryTime was set to 10 minutes after the job's start, so a little under 10
                // minutes remain when read; 9 to 10 allows for elapsed time.
                Assert.InRange(minutes, 9, 10);

                // Running again at once does nothing, since the e-mail is not due for about 10
                // more minutes; the count stays 1.
                Run("<job failureInterval=\"10\" numberOfTries=\"2\" />");
                Assert.Equal(1, Convert.ToInt32(Column(connection, "NumberOfFailures", 1)));

                // Moving NextTryTime into the past makes the e-mail due again, so the next run is
                // its second failure, which reaches numberOfTries 2 and deletes the row.
                Database.Execute(connection, "UPDATE SubsiteEmails SET NextTryTime = @p0", DateTime.Now.AddMinutes(-1));
                Run("<job failureInterval=\"10\" numberOfTries=\"2\" />");
                Assert.Null(Column(connection, "EmailId", 1));
                Assert.Empty(Directory.GetFiles(MailFolder));
            }
        }

        [Fact]
        public void A_malformed_attribute_falls_back_to_its_default()
        {
            using (DbConnection connection = CreateQueue())
            {
                Database.Execute(connection, Queue, 1, "not an address", DateTime.Now.AddMinutes(-1));

                // failureInterval is not a number; the reschedule the test expects, 14 to 15
                // minutes ahead, shows a default of 15.
                Run("<job failureInterval=\"soon\" numberOfTries=\"3\" />");

                double minutes = (Convert.ToDateTime(Column(connection, "NextTryTime", 1)) - DateTime.Now).TotalMinutes;
                Assert.InRange(minutes, 14, 15);
            }
        }
    }
}
