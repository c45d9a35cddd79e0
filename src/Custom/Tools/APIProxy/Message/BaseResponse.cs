/*
 * Error code and description carried by an API response, with its time stamp, file version and
 * detail text.
 */
using System;

namespace Custom.Tools.APIProxy.Message
{
    public class BaseResponse
    {
        public int ErrorCode { get; set; }
        public string ErrorDescription { get; set; }
        public DateTime Timestamp { get; set; }
        public string FileVersion { get; set; }
        public string Detail { get; set; }
    }
}
