/*
 * Result carrying a MedicineCabinetCollection that starts as an empty collection rather than null.
 */
using DalviDex.AssistedLiving.DigitalKey.Model;
using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class GetMedicineCabinetsResponse : AbstractResponse
    {
        public MedicineCabinetCollection MedicineCabinets { get; set; } = new MedicineCabinetCollection();
    }
}
