using System.IO;
using SharedCore.Helpers;
using SharedCore.Model;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Helpers
{
    /// <summary>
    /// Class provides all necessary helper methods for handling the HaraldBlob.
    /// The Harald-Blob consists of 3 different flash memory areas ("AppImage0", "AppImage1" and "AppFlags"
    /// for AVR based locks = KE380, and "hex8" and "version" for PIC based locks = KE330.
    /// KE380 locks contain a blob with raydialology counters
    /// KE330 locks contain no blob
    /// </summary>
    internal class HaraldBlobHelpers
    {
        /// <summary>
        /// Method extracts the counters from EEprom data of type AVR, KE380 locks ("not HaraldBlob conform") 
        /// and puts them into a bytelayout of a HaraldBlob, needed for raydialology
        /// </summary>
        /// <param name="eeData"></param>
        /// <returns></returns>
        internal static byte[] GetCounters(byte[] eeData)
        {
            MemoryStream ms = new MemoryStream();

            // cyledatacounter.v 
            ms.Write(eeData, 5, 1);

            // batteryhistory
            ms.Write(eeData, 6, 2);

            // paramupdtcounter 
            ms.Write(eeData, 10, 2); // index is a bytevariable

            // cyledataindex (global counter)
            ms.Write(eeData, 8, 2); // index is a bytevariable

            // cyledataoffset
            ms.Write(eeData, 12, 2); // data is a string (2byte)

            // aco
            ms.Write(eeData, 19, 2);

            // crawlcount
            ms.Write(eeData, 21, 2);

            // activationcount
            ms.Write(eeData, 14, 2);

            return ms.ToArray();
        }

        /// <summary>
        /// Method extracts the lock data from EEprom data of type AVR, KE380 locks ("not HaraldBlob conform") 
        /// and puts them into a bytelayout of a HaraldBlob, needed for raydialology
        /// </summary>
        /// <param name="eeData"></param>
        /// <returns></returns>
        internal static byte[] GetLockData(byte[] eeData)
        {
            MemoryStream ms = new MemoryStream();

            // masterlockcode
            ms.Write(eeData, 0, 1);
            ms.Write(eeData, 1, 1);
            ms.Write(eeData, 2, 1);

            // extaco
            ms.Write(eeData, 16, 1);

            // extacotimer
            ms.Write(eeData, 17, 1);

            // extcrawlcount
            ms.Write(eeData, 18, 1);

            return ms.ToArray();
        }

        /// <summary>
        /// Method determines the Lock <see cref="SoftwareVersion"/> object from raw EE Data (of the lock, type code (HEX) AVR)
        /// </summary>
        /// <param name="eeData"></param>
        /// <returns></returns>
        internal static SoftwareVersion ExtractLockVersionFromEEData(byte[] eeData)
        {
            SoftwareVersion softwareVersion = new SoftwareVersion();
            if (eeData != null && eeData.Length >= 5)
            {
                // extract version number from file
                int major = System.Convert.ToInt32(eeData[HaraldEEDataPositions.SWMajor]);
                int minor = System.Convert.ToInt32(eeData[HaraldEEDataPositions.SWMinor]);

                // set values
                softwareVersion.Major = major;
                softwareVersion.Minor = minor;
                softwareVersion.Revision = 0;
            }
            return softwareVersion;
        }

        /// <summary>
        /// Method determines if parameters should be updated for the provided <see cref="ParameterFile"/> object.
        /// These are determined by the version number (validVersions).<see cref="ParameterFile.Version"/> - where the version
        /// number in the file is extracted by <see cref="ParameterFile.VersionFromFileName"/> method for <see cref="ParameterFile"/>
        /// objects
        /// In addition, it also important to know, if the paramupdate should be forced or not - see <see cref="BleCommands.SendParameter(ParameterFile, bool)"/> method 
        /// documentation
        /// </summary>
        /// <returns>The parameters.</returns>
        /// <param name="inParameters">In parameters.</param>
        /// <param name="parameterFile">Parameter file - object</param>
        internal static bool ShouldUpdateParameters(byte[] inParameters, ParameterFile parameterFile)
        {
            int localParamVersion = ByteHelper.ByteToInt(inParameters[0]);

            bool forceParameterUpdate = localParamVersion == 200;

            // update is ALWAYS done, when the disposed versionparam is greater than the current lock parameter version
            if (parameterFile.Version > localParamVersion | forceParameterUpdate)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Method provides a parameter update functionality. The general rule is, that the version param in the parameters area, must
        /// be lower than the provided parameter update. Thus, there is a special behaviour for 
        /// the <see cref="ParameterFile"/> of type <see cref="ParameterFile.Type.Flash_Forced"/>.
        /// In future, usage of the returned byte[] array should be switched to DCU version, since it is more
        /// stable in relation to issues and can handl all KE330 and upwards KE Lock Types
        /// </summary>
        /// <returns>The parameter area.</returns>
        /// <param name="inParameters">In parameters.</param>
        /// <param name="parameterFile">Parameter file.</param>
        internal static byte[] CreateParameterArea(byte[] inParameters, ParameterFile parameterFile)
        {
            var parameters = parameterFile.Parameters;

            int localParamVersion = ByteHelper.ByteToInt(inParameters[0]);
            bool forceParameterUpdate = localParamVersion == 200;

            foreach (LockParameter parameter in parameters)
            {
                // Parameter change only allowed if parameter is EDITABLE_WHILE_SUPERMAN_OR_UNLOCKED
                if (parameter.Options == 2)
                {
                    // edit parameter
                    inParameters[parameter.Position] = (byte)parameter.Value;
                }
                // Parameter change only allowed if parameter is EDITABLE_WHILE_SUPERMAN_OR_UNLOCKED or EDITABLE_ONLY_SUPERMAN
                else if (parameter.Options == 1 && !forceParameterUpdate)
                {
                    // edit parameter
                    inParameters[parameter.Position] = (byte)parameter.Value;
                }
            }

            // Set new version, if flasher didnt force a new version
            if (localParamVersion >= 255)
            {
                inParameters[0] = 0x00;
            }
            else if (!forceParameterUpdate)
            {
                inParameters[0] = (byte)parameterFile.Version;
            }

            // SABER checksum -> new calculation field byte[63]: somehow this is also handled in the protocol
            int checksum = 0;
            for (int i = 0; i < HaraldParameterPositions.CRC; i++)
            {
                checksum += ByteHelper.ByteToInt(inParameters[i]);
            }
            checksum %= 256;
            inParameters[HaraldParameterPositions.CRC] = (byte)(255 - checksum);

            return inParameters;
        }
    }
}
