/*
 * Reads retry settings from a job's XML node and passes them to Emails.SendSubsiteEmails; missing
 * attributes keep the current field values, and unparsable ones reset to the defaults.
 */
using System.Data.SqlClient;
using System.Xml;
using System.Globalization;
using Dorretec.Core.Jobs;
using Dorretec.Messages;

namespace Dorretec.Jobs
{
    public class SubsiteEmailJob : IJob
    {
        /// <summary>
        /// Fields persist across Execute calls on one instance, so an attribute omitted later keeps
        /// any earlier parsed value.
        /// </summary>
        int failureInterval = 15;
        int numberOfTries = 3;

        public void Execute(XmlNode node)
        {
            // A null node sends nothing.
            if (null == node) return;

            XmlAttribute failureIntervalAttribute = node.Attributes["failureInterval"];
            XmlAttribute numberOfTriesAttribute = node.Attributes["numberOfTries"];

            if (null != failureIntervalAttribute)
            {
                try
                {
                    // Invariant culture makes parsing independent of server locale; text like
                    // "abc" or an overflowing number lands in the catch.
                    this.failureInterval = int.Parse(failureIntervalAttribute.Value, CultureInfo.InvariantCulture);
                }
                catch
                {
                    this.failureInterval = 15;
                }
            }

            if (null != numberOfTriesAttribute)
            {
                try
                {
                    this.numberOfTries = int.Parse(numberOfTriesAttribute.Value, CultureInfo.InvariantCulture);
                }
                catch
                {
                    this.numberOfTries = 3;
                }
            }
            #region 分销商邮件开始发送
            Emails.SendSubsiteEmails(failureInterval, numberOfTries);
            #endregion
        }
    }
}
