/*
 * Error code and description carried by an API response.
 */
namespace Custom.Tools.APIProxy.Message
{
    public class BaseResponse
    {
        public int ErrorCode { get; set; }
        public string ErrorDescription { get; set; }
    }
}
