/*
 * Empty result types for creating a report and for deleting activity comments.
 */
using SharedCore.Response;

namespace DalviDex.AssistedLiving.Response
{
    public class CreateReportResponse : AbstractResponse
    {
    }

    public class DeleteActivityCommentsResponse : AbstractResponse
    {
    }
}
