using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Quest.Compare.General.Sys
{
    public class CryptoHelper
    {
        /// <summary>
        /// The ASCII bytes of strKey serve as both Key and IV, so strKey must yield exactly 8
        /// bytes, the DES key and block size. Any other length throws when they are assigned.
        /// </summary>
        public static string EncryptData(string strKey, string strData)
        {
            string strReturnValue;
            // Crtype a Crypto Provider
            DESCryptoServiceProvider desCryptoServiceProvider = new DESCryptoServiceProvider();
            // Create the byte array for the number key
            desCryptoServiceProvider.Key = ASCIIEncoding.ASCII.GetBytes(strKey);
            // And the Initialization Vector
            desCryptoServiceProvider.IV = ASCIIEncoding.ASCII.GetBytes(strKey);
            // Get an encryptor
            ICryptoTransform icryptoTransform = desCryptoServiceProvider.CreateEncryptor();
            // Create an in memory stream
            MemoryStream memoryStream = new MemoryStream();
            // Create a Crypto Stream that uses the encryptor and writes to the memory stream
            CryptoStream cryptoStream = new CryptoStream(memoryStream, icryptoTransform, CryptoStreamMode.Write);
            // Get the bytes of the data to be encrypted
            byte[] abyte = UnicodeEncoding.Unicode.GetBytes(strData);
            // Write them to the crypto stream, converting them into the encrypted bytes
            try
            {
                // Data is encoded as UTF-16 before encryption, so DecryptData must decode it as
                // Unicode too. With the default PKCS7 padding, 3 characters (6 bytes) become one
                // 8-byte block and 12 Base64 characters. 4 characters (8 bytes) gain a full
                // padding block, giving 16 bytes and 24 characters.
                cryptoStream.Write(abyte, 0, abyte.Length);
            }
            catch (Exception exception)
            {
                // Rethrowing as a plain Exception keeps only the message; the original type and
                // stack trace are not passed on.
                throw new Exception(exception.Message);
            }
            // Flush the stream
            cryptoStream.FlushFinalBlock();
            // If it is empty return an empty string
            if (memoryStream.Length == 0)
            {
                strReturnValue = "";
            }
            else // otherwise convert the encrypted the bytes to a base64 string and return it
            {
                byte[] abyteGuard = memoryStream.ToArray();
                strReturnValue = System.Convert.ToBase64String(abyteGuard, 0, abyteGuard.Length);
            }

            try
            {
                cryptoStream.Close();
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }

            return strReturnValue;
        }
        /// <summary>
        /// strData must be Base64 produced by EncryptData with the same key. Invalid Base64 throws
        /// FormatException outside the try blocks.
        /// </summary>
        public static string DecryptData(string strKey, string strData)
        {
            string strReturnValue;
            // Create a crypto provider
            DESCryptoServiceProvider desCryptoServiceProvider = new DESCryptoServiceProvider();
            // create the byte array for the number key
            desCryptoServiceProvider.Key = ASCIIEncoding.ASCII.GetBytes(strKey);
            // And the IV
            desCryptoServiceProvider.IV = ASCIIEncoding.ASCII.GetBytes(strKey);
            // get a decryptor
            ICryptoTransform icryptoTransform = desCryptoServiceProvider.CreateDecryptor();
            // Create the memory stream
            MemoryStream memoryStream = new MemoryStream();
            // create a crypto stream that uses the decryptor, and writes to the memory stream
            CryptoStream cryptoStream = new CryptoStream(memoryStream, icryptoTransform, CryptoStreamMode.Write);
            // get the char array of the string to be decrypted
            char[] achar = strData.ToCharArray();
            // convert the characters from base64 string to bytes
            byte[] abyte = System.Convert.FromBase64CharArray(achar, 0, achar.Length);
            // write the bytes to the cryptostream, causing them to be written to the memory stream
            // after being decrypted
            try
            {
                cryptoStream.Write(abyte, 0, abyte.Length);
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
            // flush the stream
            cryptoStream.FlushFinalBlock();
            // return the decrypted string from the memory stream
            UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
            // A wrong key normally fails in FlushFinalBlock with a padding CryptographicException.
            // If it gets through, decoding as UTF-16 gives meaningless text rather than an error.
            strReturnValue = unicodeEncoding.GetString(memoryStream.ToArray());

            try
            {
                cryptoStream.Close();
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }

            return strReturnValue;
        }
    }
}
