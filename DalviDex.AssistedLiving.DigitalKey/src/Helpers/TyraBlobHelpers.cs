/*
 * Reads software and bootloader versions from a Tyra lock's properties blob, and decides on and
 * builds the parameter area written back to the lock. Both parameter methods read byte 0 as the
 * version of the last parameter file applied, and byte 1 as an interval where any positive value
 * means the parameters are updated on every connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SharedCore.Device;
using SharedCore.Model;
using SharedCore.Helpers;
using SharedCore.Exceptions;
using SharedCore.Logging;

using static System.String;

using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Firmwares;

namespace DalviDex.AssistedLiving.DigitalKey.Helpers
{
    // Please update LockHelpers.GetLockModel
    // whenever any major revision numbers are altered here
    internal static class TyraBlobHelpers
    {
        internal static SoftwareVersion ExtractLockVersionFromPropertiesData(byte[] propertiesData)
        {
            // The major-version offset is cast from the TyraPropertiesPositions enum. The lock
            // software version passes true to SoftwareVersion.Build, while the bootloader version
            // below passes false.
            return SoftwareVersion.Build(propertiesData, (int)TyraPropertiesPositions.SWMajor, true);
        }

        internal static SoftwareVersion ExtractBootloaderVersionFromPropertiesData(byte[] propertiesData)
        {
            return SoftwareVersion.Build(propertiesData, (int)TyraPropertiesPositions.BootloaderMajor, false);
        }

        internal static bool ShouldUpdateParameters(byte[] inParameters, ParameterFile parameterFile)
        {
            int previousParameterFileVersion = ByteHelper.ByteToInt(inParameters[0]);
            int parameterInterval = ByteHelper.ByteToInt(inParameters[1]);
            bool updateEveryConnection = parameterInterval > 0;

            // Examples: stored version 3 and file version 4 give true; stored 4, file 4 and
            // interval 0 give false; any positive interval gives true whatever the versions are.
            if (parameterFile.Version > previousParameterFileVersion || updateEveryConnection)
            {
                return true; //Update from User or by version
            }

            return false;
        }

        /// <summary>
        /// Writes into inParameters in place and returns that same array. Parameters whose Position
        /// lies beyond the array are skipped.
        /// </summary>
        internal static byte[] CreateParameterArea(byte[] inParameters, ParameterFile parameterFile)
        {
            List<LockParameter> parameters = parameterFile.Parameters;

            int previousParameterFileVersion = ByteHelper.ByteToInt(inParameters[0]);
            int parameterInterval = ByteHelper.ByteToInt(inParameters[1]);
            bool updateEveryConnection = parameterInterval > 0;

            foreach (LockParameter parameter in parameters)
            {
                if (parameter.Position < inParameters.Length)
                {
                    // Options 2 is always written. Options 1 is written only when not in
                    // every-connection mode. Any other Options value is never written.
                    if (parameter.Options == 2 || (parameter.Options == 1 && !updateEveryConnection))
                    {
                        if (parameter.Position == TyraParameterPositions.BLEAdvertiseInterval || parameter.Position == TyraParameterPositions.ReversePulseLength)
                        {
                            //PasswordHash
                            byte[] value = ByteHelper.ShortToByteArray(parameter.Value);
                            // These two positions take a 16-bit value spread over Position and
                            // Position+1, in the byte order ShortToByteArray returns. All other
                            // positions keep only the low 8 bits of Value.
                            inParameters[parameter.Position] = value[0];
                            inParameters[parameter.Position + 1] = value[1];
                        }
                        else
                        {
                            inParameters[parameter.Position] = (byte)parameter.Value;
                        }
                    }
                }
            }

            // Byte 0 is reset to zero after the previous version reached 255, so a later file with
            // version 1 or more again compares as newer in ShouldUpdateParameters. In
            // every-connection mode below 255, the version byte is left unchanged.
            if (previousParameterFileVersion >= 255)
            {
                inParameters[0] = 0x00; //Nulls parameter version after value = 255. Stupid tapeout constraint...
            }
            else if(!updateEveryConnection)
            {
                inParameters[0] = (byte)parameterFile.Version;
            }

            return inParameters;
        }
    }
}
