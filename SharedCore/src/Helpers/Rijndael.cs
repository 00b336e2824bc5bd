using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using SharedCore.Logging;
using System;
using System.Linq;
using System.Text;

namespace SharedCore.Helpers
{
    /// <summary>
    ///     This is a real basic wrapper around the RijndaelEngine class of the Bouncy Castle
    /// </summary>
    /// <remarks>
    ///     Code basically follows BouncyCastle example found at
    ///     http://bouncycastle.cvs.sourceforge.net/*checkout*/bouncycastle/bc-sharp/playground/Program.cs?revision=1.1&content-type=text%2Fplain
    /// </remarks>
    ///
    public static class Rijndael
    {
        /// <summary>
        /// <para>
        /// This is a 256 bit key that must go into the application.<br />
        /// If it is not set the application will fail, as this is required for the communication to work.<br />
        /// The value below is a placeholder and must be replaced by the real key.
        /// </para>
        /// <para>DO NOT add this value to a file that goes under version control, and DO NOT share it in other ways!</para>
        /// </summary>
        private static readonly byte[] KeyByteArray = new byte[32];

        /// <summary>
        /// Size in bytes of the IV that is prepended to every encrypted message.
        /// </summary>
        private const int IVLength = 16;

        /// <summary>
        /// Encrypt a string with the RijndaelEngine
        /// </summary>
        /// <param name="message">The string to encrypt</param>
        /// <param name="keyType">The key to use</param>
        /// <param name="customIV">Custom IV to use, use null or empty to use a random one</param>
        /// <returns>A Base64 encoded byte array containing the encrypted message</returns>
        public static string Encrypt(string message, KeyType keyType, string customIV = "")
        {
            // Whitespace-only text is rejected as well as null or empty, so callers never get back
            // an encryption of blank input.
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new System.ArgumentException("Argument can not be empty or null");
            }

            byte[] clearMessage = Encoding.UTF8.GetBytes(message);
            // A custom IV is taken as its UTF-8 bytes, so it must be exactly 16 bytes once encoded
            // to match the 16-byte block size of the CBC mode used below.
            byte[] customIVBytes = string.IsNullOrWhiteSpace(customIV) ? null : Encoding.UTF8.GetBytes(customIV);
            // The result is laid out as the 16-byte IV followed by the ciphertext; see the private
            // Encrypt below.
            byte[] transformedMessage = Encrypt(clearMessage, keyType, customIVBytes);
            return Convert.ToBase64String(transformedMessage);
        }

        /// <summary>
        /// Encrypt a byte array with the RijndaelEngine
        /// </summary>
        /// <param name="message">The byte array to encrypt</param>
        /// <param name="keyType">The key to use</param>
        /// <param name="customIV">Custom IV to use, use null to use a random one</param>
        /// <returns>A byte array with the encrypted message</returns>
        public static byte[] Encrypt(byte[] message, KeyType keyType, byte[] customIV = null)
        {
            if (message == null || !message.Any())
            {
                throw new System.ArgumentException("Argument can not be empty or null");
            }

            byte[] key = GetKey(keyType);
            byte[] encrypted = Encrypt(message, key, customIV);

            return encrypted;
        }

        /// <summary>
        /// Decrypts the given Base64 encoded string with the RijndaelEngine
        /// </summary>
        /// <param name="CodedMessage">The message to decode</param>
        /// <param name="keyType">What key to use</param>
        /// <returns>A string with the decoded message</returns>
        public static string Decrypt(string CodedMessage, KeyType keyType)
        {
            if (string.IsNullOrWhiteSpace(CodedMessage))
            {
                throw new System.ArgumentException("Argument can not be empty or null");
            }

            // This check runs before Convert.FromBase64String so that bad input fails with an
            // ArgumentException instead of a FormatException.
            if (!Base64Url.IsBase64String(CodedMessage))
            {
                throw new System.ArgumentException("Argument must be Base64");
            }

            byte[] convertedMessage = Convert.FromBase64String(CodedMessage);
            byte[] clearMessage = Decrypt(convertedMessage, keyType);
            // Only UTF-8 is used, which matches the encoding in the string Encrypt overload.
            return Encoding.UTF8.GetString(clearMessage, 0, clearMessage.Length);
        }

        /// <summary>
        /// Decrypts the given byte array with the RijndaelEngine
        /// </summary>
        /// <param name="codedMessage">The message to decode</param>
        /// <param name="keyType">What key to use</param>
        /// <returns>A byte array with the decoded message</returns>
        public static byte[] Decrypt(byte[] codedMessage, KeyType keyType)
        {
            if (codedMessage == null || !codedMessage.Any())
            {
                throw new System.ArgumentException("Argument can not be empty or null");
            }

            byte[] key = GetKey(keyType);
            byte[] decrypted = Decrypt(codedMessage, key);

            return decrypted;
        }

        /// <summary>
        /// PKCS7 always adds between 1 and 16 bytes of padding. A 5-byte message pads to 16 bytes,
        /// and with the 16-byte IV in front gives 32 bytes, which is 44 Base64 characters.
        /// </summary>
        private static byte[] Encrypt(byte[] clearMessage, byte[] key, byte[] customIV = null)
        {
            // If iv is null then use a fresh random value.
            byte[] iv = (customIV != null) ? customIV : SecureRandom.RandomBytes(IVLength);
            // When customIV is given, the same IV is reused on every call that passes it, so equal
            // messages give equal output.
            ParametersWithIV keyParamWithIV = new ParametersWithIV(new KeyParameter(key), iv);

            //Setup RijndaelEngine with CBC and PKCS7
            var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine()));
            cipher.Init(true, keyParamWithIV);

            //Encrypt the data
            byte[] encryptedData = cipher.DoFinal(clearMessage);

            //Append IV to the cipher text
            byte[] encodedMessage = new byte[encryptedData.Length + iv.Length];
            // The IV goes first because the private Decrypt reads it back from the first 16 bytes.
            Array.Copy(iv, encodedMessage, iv.Length);
            Array.Copy(encryptedData, 0, encodedMessage, iv.Length, encryptedData.Length);

            return encodedMessage;
        }

        private static byte[] Decrypt(byte[] message, byte[] key)
        {
            // Anything shorter than 16 bytes cannot hold the IV that Encrypt puts in front.
            if (message.Length < 16)
            {
                throw new System.ArgumentException("Message can not be shorter than 16 bits");
            }

            // Split IV from encrypted data (IV should be first 16 bytes in the 'message')
            byte[] iv = new byte[16];
            byte[] encryptedData = new byte[message.Length - 16];

            Array.Copy(message, 0, iv, 0, 16);
            // What remains after the IV must be a whole number of 16-byte blocks, or DoFinal
            // throws.
            Array.Copy(message, 16, encryptedData, 0, encryptedData.Length); // remove the IV part

            ParametersWithIV keyParamWithIV = new ParametersWithIV(new KeyParameter(key), iv);

            //Setup RijndaelEngine with CBC and PKCS7
            var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine()));
            cipher.Init(false, keyParamWithIV);

            //Decrypt the data
            byte[] decryptedData = cipher.DoFinal(encryptedData);

            return decryptedData;
        }

        /// <summary>
        /// Application returns the shared static array itself, not a copy. Phone returns an empty
        /// array.
        /// </summary>
        private static byte[] GetKey(KeyType keyType)
        {
            switch (keyType)
            {
                case KeyType.Application:
                    return KeyByteArray;
                case KeyType.Phone:
                    // only application is suppored until great care is given that this is looked into
                    return new byte[] { };
            }
            // This step can not be reached as the switch handles both options (this step is a safety net to be sure, but should not be able to be reached)
            return new byte[] { };
        }

        /// <summary>
        /// The numeric values 0 and 1 come from declaration order, so adding members in the middle
        /// changes them.
        /// </summary>
        public enum KeyType : int
        {
            Application,
            Phone,
        }
    }
}
