/*
 * Decodes a base64 input into raw bytes at construction, splits them into text lines kept as
 * records, and leaves it to subclasses how records are handed out. Subclasses read the protected
 * Records list and move CurrentRecordIndex as their cursor. CheckValidFile throws when no line was
 * read, and PatchFile is a hook that subclasses may override.
 */
using SharedCore.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public abstract class AbstractIntelHexFile
    {
        private const string DEBUG_TAG = "IntelHexFile";

        public int CurrentRecordIndex { get; protected set; }

        protected readonly byte[] FileData;
		protected readonly List<string> Records;

		protected AbstractIntelHexFile(string fileAsBase64)
		{
            // Records must exist before ExtractRecordsFromData runs, since that method clears and
            // fills this list.
            Records = new List<string>();

            // Input that is not valid base64 throws FormatException here, before any record is
            // read.
            FileData = Convert.FromBase64String(fileAsBase64);
            ExtractRecordsFromData(FileData);
            Logger.Debug(DEBUG_TAG, "Created with " + Records.Count.ToString() + " records (lines) of data");
		}


		public virtual bool CheckValidFile()
        {
            Logger.Debug(DEBUG_TAG, "Check if file is valid...");

            if (Records == null || Records.Count == 0)
            {
                throw new Exception("Not valid Hex file");
            }
            return true;
        }

        public byte[] GetFileData()
        {
            return FileData;
        }

        public abstract byte[] GetFirstRecord();

        public abstract byte[] GetNextRecord();

        public abstract int GetNbrOfRecords();

        public virtual bool PatchFile(int bLoaderSize)
        {
            // default do nothing
            Logger.Debug(DEBUG_TAG, "Default patch impl -- do nothing...");
            return true;
        }

		private int ExtractRecordsFromData(byte[] data)
        {
            int numRecords = 0;
            Records.Clear();

            MemoryStream dataStream = new MemoryStream(data);
            try
            {
                string line;
                while ((line = ReadLine(dataStream)) != null)
                {
                    Records.Add(line);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(DEBUG_TAG, "Failed reading Hex-file. Exception: " + e.Message);
            }

	        return numRecords;
        }

		/// <summary>
		/// Reads bytes until a CR LF pair and returns the text without that pair; a lone LF stays
		/// inside the line. Each byte becomes one char. At end of stream it returns the pending
		/// text, or null if there is none, and null ends the loop above. For example, ":00\r\n:01"
		/// gives ":00", then ":01", then null.
		/// </summary>
		private String ReadLine(MemoryStream stream)
		{
			StringBuilder sb = new StringBuilder();

			while (true)
			{
				int c = stream.ReadByte();

				if (c == -1)
				{
					Logger.Debug(DEBUG_TAG, "EOF found!!");

					if (sb.Length == 0)
					{
						return null;
					}
					break;
				}

				if (c == '\n' && (sb.Length > 0 && sb[sb.Length - 1] == '\r'))
				{
					sb.Remove(sb.Length - 1, 1);
					break;
				}
				sb.Append((char)c);
			}
			return sb.ToString();
		}

        protected byte[] GetBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }
    }
}
