/*
 * Runs openssl.exe from the relative ssl folder twice in order: first it writes a 2048-bit RSA
 * private key PEM file, then it derives the public key PEM from that file.
 */
using System;
using System.Diagnostics;

namespace Rsa
{
    class Program
    {
        static void Main(string[] args)
        {

            Process p = new Process(); //创建Process对象
            String filePath = string.Empty; //保存证书的文件的路径
            if (args.Length > 0)
            {
                // For example, "C:\keys" gives "C:\keys\rsa_private_key.pem"; with no argument the
                // files go to the working directory.
                filePath = args[0] + "\\";
            }

            //设置要启动的应用程序
            ProcessStartInfo start = new ProcessStartInfo();
            start.FileName = "ssl\\openssl.exe";

            //是否使用操作系统shell启动
            start.UseShellExecute = false;

            start.RedirectStandardInput = true; //接受来自调用程序的输入信息

            start.RedirectStandardOutput = true; //由调用程序获取输出信息

            start.Arguments = String.Format("genrsa -out \"{0}rsa_private_key.pem\" 2048", filePath);//相当于在DOS命令行中执行的语句
            p.StartInfo = start;//设置启动参数

            p.Start();


            // The second command reads the file written by the first, so it must finish before the
            // next start.
            p.WaitForExit();
            start.Arguments = String.Format("rsa -in \"{0}rsa_private_key.pem\" -pubout -out \"{0}rsa_public_key.pem\"", filePath);
            p.StartInfo = start;//设置启动参数
            p.Start();
            p.WaitForExit();

        }
    }
}
