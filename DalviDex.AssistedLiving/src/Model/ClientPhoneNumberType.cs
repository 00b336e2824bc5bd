/*
 * Lists client phone number kinds; Unknown (5) and UnknownServer (255) are separate values.
 */
namespace DalviDex.AssistedLiving.Model
{
	public enum ClientPhoneNumberType {
		Home = 0,
		Work = 1,
		Mobile = 2,
		Fax = 3,
		Other = 4,
		Unknown = 5,
		UnknownServer = 255,
	}

}
