namespace SharedCore.Response
{
    /// <summary>
    /// Base of every response. HasBeenCancelled is filled in by AbstractRequest.Process from the
    /// request that produced the response.
    /// </summary>
    public abstract class AbstractResponse
    {
        protected AbstractResponse()
        {
        }

        public bool HasBeenCancelled { get; set; }
    }
}
