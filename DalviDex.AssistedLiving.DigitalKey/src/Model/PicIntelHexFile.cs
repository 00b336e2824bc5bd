namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// Sends each record back with the CRLF it had in the file.
    /// </summary>
    public class PicIntelHexFile : AbstractIntelHexFile
    {
        public PicIntelHexFile(string fileAsBase64) : base(fileAsBase64)
        {
        }

        public override byte[] GetFirstRecord()
        {
            CurrentRecordIndex = 0;
            return GetBytes(Records[CurrentRecordIndex] + "\r\n");
        }

        public override byte[] GetNextRecord()
        {
            CurrentRecordIndex += 1;
            if (CurrentRecordIndex < Records.Count)
            {
                return GetBytes(Records[CurrentRecordIndex] + "\r\n");
            }
            // An empty array signals that there are no more records.
            return new byte[0];
        }

        public override int GetNbrOfRecords()
        {
            return Records.Count;
        }
    }
}
