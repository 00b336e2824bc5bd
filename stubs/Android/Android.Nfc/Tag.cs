// Stands in for the Android API (Mono.Android): Android.Nfc.Tag, a tag the NFC reader found, with
// its id, its technologies and the NDEF message read from it, and Android.Nfc.NdefMessage and
// NdefRecord (only text records are made here).
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Android.Nfc
{
    public sealed class Tag : Java.Lang.Object
    {
        readonly byte[] id;
        readonly string[] techList;

        internal Tag(byte[] id, string[] techList, NdefMessage ndefMessage)
        {
            this.id = id;
            this.techList = techList;
            NdefMessage = ndefMessage;
        }

        internal NdefMessage NdefMessage { get; }

        public byte[] GetId()
        {
            return (byte[])id.Clone();
        }

        public string[] GetTechList()
        {
            return (string[])techList.Clone();
        }
    }

    public sealed class NdefMessage : Java.Lang.Object
    {
        readonly NdefRecord[] records;

        internal NdefMessage(params NdefRecord[] records)
        {
            this.records = records;
        }

        public NdefRecord[] GetRecords()
        {
            return (NdefRecord[])records.Clone();
        }
    }

    public sealed class NdefRecord : Java.Lang.Object
    {
        public const short TnfWellKnown = 1;

        readonly byte[] type;
        readonly byte[] payload;

        NdefRecord(short tnf, byte[] type, byte[] payload)
        {
            Tnf = tnf;
            this.type = type;
            this.payload = payload;
        }

        public static IList<byte> RtdText => new[] { (byte)'T' };

        public short Tnf { get; }

        public byte[] GetTypeInfo()
        {
            return (byte[])type.Clone();
        }

        public byte[] GetPayload()
        {
            return (byte[])payload.Clone();
        }

        /// <summary>
        /// A well-known text record in UTF-8: a status byte with the length of the language code,
        /// the language code, then the text.
        /// </summary>
        internal static NdefRecord CreateTextRecord(string languageCode, string text)
        {
            byte[] language = Encoding.ASCII.GetBytes(languageCode);
            return new NdefRecord(TnfWellKnown, RtdText.ToArray(), new[] { (byte)language.Length }.Concat(language).Concat(Encoding.UTF8.GetBytes(text)).ToArray());
        }
    }
}
