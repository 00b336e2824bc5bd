/*
 * Checks that Rijndael with the application key round-trips text with non-ASCII letters, gives a
 * different ciphertext for each encryption of the same text, and rejects input that is not Base64
 * with ArgumentException.
 */
using System;
using SharedCore.Helpers;
using Xunit;

namespace DalviDexPI.Tests.SharedCore
{
    public class RijndaelTests
    {
        [Fact]
        public void EncryptedTextDecryptsToTheOriginal()
        {
            var first = Rijndael.Encrypt("CoreToken åäö 123", Rijndael.KeyType.Application);
            var second = Rijndael.Encrypt("CoreToken åäö 123", Rijndael.KeyType.Application);

            // Equal plaintexts give unequal ciphertexts, so stored values have to be decrypted
            // before they can be compared.
            Assert.NotEqual(first, second);
            Assert.Equal("CoreToken åäö 123", Rijndael.Decrypt(first, Rijndael.KeyType.Application));
            Assert.Equal("CoreToken åäö 123", Rijndael.Decrypt(second, Rijndael.KeyType.Application));
            Assert.Throws<ArgumentException>(() => Rijndael.Decrypt("not base64!", Rijndael.KeyType.Application));
        }
    }
}
