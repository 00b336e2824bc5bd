/*
 * Returns a group collection, which starts empty instead of null until assigned.
 */
using SharedCore.Response;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.Response
{
    public class GetGroupsResponse : AbstractResponse
    {
        public GroupCollection Groups { get; set; } = new GroupCollection();
    }
}
