namespace SharedCore.Model
{
	/// <summary>
	/// Operating system build details, modelled on Android's Build.VERSION fields. Every string
	/// defaults to empty rather than null, and SDKInt defaults to 0 until filled. Values are kept
	/// raw. ReleaseVer such as "2.2" has only two parts, so SoftwareVersion.Build on it yields an
	/// invalid version.
	/// </summary>
	public class OperatingSystemInformation
	{
		/// <summary>
		/// The system bootloader version number
		/// Typically this indicates the very first software that ran when the enclosing device booted
		/// WARNING: we have observed this value to change on a device across OS updates
		/// Can't test what we support on iOS or Windows
		/// </summary>
        public string Base { get; set; } = string.Empty;

		/// <summary> The user visible version string </summary>
		/// <example>2.2 or 2.3</example>
		public string ReleaseVer { get; set; } = string.Empty;

		/// <summary>
		/// The user-visible SDK version of the framework in its raw String representation.
		/// The value of this field is equivalent to ReleaseVer on any final, released SDK.
		/// </summary>
		/// <example>REL</example>
        public string SDK { get; set; } = string.Empty;

		/// <summary> The user-visible security patch level </summary>
		/// <example>May 1, 2015</example>
        public string SecurityPatch { get; set; } = string.Empty;

		/// <summary>
		/// A build ID string meant for displaying to the user
		/// Suitable for display in a debug or error message. Examples: "REL", "LMY41C", "eng.(user-name).(date-time)".
		/// </summary>
		/// <example>LMY49K</example>
        public string Id { get; set; } = string.Empty;

		/// <summary>
		///  The internal value used by the underlying source control to
		///  represent this build. E.g., a perforce changelist number or a git hash.
		/// </summary>
		/// <example>eng.(user-name).20150623.151318 if the build was compiled on 23 June 2015</example>
        public string Incremental { get; set; } = string.Empty;

		/// <summary> The development SDK int defined in android/os/Build.VERSION_CODES</summary>
		/// <example>21</example>
		public int SDKInt { get; set; }
	}
}
