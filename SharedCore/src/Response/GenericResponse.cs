namespace SharedCore.Response
{
    /// <summary>
    /// The response of a request that has nothing to answer but its success.
    /// </summary>
    public class GenericResponse : AbstractResponse
    {
        public GenericResponse() : base()
        {
        }
    }
}
