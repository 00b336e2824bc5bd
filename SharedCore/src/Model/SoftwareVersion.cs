/*
 * Represents a Major.Minor.Revision version with an optional build number and an IsValid flag. The
 * static Build overloads read strings, string parts, unsigned numbers or raw bytes. When the input
 * lacks three parts, they return an unset instance with IsValid false. IsHigher orders two valid
 * versions field by field, and Equals and Clone cover all five properties.
 */
using System;
namespace SharedCore.Model
{
    public sealed class SoftwareVersion : IEquatable<SoftwareVersion>, ICloneable
    {
        public SoftwareVersion()
        {
        }

        public int Major { get; set; }

        public int Minor { get; set; }

        public int Revision { get; set; }

        public int? BuildNumber { get; set; }

        /// <summary>
        /// The Build overloads set this to true on success; a newly constructed instance has it
        /// false.
        /// </summary>
        public bool IsValid { get; set; }

        public bool Equals(SoftwareVersion other)
        {
            // IsValid takes part in equality, so 0.0.0 built from three zero bytes is valid and
            // differs from a default instance.
            if (other != null && other.Major == Major && other.Minor == Minor && other.Revision == Revision && other.BuildNumber == BuildNumber && other.IsValid == IsValid)
                return true;

            return false;
        }

        public object Clone()
        {
            return new SoftwareVersion
            {
                Major = Major,
                Minor = Minor,
                Revision = Revision,
                BuildNumber = BuildNumber,
                IsValid = IsValid
            };
        }

        public override string ToString()
        {
            return BuildNumber == null ? $"{Major}.{Minor}.{Revision}" : $"{Major}.{Minor}.{Revision}.{BuildNumber}";
        }

        public static SoftwareVersion Build(string version)
        {
            return Build(version.Split('.'));
        }

        public static SoftwareVersion Build(string[] versionParts)
        {
            var returnValue = new SoftwareVersion();
            // With fewer than three parts, all fields stay zero and IsValid stays false. A
            // non-numeric major, minor or revision throws from int.Parse. A non-numeric fourth
            // part only leaves BuildNumber null, and parts after the fourth are ignored.
            if (versionParts != null && versionParts.Length >= 3)
            {
                returnValue.Major = int.Parse(versionParts[0]);
                returnValue.Minor = int.Parse(versionParts[1]);
                returnValue.Revision = int.Parse(versionParts[2]);
                if (versionParts.Length > 3)
                {
                    if (int.TryParse(versionParts[3], out int value))
                        returnValue.BuildNumber = value;
                }
                returnValue.IsValid = true;
            }
            return returnValue;
        }

        public static SoftwareVersion Build(string major, string minor, string revision, string build = null)
        {
            var returnValue = new SoftwareVersion();
            // A blank major, minor or revision yields an invalid default; a null or non-numeric
            // build leaves BuildNumber null.
            if (!string.IsNullOrWhiteSpace(major) && !string.IsNullOrWhiteSpace(minor) && !string.IsNullOrWhiteSpace(revision))
            {
                returnValue.Major = int.Parse(major);
                returnValue.Minor = int.Parse(minor);
                returnValue.Revision = int.Parse(revision);
                if (int.TryParse(build, out int value))
                    returnValue.BuildNumber = value;
                returnValue.IsValid = true;
            }
            return returnValue;
        }

        public static SoftwareVersion Build(uint major, uint minor, uint revision, uint? build = null)
        {
            // Always returns a valid version; the casts to int are not range-checked here.
            return new SoftwareVersion
            {
                Major = (int)major,
                Minor = (int)minor,
                Revision = (int)revision,
                BuildNumber = (int?)build,
                IsValid = true
            };
        }

        public static SoftwareVersion Build(byte[] bytes, int offset = 0, bool extendedRevision = false)
        {
            var returnValue = new SoftwareVersion();
            // Needs at least three bytes from the offset onward; this overload never sets
            // BuildNumber.
            if (bytes != null && (bytes.Length - offset) >= 3)
            {
                int major = Convert.ToInt32(bytes[offset]);
                int minor = Convert.ToInt32(bytes[offset + 1]);
                int revision = Convert.ToInt32(bytes[offset + 2]);

                // With extendedRevision and a fourth byte, that byte becomes the high byte of the
                // revision: bytes 3, 7, 44, 1 give revision 44 + 256 = 300.
                if (extendedRevision && bytes.Length - offset >= 4)
                    revision += Convert.ToInt32(bytes[offset + 3]) << 8;

                returnValue.Major = major;
                returnValue.Minor = minor;
                returnValue.Revision = revision;
                returnValue.IsValid = true;
            }
            return returnValue;
        }

        public bool IsHigher(SoftwareVersion currentVersion)
        {
            if (!currentVersion.IsValid || !IsValid)
                return false;

            // Compares Major, then Minor, then Revision, moving to the next field only when the
            // current one is equal; for example, 2.0.0 is higher than 1.9.9.
            if (Major == currentVersion.Major)
            {
                if (Minor == currentVersion.Minor)
                {
                    if (Revision == currentVersion.Revision)
                    {
                        if (BuildNumber > currentVersion.BuildNumber)
                            return true;
                    }
                    else if (Revision > currentVersion.Revision)
                        return true;
                }
                else if (Minor > currentVersion.Minor)
                    return true;
            }
            else if (Major > currentVersion.Major)
                return true;

            return false;
        }
    }
}
