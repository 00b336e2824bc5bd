/*
 * Collection type for ClientMedicineCabinetMapping records with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class ClientMedicineCabinetMappingCollection : MappingObjectCollection<ClientMedicineCabinetMapping>
    {
    }
}
