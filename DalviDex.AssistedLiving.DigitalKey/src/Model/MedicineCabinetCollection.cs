/*
 * A typed holder collection of MedicineCabinet objects, with no members of its own.
 */
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class MedicineCabinetCollection : RenritoObjectHolderCollection<MedicineCabinet>
    {        
    }
}
