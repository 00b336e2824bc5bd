/*
 * Lists client address kinds; Unknown (4) and UnknownServer (255) are separate values.
 */
namespace DalviDex.AssistedLiving.Model
{
	public enum ClientAddressType {
		Home = 0,
		Work = 1,
		Temporary = 2,
		Other = 3,
        Unknown = 4,
		UnknownServer = 255,
	}
}
