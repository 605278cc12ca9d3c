/*
 * Checks the Rsa program and its LanvoZaRSA class. The first test lays out ssl/openssl.exe in a
 * temporary working folder, runs the program's entry point with a keys folder as its argument, and
 * has the system openssl confirm that the written private key derives exactly the written public
 * key and is 2048 bits. The second checks that LanvoZaRSA's two XML keys share one modulus and
 * exponent and that data encrypted with the public half decrypts with the private half.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Rsa;
using Xunit;

namespace Tests
{
    public class RsaTests
    {
        [Fact]
        public void The_program_leaves_a_matching_key_pair_in_the_given_folder()
        {
            // A unique folder per run, holding ssl for the executable and keys for the output.
            string work = Path.Combine(Path.GetTempPath(), "rsa-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(work, "ssl"));
            Directory.CreateDirectory(Path.Combine(work, "keys"));
            string standIn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ssl", "openssl.exe");
            // The layout that the README's start command sets up beside Rsa.exe.
            File.Copy(standIn, Path.Combine(work, "ssl", "openssl.exe"));
            // ln -s creates a link whose name literally contains a backslash, ssl\openssl.exe, so
            // a path built with a Windows separator still resolves on a Unix file system.
            Process.Start(new ProcessStartInfo("ln", "-s ssl/openssl.exe \"ssl\\openssl.exe\"") { WorkingDirectory = work, UseShellExecute = false }).WaitForExit();
            string before = Environment.CurrentDirectory;
            // The program is run with relative paths, so the working directory is switched to the
            // folder and restored in finally because it is process-wide.
            Environment.CurrentDirectory = work;
            try
            {
                // The entry point takes one string[] argument, so the args array is wrapped in an
                // object[] for Invoke.
                typeof(LanvoZaRSA).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "keys" } });
            }
            finally
            {
                Environment.CurrentDirectory = before;
            }

            string privateKey = Path.Combine(work, "keys", "rsa_private_key.pem");
            string publicKey = File.ReadAllText(Path.Combine(work, "keys", "rsa_public_key.pem"));
            Assert.Contains("PRIVATE KEY", File.ReadAllText(privateKey));
            // openssl writes the public key derived from the private key to standard output, which
            // must equal the public key file exactly.
            ProcessStartInfo openssl = new ProcessStartInfo("openssl", "rsa -in \"" + privateKey + "\" -pubout") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(openssl))
            {
                Assert.Equal(process.StandardOutput.ReadToEnd(), publicKey);
            }
            openssl.Arguments = "rsa -in \"" + privateKey + "\" -noout -text";
            using (Process process = Process.Start(openssl))
            {
                // -noout -text prints the key details, starting with its size in bits.
                Assert.StartsWith("Private-Key: (2048 bit", process.StandardOutput.ReadToEnd());
            }
        }

        [Fact]
        public void LanvoZaRSA_hands_out_the_two_halves_of_one_pair()
        {
            LanvoZaRSA keys = new LanvoZaRSA();
            string publicXml = keys.GetPubKey();
            string privateXml = keys.GetPriKey();
            XmlDocument publicKey = new XmlDocument();
            publicKey.LoadXml(publicXml);
            XmlDocument privateKey = new XmlDocument();
            privateKey.LoadXml(privateXml);
            // The public XML carries no D element, so it holds no private part.
            Assert.Null(publicKey.SelectSingleNode("//D"));
            // Matching modulus and exponent show both XML strings belong to the same key pair.
            Assert.Equal(privateKey.SelectSingleNode("//Modulus").InnerText, publicKey.SelectSingleNode("//Modulus").InnerText);
            Assert.Equal(privateKey.SelectSingleNode("//Exponent").InnerText, publicKey.SelectSingleNode("//Exponent").InnerText);
            // A 2048-bit modulus is 256 bytes once decoded from Base64.
            Assert.Equal(2048 / 8, Convert.FromBase64String(publicKey.SelectSingleNode("//Modulus").InnerText).Length);

            using (RSACryptoServiceProvider encrypter = new RSACryptoServiceProvider())
            using (RSACryptoServiceProvider decrypter = new RSACryptoServiceProvider())
            {
                encrypter.FromXmlString(publicXml);
                decrypter.FromXmlString(privateXml);
                // Passing false selects PKCS#1 v1.5 padding for both encryption and decryption;
                // the round trip returns the original text.
                byte[] secret = encrypter.Encrypt(Encoding.UTF8.GetBytes("waybill"), false);
                Assert.Equal("waybill", Encoding.UTF8.GetString(decrypter.Decrypt(secret, false)));
            }
        }
    }
}
