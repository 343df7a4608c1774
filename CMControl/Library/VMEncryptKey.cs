/*
 * Wraps one shared XCrypt engine in a singleton that DES-encrypts and decrypts strings, using
 * either the stored CryptKey or a key passed in. Each method re-initializes the engine with DES
 * and sets its key before use, so no call depends on an earlier one.
 */
using System;

namespace CMControl.Library
{
    public class VMEncryptKey
    {
        XCrypt.XCryptEngine crypt;
        private string CryptKey = "";
        /// <summary>
        /// Created once when the type initializes. GetInstance returns this same object, and the
        /// private constructor stops other instances from being made.
        /// </summary>
        public static VMEncryptKey Encrypt = new VMEncryptKey();

        private VMEncryptKey()
        {
            crypt = new XCrypt.XCryptEngine();
        }
        public static VMEncryptKey GetInstance()
        {
            return Encrypt;
        }

        /// <summary>
        /// Encrypts the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public string GetEncrypt(string text)
        {
            crypt.InitializeEngine(XCrypt.XCryptEngine.AlgorithmType.atDES);
            crypt.Key = CryptKey;
            return crypt.Encrypt(text);
        }

        public string GetEncrypt(string key, string text)
        {
            crypt.InitializeEngine(XCrypt.XCryptEngine.AlgorithmType.atDES);
            crypt.Key = key;
            return crypt.Encrypt(text);
        }

        public string GetDecrypt(string key, string text)
        {
            crypt.InitializeEngine(XCrypt.XCryptEngine.AlgorithmType.atDES);
            crypt.Key = key;
            return crypt.Decrypt(text);
        }

        /// <summary>
        /// Decrypts the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public string GetDecrypt(string text)
        {
            crypt.InitializeEngine(XCrypt.XCryptEngine.AlgorithmType.atDES);
            crypt.Key = CryptKey;

            string ret = "";
            byte[] decrypted = crypt.Decrypt(text, false);
            // Each nonzero byte becomes the char with that code, and zero bytes are dropped
            // wherever they occur. For example, bytes 72, 105, 0, 0 give "Hi".
            for (int i = 0; i < decrypted.Length; i++)
            {
                if (decrypted[i] != 0)
                {
                    ret += Convert.ToChar(decrypted[i]);
                }
            }

            return ret;
        }
    }
}
