/*
 * Serves the records of a base64 hex file one line at a time, each with a line feed appended and
 * encoded as bytes. GetFirstRecord resets the shared CurrentRecordIndex cursor to zero and
 * GetNextRecord advances it.
 */
using SharedCore.Logging;
using System;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class ArmIntelHexFile : AbstractIntelHexFile
    {
        public ArmIntelHexFile(string fileAsBase64) : base(fileAsBase64)
        {
        }

        public override byte[] GetFirstRecord()
        {
            CurrentRecordIndex = 0;
            // Records[0] throws ArgumentOutOfRangeException when no line was read; CheckValidFile
            // reports that case with its own exception.
            string line = Records[CurrentRecordIndex] + "\n";
            return GetBytes(line);
        }

        public override byte[] GetNextRecord()
        {
            CurrentRecordIndex += 1;
            if (CurrentRecordIndex < Records.Count)
            {
                string line = Records[CurrentRecordIndex] + "\n";
                return GetBytes(line);
            }
            // Past the last record an empty array is returned, and the cursor keeps growing with
            // each further call.
            return new byte[0];
        }

        public override int GetNbrOfRecords()
        {
            return Records.Count;
        }
    }
}
