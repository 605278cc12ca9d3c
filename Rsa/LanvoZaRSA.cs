/*
 * Holds one 2048-bit RSA key pair and exports it as XML text, with public parameters only or with
 * private parameters too.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Rsa
{
    /// <summary>
    /// 采用RSA的非对称算法生成公钥和私钥
    /// </summary>
    public class LanvoZaRSA
    {
        /// <summary>
        /// Both getters read this single provider, so on one instance they describe the same key
        /// pair.
        /// </summary>
        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);

        /// <summary>
        /// 获得公钥
        /// </summary>
        /// <returns></returns>
        public string GetPubKey()
        {
            return rsa.ToXmlString(false);

        }

        /// <summary>
        /// 获得私钥
        /// </summary>
        /// <returns></returns>
        public string GetPriKey()
        {
            // Passing true adds the private parameters to the XML.
            return rsa.ToXmlString(true);
        }
    }
}
