namespace IS.DaldeNia.Core.Data.Domain.EPGU.Web
{
    /// <summary>
    /// Answer to a check request of the public-services portal: the car found, a message and a code.
    /// </summary>
    public class CheckBaseResponse
    {
        public CheckBaseResponse(long? id, string message, int code)
        {
            Id = id;
            Message = message;
            Code = code;
        }

        public long? Id { get; private set; }
        public string Message { get; private set; }
        public int Code { get; private set; }
    }
}
