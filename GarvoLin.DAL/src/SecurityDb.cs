/*
 * Encrypts and decrypts strings with Triple DES in ECB mode and PKCS7 padding, keyed by the 24
 * bytes GetKey derives from a password. Encrypt turns UTF-8 bytes into Base64 ciphertext and
 * Decrypt reverses both steps, so both calls need the same password. Each call builds its own
 * provider, so calls share no state.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace GarvoLin.DAL
{
    public class SecurityDb
    {
        #region Class Properties and Methods
        private static byte[] GetKey(string password)
        {
            string paddedPassword = null;

            // The key is 24 bytes of UTF-8: padded with spaces, or cut, by bytes and not by
            // characters, so an accented password gives a key of the right size.
            if (Encoding.UTF8.GetByteCount(password) < 24)
            {
                // Spaces are one byte each in UTF-8, so for example "abc" (3 bytes) gets 21 spaces
                // and reaches exactly 24 bytes.
                paddedPassword = password + new string(' ', 24 - Encoding.UTF8.GetByteCount(password));
            }
            else
            {
                paddedPassword = password;
            }

            var data = Encoding.UTF8.GetBytes(paddedPassword);
            // Only longer passwords change here: a 30-byte password keeps its first 24 bytes,
            // which may split a multibyte character.
            Array.Resize(ref data, 24);

            return data;
        }

        /// <summary>
        /// Input the Plain Text that wants to be encrypt and the key to encrypt. 
        /// This Method return the encrypted string.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public string Encrypt(string data, string password)
        {
            var DES = new TripleDESCryptoServiceProvider();
            DES.Mode = System.Security.Cryptography.CipherMode.ECB;
            DES.Key = GetKey(password);
            DES.Padding = PaddingMode.PKCS7;

            var Encryptor = DES.CreateEncryptor();

            byte[] buffer = Encoding.UTF8.GetBytes(data);

            // PKCS7 always appends 1 to 8 bytes, so a 5-byte input becomes one 8-byte block, which
            // is 12 Base64 characters.
            return Convert.ToBase64String(Encryptor.TransformFinalBlock(buffer, 0, buffer.Length));
        }

        /// <summary>
        /// Input the Encrypted string and the key to encryption the string.
        /// This Method return the Plain Text.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public string Decrypt(string data, string password)
        {
            try
            {
              
                TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
                DES.Mode = System.Security.Cryptography.CipherMode.ECB;
                DES.Key = GetKey(password);
                DES.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                ICryptoTransform Decryptor = DES.CreateDecryptor();

                byte[] buffer = Convert.FromBase64String(data);
                return Encoding.UTF8.GetString(Decryptor.TransformFinalBlock(buffer, 0, buffer.Length));
            }
            catch
            {
                // Malformed Base64, a padding check failed under a different password, or any
                // other failure all surface as this one exception, with the ciphertext as its
                // message.
                throw new ArgumentException(data);
            }
        }
        #endregion
    }
}
