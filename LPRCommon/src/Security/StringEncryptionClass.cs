/*
 * Encrypts and decrypts short strings with AES, using a key and IV derived from a password, and
 * marks ciphertext with an "EN:" prefix so callers can tell encrypted settings from plain ones.
 * The shared DefaultEncryptor uses the constructor's default password.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Security
{
    public class StringEncryptionClass
    {
        /// <summary>
        /// Key and IV come from one PBKDF2 stream over the password and a fixed salt: first a
        /// 32-byte key (AES-256), then a 16-byte IV. Any instance built with the same password
        /// therefore decrypts what another one encrypted.
        /// </summary>
        public StringEncryptionClass(String password = "ENCRYPTION_PASSWORD_PLACEHOLDER")
        {
            this.Password = password;

            this.DerivedBytes = new Rfc2898DeriveBytes(this.Password,
                System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));

            this.Encryptor = Aes.Create();
            this.Encryptor.Key = this.DerivedBytes.GetBytes(32);
            this.Encryptor.IV = this.DerivedBytes.GetBytes(16);
        }

        public static StringEncryptionClass DefaultEncryptor = new StringEncryptionClass();

        protected Rfc2898DeriveBytes DerivedBytes;
        protected Aes Encryptor;
        protected String Password;

        private String EncryptionPrefix = "EN:";


        /// <summary>
        /// Null comes back as null. Otherwise the text is encoded as UTF-16, encrypted,
        /// Base64-encoded and prefixed with "EN:". On failure the error is logged and the input
        /// comes back unchanged.
        /// </summary>
        public String Encrypt(String clearText)
        {
            try
            {
                if (clearText != null)
                {
                    byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);

                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, this.Encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(clearBytes, 0, clearBytes.Length);
                            // Closing flushes the final padded block into ms before ToArray reads
                            // it.
                            cs.Close();
                        }

                        clearText = Convert.ToBase64String(ms.ToArray());
                    }

                    return (this.EncryptionPrefix + clearText);
                }
            }
            catch (Exception E)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error encrypting string.",
                    E);
            }

            return (clearText);
        }

        /// <summary>
        /// Text without the prefix, compared case-insensitively, is returned untouched, so plain
        /// settings pass through. On a Base64 or decryption error the result is the text with the
        /// prefix already removed.
        /// </summary>
        public String Decrypt(String cipherText)
        {
            try
            {
                if (cipherText != null && cipherText.ToLower().StartsWith(this.EncryptionPrefix.ToLower()))
                {
                    cipherText = cipherText.Substring(this.EncryptionPrefix.Length);

                    byte[] cipherBytes = Convert.FromBase64String(cipherText);

                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, this.Encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(cipherBytes, 0, cipherBytes.Length);
                            cs.Close();
                        }

                        cipherText = System.Text.Encoding.Unicode.GetString(ms.ToArray());
                    }
                }
            }
            catch (Exception E)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error decrypting string: " + cipherText,
                    E);
            }
            

            return (cipherText);
        }

        public bool IsEncrypted(String cipherText)
        {
            // Unlike Encrypt and Decrypt, this does not check for a null argument, and null
            // throws.
            return (cipherText.ToLower().StartsWith(this.EncryptionPrefix.ToLower()));
        }
    }
}
