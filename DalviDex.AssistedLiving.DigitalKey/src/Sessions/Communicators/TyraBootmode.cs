/*
 * Internal Tyra boot modes: Classic is 0 and LE is 1.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
    internal enum TyraBootmode
    {
        Classic,
        LE
    }
}
