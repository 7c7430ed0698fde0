/*
 * xUnit tests that pin TLic to known answers: ciphertexts from Encryptkey, plain text back from
 * the instance Decryptkey and the static Decrypt, the IV length check, and the form of computehash
 * output and which inputs change it.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace PririVan.Tests
{
    // One class, so that no two tests set TLic's static IV and pass string at once.
    public class TLicTests
    {
        /// <summary>
        /// Twenty-four characters long, so the pass-string test can replace index 0 with
        /// Pass.Substring(1) and index 23 with Pass.Substring(0, 23).
        /// </summary>
        private const string Pass = "ABCDEFGHIJKLMNOPQRSTUVWX";

        private static TLic Make(string iv, string pass)
        {
            TLic lic = new TLic();
            lic.istring = iv;
            lic.pstring = pass;
            return lic;
        }

        [Fact]
        public void EncryptkeyGivesTheKnownAnswer()
        {
            Assert.Equal("E3DGxKlhd+hXKVeXF6ZF8o==", Make("12345678", Pass).Encryptkey("hello key"));
        }

        [Fact]
        public void DecryptkeyAndDecryptGiveTheKeyTextBack()
        {
            Assert.Equal("LIC-2026-0042", Make("12345678", Pass).Decryptkey("FR79VM2/d5gTfOldOsFlfQ=="));
            Assert.Equal("LIC-2026-0042", TLic.Decrypt("29F1+o5HOl4Z9XV4Y/kznA==", "ZYXWVUTSRQPONMLKJIHGFEDC"));
        }

        [Fact]
        public void IvValueIsIgnoredButItsLengthMustBeEight()
        {
            // Empty key text still gives a 12-character base64 string with one padding sign, that
            // is one 8-byte block, while a seven-character IV makes Encryptkey throw.
            Assert.Equal("lWOunQHxZjQ=", Make("87654321", Pass).Encryptkey(""));
            Assert.Throws<CryptographicException>(() => Make("1234567", Pass).Encryptkey("hello key"));
        }

        [Fact]
        public void ComputehashGivesBase64OfSha1HexPerTransactionId()
        {
            TLic lic = Make("12345678", Pass);
            string hash = lic.computehash("TX1001");
            // Decoding must give exactly 40 lowercase hex digits, a 20-byte SHA-1 digest written
            // as ASCII text; the next two asserts check the same ID repeats its hash and another
            // ID does not.
            Assert.Matches("^[0-9a-f]{40}$", Encoding.ASCII.GetString(Convert.FromBase64String(hash)));
            Assert.Equal(hash, lic.computehash("TX1001"));
            Assert.NotEqual(hash, lic.computehash("TX1002"));
        }

        [Fact]
        public void PassStringPadsTheProcessorIdFromItsLengthOn()
        {
            string hash = Make("12345678", Pass).computehash("TX1001");
            // Changing the first character leaves the hash unchanged, but changing the 24th alters
            // it.
            Assert.Equal(hash, Make("12345678", "Z" + Pass.Substring(1)).computehash("TX1001"));
            Assert.NotEqual(hash, Make("12345678", Pass.Substring(0, 23) + "Z").computehash("TX1001"));
        }
    }
}
