using System.Xml;

namespace Dorretec.Core.Jobs
{
    /// <summary>
    /// A scheduled job; the job scheduler calls Execute with the job's configuration node.
    /// </summary>
    public interface IJob
    {
        void Execute(XmlNode node);
    }
}
