using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace DalviDex.AssistedLiving.Helpers
{
    /// <summary>
    /// Small wrapper over a BouncyCastle block cipher: the text and the key are turned into bytes
    /// with the given encoding, the cipher runs block by block with the set padding, and the
    /// result is returned as Base64.
    /// </summary>
    public class BouncyCastleEngine
    {
        private readonly IBlockCipher blockCipher;
        private readonly Encoding encoding;
        private IBlockCipherPadding padding;

        public BouncyCastleEngine(IBlockCipher blockCipher, Encoding encoding)
        {
            this.blockCipher = blockCipher;
            this.encoding = encoding;
        }

        public void SetPadding(IBlockCipherPadding padding)
        {
            this.padding = padding;
        }

        public string Encrypt(string plain, string key)
        {
            PaddedBufferedBlockCipher cipher = padding == null
                ? new PaddedBufferedBlockCipher(blockCipher)
                : new PaddedBufferedBlockCipher(blockCipher, padding);

            cipher.Init(true, new KeyParameter(encoding.GetBytes(key)));

            return Convert.ToBase64String(cipher.DoFinal(encoding.GetBytes(plain)));
        }
    }
}
