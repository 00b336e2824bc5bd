/*
 * Holds the results of client message operations: fetch, write, remove and mark as read. Only the
 * fetch carries data. Its collection starts empty rather than null and can be replaced only inside
 * this assembly.
 */
using SharedCore.Response;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.Response
{
    public class GetClientMessagesResponse : AbstractResponse
    {
        public ClientMessageCollection ClientMessages { get; internal set; } = new ClientMessageCollection();
    }

    public class WriteClientMessagesResponse : AbstractResponse
    {
    }

    public class RemoveClientMessageResponse : AbstractResponse
    {
    }

    public class MarkClientMessageAsReadResponse : AbstractResponse
    {
    }

}
