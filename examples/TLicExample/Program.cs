/*
 * Command-line demo that sets a TLic's IV and pass string from the first two arguments, then
 * prints the key text encrypted, decrypted back, and the hash of a transaction ID.
 */
using System;
using PririVan;

namespace TLicExample
{
    class Program
    {
        // Usage: TLicExample <iv> <pass string> <key text> <transaction id>
        static void Main(string[] args)
        {
            TLic lic = new TLic();
            lic.istring = args[0];
            lic.pstring = args[1];
            string encrypted = lic.Encryptkey(args[2]);
            Console.WriteLine("Encrypted key: " + encrypted);
            Console.WriteLine("Decrypted key: " + lic.Decryptkey(encrypted));
            Console.WriteLine("Hash: " + lic.computehash(args[3]));
        }
    }
}
