/*
 * Adapts the shared phone dialer to a client number: Phonenumber is derived on every read from
 * ClientPhoneNumber.Number using ToPhonenumberOnly.
 */
using SharedCore.Helpers;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.Request
{
    public class StartClientPhoneDialerRequest: SharedCore.Request.StartPhoneDialerRequest
    {
        public override string Phonenumber
        {
            get
            {
                return ClientPhoneNumber.Number.ToPhonenumberOnly();
            }
        }

        public ClientPhoneNumber ClientPhoneNumber { get; set; } = new ClientPhoneNumber();
    }
}
