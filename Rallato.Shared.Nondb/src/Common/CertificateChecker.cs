using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace CertValidator
{
    public static class CertificateChecker
    {
        /// <summary>
        /// True only for a file that carries an Authenticode signature whose certificate chain is
        /// trusted on this machine; false for a missing, unsigned or untrusted file.
        /// </summary>
        public static bool EnsureFileIsProperlySigned(string fileName, bool checkRevocation)
        {
            if (!File.Exists(fileName))
                return false;
            try
            {
                X509Certificate2 cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(fileName));
                X509Chain chain = new X509Chain();
                chain.ChainPolicy.RevocationMode = checkRevocation ? X509RevocationMode.Online : X509RevocationMode.NoCheck;
                return chain.Build(cert);
            }
            catch (Exception e)
            {
                Console.WriteLine("Signature check failed for " + fileName + " : " + e.Message);
                return false;
            }
        }
    }
}
