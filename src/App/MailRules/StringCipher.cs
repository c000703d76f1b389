/*
 * Password-based string encryption: Encrypt turns UTF-16 text into base64 ciphertext, and Decrypt
 * reverses it. Both derive a 256-bit key and a 128-bit IV from the password and salt with
 * Rfc2898DeriveBytes, so Decrypt succeeds only with the same password and salt that Encrypt used.
 * Empty input returns an empty string in both directions without deriving anything.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace App.MailRules
{
    internal static class StringCipher
    {
        public static string Encrypt(string data, string password, string salt)
        {
            if (data.Length == 0)
                return string.Empty;
            
            RijndaelManaged rijndaelManaged = null;
            MemoryStream memoryStream = null;
            CryptoStream cryptoStream = null;

            try
            {
                // Salt bytes are UTF-16, and Rfc2898DeriveBytes rejects salts shorter than 8
                // bytes, so a salt needs at least four characters.
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));
                rijndaelManaged = new RijndaelManaged();

                rijndaelManaged.KeySize = 256;
                rijndaelManaged.BlockSize = 128;

                // The key takes the first 32 derived bytes and the IV the next 16; Decrypt must
                // read them in this same order.
                rijndaelManaged.Key = pdb.GetBytes(rijndaelManaged.KeySize/8);
                rijndaelManaged.IV = pdb.GetBytes(rijndaelManaged.BlockSize/8);

                memoryStream = new MemoryStream();
                cryptoStream = new CryptoStream(memoryStream, rijndaelManaged.CreateEncryptor(), CryptoStreamMode.Write);
                
                byte[] source = Encoding.Unicode.GetBytes(data);

                cryptoStream.Write(source, 0, source.Length);
                // FlushFinalBlock writes the padded last block. Example: 5 characters give 10
                // bytes, which are padded to one 16-byte block that base64 renders as 24
                // characters.
                cryptoStream.FlushFinalBlock();
                
                return Convert.ToBase64String(memoryStream.ToArray());
            }
            finally
            {
                if (cryptoStream != null)
                    cryptoStream.Close();

                if (memoryStream != null)
                    memoryStream.Close();

                if (rijndaelManaged != null)
                    rijndaelManaged.Clear();
            }
        }
        
        public static string Decrypt(string data, string password, string salt)
        {
            if (data.Length == 0)
                return string.Empty;
            
            RijndaelManaged rijndaelManaged = null;
            MemoryStream memoryStream = null;
            CryptoStream cryptoStream = null;

            try
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));
                rijndaelManaged = new RijndaelManaged();

                rijndaelManaged.KeySize = 256;
                rijndaelManaged.BlockSize = 128;

                rijndaelManaged.Key = pdb.GetBytes(rijndaelManaged.KeySize/8);
                rijndaelManaged.IV = pdb.GetBytes(rijndaelManaged.BlockSize/8);

                memoryStream = new MemoryStream();
                cryptoStream = new CryptoStream(memoryStream, rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV), CryptoStreamMode.Write);

                // Input that is not base64 throws FormatException here. A wrong password or salt
                // usually fails at FlushFinalBlock with a CryptographicException, and both
                // exceptions propagate after the finally block cleans up.
                byte[] source = Convert.FromBase64String(data);

                cryptoStream.Write(source, 0, source.Length);
                cryptoStream.FlushFinalBlock();

                byte[] output = memoryStream.ToArray();
                return Encoding.Unicode.GetString(output, 0, output.Length);
            }
            finally
            {
                if (cryptoStream != null)
                    cryptoStream.Close();

                if (memoryStream != null)
                    memoryStream.Close();

                if (rijndaelManaged != null)
                    rijndaelManaged.Clear();
            }
        }
    }
}
