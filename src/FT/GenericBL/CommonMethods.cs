using System;
using System.Security.Cryptography;
using System.Text;

namespace FT.GenericBL
{
    public static class CommonMethods
    {
        /// <summary>Decrypts Base64 TripleDES cipher text (ECB, PKCS7) whose key is the MD5 hash of the key string.</summary>
        public static string DecryptTDES(string cipherText, string key)
        {
            using (MD5 md5 = MD5.Create())
            using (TripleDES tdes = TripleDES.Create())
            {
                tdes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;
                byte[] data = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(tdes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
