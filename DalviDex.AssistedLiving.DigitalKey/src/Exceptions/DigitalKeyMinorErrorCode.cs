namespace DalviDex.AssistedLiving.DigitalKey.Exceptions
{
    /// <summary>
    /// Minor error codes carried next to a DigitalKeyErrorCode; NONE when there is no detail.
    /// </summary>
    public static class DigitalKeyMinorErrorCode
    {
        public const int NONE = 0;
    }
}
