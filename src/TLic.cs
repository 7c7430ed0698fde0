/*
 * Derives a machine-bound hash from an identifier and reversibly encrypts strings with Triple DES.
 * computehash encrypts the identifier in CBC mode under a key built by addpadding from the first
 * processor's WMI ProcessorId and the static pass string, hex-encodes the ciphertext, SHA-1 hashes
 * that hex text, then returns the digest's hex text in Base64. Encryptkey and Decryptkey use a
 * fixed key in ECB mode with PKCS7 padding and Base64 text. The static IV and pass string are
 * shared by all instances and must be set through istring and pstring before encrypting,
 * decrypting or hashing.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Management;

namespace PririVan
{
    public class TLic
    {
        private static string passstring;
        private static string IV;
        private string serial;
        private string key;
        private SHA1 sh = SHA1.Create();

        public string istring { set { IV = value; } }
        public string pstring { set { passstring = value; } }

        public TLic()
        {
        }

        public string Encryptkey(string value)
        {
            string key = "REPLACE_WITH_24CHAR_KEY!";
            return Encrypt(value, key);
        }

        public string Decryptkey(string value)
        {
            string key = "REPLACE_WITH_24CHAR_KEY!";
            return Decrypt(value, key);
        }

        public string computehash(string tr_id)
        {
            serial = tr_id;
            byte[] bytes = Encoding.ASCII.GetBytes(phpenc(serial));
            // The digest's bytes go to Bin2Hex, and that hex text, not the raw digest, is what
            // gets Base64-encoded.
            byte[] hash = sh.ComputeHash(bytes);
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(Bin2Hex(hash)));
        }

        /// <summary>
        /// Builds the key text, which ends up max(cpuID.Length, passstring.Length) characters long.
        /// Characters of passstring from index cpuID.Length onward are appended when their index is
        /// even and prepended when it is odd. For example, cpuID "AB" and passstring "wxyz" give
        /// "ABy" at x=2, then "zABy" at x=3. If cpuID is at least as long as passstring, it is
        /// returned unchanged.
        /// </summary>
        private string addpadding()
        {
            string ret;
            string cpuID = GetCpuInfo();
            ret = cpuID;
            int x;
            for (x = cpuID.Length; x < passstring.Length; x++)
            {
                if (x % 2 == 0)
                {
                    ret = ret.PadRight(ret.Length + 1, passstring[x]);
                }
                else
                {
                    ret = ret.PadLeft(ret.Length + 1, passstring[x]);
                }
            }
            return ret;
        }

        private static string GetCpuInfo()
        {
            try
            {
                string CpuInfo = string.Empty;
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Only the first processor's ProcessorId is kept; later instances are skipped.
                    if (CpuInfo == string.Empty)
                    {
                        CpuInfo = mo.Properties["ProcessorId"].Value.ToString();
                    }
                }
                return CpuInfo;
            }
            catch (Exception)
            {
                // This text then stands in for the processor id, so it becomes part of the key in
                // addpadding.
                return "Error while calculating the unique machine ID.";
            }
        }

        private string Encrypt(string input, string key)
        {
            byte[] inputArray = UTF8Encoding.UTF8.GetBytes(input);
            TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider();
            tripleDES.Key = UTF8Encoding.UTF8.GetBytes(key);
            byte[] ivarray = UTF8Encoding.UTF8.GetBytes(IV);
            tripleDES.IV = ivarray;
            tripleDES.Mode = CipherMode.ECB;
            tripleDES.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = tripleDES.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(inputArray, 0, inputArray.Length);
            tripleDES.Clear();
            return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        private string phpenc(string inp)
        {
            byte[] keyarray = ASCIIEncoding.ASCII.GetBytes(addpadding());
            byte[] ivarray = ASCIIEncoding.ASCII.GetBytes(IV);
            byte[] v_input_bytes = ASCIIEncoding.ASCII.GetBytes(inp);
            TripleDES tdes = TripleDES.Create();
            tdes.IV = ivarray;
            tdes.Key = keyarray;
            tdes.Mode = CipherMode.CBC;
            // Zero padding fills the input with zero bytes up to a multiple of 8; input that
            // already fills whole blocks gets nothing added.
            tdes.Padding = PaddingMode.Zeros;
            ICryptoTransform ct = tdes.CreateEncryptor();
            byte[] v_ciphertext_bytes = ct.TransformFinalBlock(v_input_bytes, 0, v_input_bytes.Length);
            return Bin2Hex(v_ciphertext_bytes);
        }

        private static string Bin2Hex(byte[] bin)
        {
            StringBuilder hexstr = new StringBuilder(bin.Length * 2);
            foreach (byte b in bin)
            {
                // Every byte becomes two lowercase digits, so 0x0A gives "a", padded to "0a".
                hexstr.Append(b.ToString("x").PadLeft(2, '0'));
            }
            return hexstr.ToString();
        }

        public static string Decrypt(string input, string key)
        {
            byte[] inputArray = Convert.FromBase64String(input);
            TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider();
            tripleDES.Key = UTF8Encoding.UTF8.GetBytes(key);
            // ECB mode does not use the IV, yet this line still reads the static IV, so it must
            // already be set.
            tripleDES.IV = UTF8Encoding.UTF8.GetBytes(IV);
            tripleDES.Mode = CipherMode.ECB;
            tripleDES.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = tripleDES.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(inputArray, 0, inputArray.Length);
            tripleDES.Clear();
            return UTF8Encoding.UTF8.GetString(resultArray);
        }
    }
}
