/*
 * Guards five licence-module requests to a remote server. Each public method first checks that the
 * licence code is present and exactly CodeWidth + BufferSize + RetryCount characters long. It then
 * checks that the code ends in a checksum matching the rest, and only then hands the request to a
 * new ApiClient. A failure returns a BaseResponse with ErrorCode 8002 (empty), 8003 (wrong length)
 * or 8004 (checksum mismatch) plus the matching LicenseError description, and the server is never
 * contacted. The only shared state is ServerURL, which is read at call time and passed unchanged
 * to every ApiClient call.
 */
using TelveBex;
using Custom.Tools.APIProxy.Message;
using PrinterUpgrade;

namespace Custom.Tools.APIProxy
{
    public class NFPrinterManagement
    {
        /// <summary>
        /// Backing field for ServerURL; it starts null and is never checked here, so a request made
        /// before it is set passes null to ApiClient.
        /// </summary>
        private string serverURL;
        public string ServerURL
        {
            get
            {
                return serverURL;
            }
            set
            {
                serverURL = value;
            }
        }

        /// <summary>
        /// Validates licenseUUID and, on success, returns ApiClient.ExecuteCommand's response for
        /// this code and printer serial; strPrinterSN is forwarded without any check.
        /// </summary>
        public BaseResponse BurnNFModule(string licenseUUID,string strPrinterSN)
        {
            // Null and empty both yield 8002; a string of only spaces is not empty and falls
            // through to the length check.
            if (string.IsNullOrEmpty(licenseUUID))
            {
                BaseResponse burnNullLicenseUuidResponse = new BaseResponse()
                {
                    ErrorCode = 8002,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.LicenseUuidNull)
                };
                return burnNullLicenseUuidResponse;
            }
            // For example, with CodeWidth 8, BufferSize 16 and RetryCount 4, only 28-character
            // codes pass and 27 or 29 give 8003; this check also keeps the Substring calls below
            // inside the string.
            if (licenseUUID.Length != ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize + ChecksumCalculator.RetryCount)
            {
                BaseResponse burnInvalidLicenseUuidResponse = new BaseResponse()
                {
                    ErrorCode = 8003,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.LicenseUuidLength)
                };
                return burnInvalidLicenseUuidResponse;
            }
            // With those widths and StepCount 4, licenseId is characters 0–7, authoCode 8–11,
            // randomCode 12–23 and checksumCode 24–27, so the first three parts rebuild the first
            // CodeWidth + BufferSize characters in order.
            string licenseId = licenseUUID.Substring(0, ChecksumCalculator.CodeWidth);
            string authoCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth, ChecksumCalculator.StepCount);
            string randomCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth + ChecksumCalculator.StepCount, ChecksumCalculator.BufferSize - ChecksumCalculator.StepCount);
            string checksumCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize, ChecksumCalculator.RetryCount);
            // The checksum covers the whole code except its trailing checksum part, and is then
            // turned into text with the format string returned by App.DecryptString before
            // comparison.
            int num = ChecksumCalculator.ComputeChecksum(licenseId + authoCode + randomCode);
            string expectedChecksum = num.ToString(App.DecryptString(0, '÷', 9, 1812916119));
            // string.Compare with ignoreCase false is a case-sensitive, culture-aware comparison,
            // so a checksum part that differs only in letter case is rejected with 8004.
            if (string.Compare(checksumCode, expectedChecksum, false) != 0)
            {
                BaseResponse burnChecksumErrorResponse = new BaseResponse()
                {
                    ErrorCode = 8004,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.ChecksumError)
                };
                return burnChecksumErrorResponse;
            }
            // A new ApiClient is created per call; both the split parts and the full licenseUUID
            // are sent.
            return new ApiClient().ExecuteCommand(ServerURL, authoCode, randomCode, licenseUUID, strPrinterSN);
        }

        /// <summary>
        /// Same checks and error codes as BurnNFModule, but a valid code is sent through
        /// ApiClient.ExecuteQuery together with the printer serial.
        /// </summary>
        public BaseResponse ReserveNFModule(string licenseUUID,string strPrinterSN)
        {
            if (string.IsNullOrEmpty(licenseUUID))
            {
                BaseResponse resNullLicenseUuidResponse = new BaseResponse()
                {
                    ErrorCode = 8002,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.LicenseUuidNull)
                };
                return resNullLicenseUuidResponse;
            }
            if (licenseUUID.Length != ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize + ChecksumCalculator.RetryCount)
            {
                BaseResponse resInvalidLicenseUuidResponse = new BaseResponse()
                {
                    ErrorCode = 8003,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.LicenseUuidLength)
                };
                return resInvalidLicenseUuidResponse;
            }
            string licenseId = licenseUUID.Substring(0, ChecksumCalculator.CodeWidth);
            string authoCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth, ChecksumCalculator.StepCount);
            string randomCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth + ChecksumCalculator.StepCount, ChecksumCalculator.BufferSize - ChecksumCalculator.StepCount);
            string checksumCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize, ChecksumCalculator.RetryCount);
            int num = ChecksumCalculator.ComputeChecksum(licenseId + authoCode + randomCode);
            // The format string here comes from this method's own App.DecryptString arguments, so
            // each method's expected-checksum text depends on that call's result.
            string expectedChecksum = num.ToString(App.DecryptString(4, 'b', 15, 1812916115));
            if (string.Compare(checksumCode, expectedChecksum, false) != 0)
            {
                BaseResponse resChecksumErrorResponse = new BaseResponse()
                {
                    ErrorCode = 8004,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.ChecksumError)
                };
                return resChecksumErrorResponse;
            }
            return new ApiClient().ExecuteQuery(ServerURL, authoCode, randomCode, licenseUUID, strPrinterSN);
        }

        /// <summary>
        /// Same validation as the other methods but takes no printer serial; a valid code is passed
        /// to ApiClient.GetStatus.
        /// </summary>
        public BaseResponse GeStatusNFModule(string licenseUUID)
        {
            if (string.IsNullOrEmpty(licenseUUID))
            {
                BaseResponse getstNullLicenseUuidResponse = new BaseResponse()
                {
                    ErrorCode = 8002,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.LicenseUuidNull)
                };
                return getstNullLicenseUuidResponse;
            }
            if (licenseUUID.Length != ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize + ChecksumCalculator.RetryCount)
            {
                BaseResponse getstInvalidLicenseUuidResponse = new BaseResponse()
                {
                    ErrorCode = 8003,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.LicenseUuidLength)
                };
                return getstInvalidLicenseUuidResponse;
            }
            string licenseId = licenseUUID.Substring(0, ChecksumCalculator.CodeWidth);
            string authoCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth, ChecksumCalculator.StepCount);
            string randomCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth + ChecksumCalculator.StepCount, ChecksumCalculator.BufferSize - ChecksumCalculator.StepCount);
            string checksumCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize, ChecksumCalculator.RetryCount);
            int num = ChecksumCalculator.ComputeChecksum(licenseId + authoCode + randomCode);
            string expectedChecksum = num.ToString(App.DecryptString(0, '\u0016', 14, 1812916119));
            if (string.Compare(checksumCode, expectedChecksum, false) != 0)
            {
                BaseResponse getstChecksumErrorResponse = new BaseResponse()
                {
                    ErrorCode = 8004,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.ChecksumError)
                };
                return getstChecksumErrorResponse;
            }
            // Unlike BurnNFModule and ReserveNFModule, no serial number reaches the server here.
            return new ApiClient().GetStatus(ServerURL, authoCode, randomCode, licenseUUID);
        }

        /// <summary>
        /// Same validation; a valid code plus the printer serial goes to ApiClient.GetHeaderBin,
        /// whose response is returned unchanged.
        /// </summary>
        public BaseResponse ConfirmReservedNFModule(string licenseUUID, string strPrinterSN)
        {
            if (string.IsNullOrEmpty(licenseUUID))
            {
                BaseResponse conrevNullLicenseUuidResponse = new BaseResponse()
                {
                    ErrorCode = 8002,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.LicenseUuidNull)
                };
                return conrevNullLicenseUuidResponse;
            }
            if (licenseUUID.Length != ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize + ChecksumCalculator.RetryCount)
            {
                BaseResponse conrevInvalidLicenseUuidResponse = new BaseResponse()
                {
                    ErrorCode = 8003,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.LicenseUuidLength)
                };
                return conrevInvalidLicenseUuidResponse;
            }
            string licenseId = licenseUUID.Substring(0, ChecksumCalculator.CodeWidth);
            string authoCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth, ChecksumCalculator.StepCount);
            string randomCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth + ChecksumCalculator.StepCount, ChecksumCalculator.BufferSize - ChecksumCalculator.StepCount);
            string checksumCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize, ChecksumCalculator.RetryCount);
            int num = ChecksumCalculator.ComputeChecksum(licenseId + authoCode + randomCode);
            string expectedChecksum = num.ToString(App.DecryptString(8, '\u0090', 5, 1812916127));
            if (string.Compare(checksumCode, expectedChecksum, false) != 0)
            {
                BaseResponse conrevChecksumErrorResponse = new BaseResponse()
                {
                    ErrorCode = 8004,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.ChecksumError)
                };
                return conrevChecksumErrorResponse;
            }
            return new ApiClient().GetHeaderBin(ServerURL, authoCode, randomCode, licenseUUID, strPrinterSN);
        }

        /// <summary>
        /// Same validation with no serial; a valid code is passed to ApiClient.GetDeviceInfo.
        /// </summary>
        public  BaseResponse FreeReservedNFModule(string licenseUUID)
        {
            if (string.IsNullOrEmpty(licenseUUID))
            {
                BaseResponse freeresNullLicenseUuidResponse = new BaseResponse()
                {
                    ErrorCode = 8002,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.LicenseUuidNull)
                };
                return freeresNullLicenseUuidResponse;
            }
            if (licenseUUID.Length != ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize + ChecksumCalculator.RetryCount)
            {
                BaseResponse freeresInvalidLicenseUuidResponse = new BaseResponse()
                {
                    ErrorCode = 8003,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.LicenseUuidLength)
                };
                return freeresInvalidLicenseUuidResponse;
            }
            string licenseId = licenseUUID.Substring(0, ChecksumCalculator.CodeWidth);
            string authoCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth, ChecksumCalculator.StepCount);
            string randomCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth + ChecksumCalculator.StepCount, ChecksumCalculator.BufferSize - ChecksumCalculator.StepCount);
            string checksumCode = licenseUUID.Substring(ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize, ChecksumCalculator.RetryCount);
            int num = ChecksumCalculator.ComputeChecksum(licenseId + authoCode + randomCode);
            string expectedChecksum = num.ToString(App.DecryptString(7, '\u0017', 8, 1812916112));
            if (string.Compare(checksumCode, expectedChecksum, false) != 0)
            {
                BaseResponse freeresChecksumErrorResponse = new BaseResponse()
                {
                    ErrorCode = 8004,
                    ErrorDescription = GenericFunctions.ToDescription(ChecksumCalculator.LicenseError.ChecksumError)
                };
                return freeresChecksumErrorResponse;
            }
            // All five methods repeat the same checks, so a change to the code layout or error
            // codes must be made in each of them.
            return new ApiClient().GetDeviceInfo(ServerURL, authoCode, randomCode, licenseUUID);
        }
    }
}
