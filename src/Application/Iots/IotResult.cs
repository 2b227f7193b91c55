/*
 * Response envelope whose IIotResult interface lets IotReturnAttribute check Code without knowing
 * T.
 */
namespace Application.Iots
{
    public class IotResult<T> : IIotResult
    {
        public string Msg { get; set; }

        public ErrorCode Code { get; set; }

        public T Data { get; set; }
    }
}
