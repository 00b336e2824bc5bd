/*
 * MobileBankId is an alias of BankId, so both names compare equal as 0.
 */
namespace DalviDex.AssistedLiving.Model
{
	public enum SigningMethod
	{
        BankId = 0,
        MobileBankId = BankId,
		Basic = 1,
		Unkown = 255
	}
}
