/*
 * Adds a linear lookup by ObjectId that returns the first item whose id matches exactly, or null
 * if none does.
 */
using SharedCore.Logging;
using Newtonsoft.Json;

namespace SharedCore.Model
{
    public class IdentifiableObjectCollection<T> : BaseObjectCollection<T>
        where T : IdentifiableObject, new()
    {
        public T FindByObjectId(string objectId)
        {
            foreach (var item in this)
            {
                if (item.ObjectId == objectId)
                    return item;
            }

            return null;
        }
    }
}
