/*
 * Wraps a remote licensing and device service behind five calls, each taking a base URL,
 * credentials and a serial number and returning a response object with an error code and
 * description. Every public path formats a form payload and a target URL, then hands them to
 * SendPostRequest. SendPostRequest performs the authenticated HTTP POST, logs the exchange and
 * returns the raw JSON text. Each caller deserializes that text dynamically, so success replies
 * and the error JSON produced locally for network failures go through the same parsing. The only
 * shared state is a lazily built dynamic call site, plus the process-wide certificate callback
 * that every request installs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Script.Serialization;
using Microsoft.CSharp.RuntimeBinder;

using TelveBex;
using TelveBex.Models.ToolsItems;
using static TelveBex.ResultWriteDataToPrinter;
using TelveBex.Tools;
using TelveBex.Views;
using TelveBex.Windows;
using Custom.Tools.APIProxy.Message;
using XamlGeneratedNamespace;

#pragma warning disable 1591

namespace PrinterUpgrade
{
    /// <summary>
    /// Stateless apart from the static call site; instances can be reused and each call is
    /// independent.
    /// </summary>
    internal sealed class ApiClient
    {
        /// <summary>
        /// Dynamic member-invocation site built on the first InvokeMember call and kept for every
        /// later call in the process.
        /// </summary>
        private static CallSite<Func<CallSite, object, object>> memberCallSite;

        /// <summary>
        /// Validates the server certificate with the default policy checks.
        /// </summary>
        private static bool ValidateServerCertificate( Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors )
        {
            // Accepts the certificate only when the default chain and name checks report no
            // errors; any error makes the TLS handshake fail.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Invokes a parameterless member on a runtime-typed object through the C# binder.
        /// GetStatus uses it to ask the deserialized status value for its type.
        /// </summary>
        private static object InvokeMember( object target, string memberName )
        {
            // The site is created once and then reused, so the binder cost is paid only on the
            // first call.
            if( memberCallSite == null )
                memberCallSite = CallSite<Func<CallSite, object, object>>.Create(
                                    Binder.InvokeMember( CSharpBinderFlags.None, memberName, null, typeof( ApiClient ),
                                        new[] { CSharpArgumentInfo.Create( CSharpArgumentInfoFlags.None, null ) } ) );
            return memberCallSite.Target( memberCallSite, target );
        }

        /// <summary>
        /// Posts a command for one device and returns only the error code and description from the
        /// reply. Failures map to 8000 when the reply cannot be read and 8001 when no text came
        /// back.
        /// </summary>
        internal BaseResponse ExecuteCommand( string apiUrl, string user, string password, string serialNumber, string data )
        {
            BaseResponse r = new BaseResponse();

            // The payload template takes the serial number as argument 0 and the data as argument
            // 1. The URL template combines apiUrl with an endpoint part.
            string payload = string.Format( ConsoleManager.DecodeTextWide( 689603299, 4, 2L ), serialNumber, data );
            string URL = string.Format( SetDateTimeTag.DecodeNameString( 1, 782122044, null, typeof( FontList.PrintFontDelegate ) ), apiUrl, ConsoleManager.DecodeText( 1057313533, 0, null ) );

            // An empty result also covers transport failures that SendPostRequest does not turn
            // into JSON, such as timeouts.
            string result = SendPostRequest( user, password, URL, payload );

            if( !string.IsNullOrEmpty( result ) ) {
                try {
                    var jss = new JavaScriptSerializer();
                    // JavaScriptSerializer turns a JSON object into a string-keyed dictionary, so
                    // the indexers below are key lookups. A missing key or an incompatible value
                    // type throws and is caught below.
                    dynamic responseData = jss.Deserialize< dynamic >( result );

                    r.ErrorCode = responseData[ UiHelpers.DecodeString( null, 5, 1108688474 ) ];
                    r.ErrorDescription = responseData[ GeneratedInternalTypeHelper.DecodeString( 6, 1734063278, null ) ];
                }
                #region Exception
                catch( Exception ex ) {
                    // 8000 marks a reply that arrived but could not be parsed or lacked the
                    // expected fields; the exception text becomes the description.
                    r.ErrorCode = 8000;
                    r.ErrorDescription = ex.Message;
                }
                #endregion
            }
            else {
                // 8001 marks an empty reply, whether the server sent nothing or the request failed
                // without a mapped status.
                r.ErrorCode = 8001;
                r.ErrorDescription = GenericFunctions.ToDescription( ChecksumCalculator.LicenseError.WebResponseEmpty );
            }
            return r;
        }

        /// <summary>
        /// Same flow as ExecuteCommand with its own payload and endpoint; only the error code and
        /// description are read back.
        /// </summary>
        internal BaseResponse ExecuteQuery( string apiUrl, string user, string password, string serialNumber, string data )
        {
            BaseResponse r = new BaseResponse();

            string payload = string.Format( ConsoleManager.DecodeTextWide( 689603296, 7, 10L ), serialNumber, data );
            string URL = string.Format( SetDateTimeTag.DecodeNameString( 4, 782122041, null, typeof( EthLocatorWindow ) ), apiUrl, UiHelpers.DecodeString( null, 8, 1108688451 ) );

            string result = SendPostRequest( user, password, URL, payload );

            if( !string.IsNullOrEmpty( result ) ) {
                try {
                    var jss = new JavaScriptSerializer();
                    dynamic responseData = jss.Deserialize< dynamic >( result );

                    r.ErrorCode = responseData[ UiHelpers.DecodeString( null, 5, 1108688474 ) ];
                    r.ErrorDescription = responseData[ GeneratedInternalTypeHelper.DecodeString( 1, 1734063273, apiUrl ) ];
                }
                #region Exception
                catch( Exception ex ) {
                    r.ErrorCode = 8000;
                    r.ErrorDescription = ex.Message;
                }
                #endregion
            }
            else {
                r.ErrorCode = 8001;
                r.ErrorDescription = GenericFunctions.ToDescription( ChecksumCalculator.LicenseError.WebResponseEmpty );
            }
            return r;
        }

        /// <summary>
        /// Reads the license and device status for one serial number into GetStatusBaseResponse.
        /// Status fields are filled only when the server reports error code 0; otherwise only the
        /// code and description are set.
        /// </summary>
        internal GetStatusBaseResponse GetStatus( string apiUrl, string user, string password, string serialNumber )
        {
            GetStatusBaseResponse r = new GetStatusBaseResponse();

            // Only the serial number is sent; the template has a single placeholder.
            string payload = string.Format( UiHelpers.DecodeString( null, 6, 1108688404 ), serialNumber );
            string URL = string.Format( SetDateTimeTag.DecodeNameString( 1, 782122044, null, typeof( PaperCharacterizationTag ) ), apiUrl, ConsoleManager.DecodeText( 1057313445, 4, null ) );

            string result = SendPostRequest( user, password, URL, payload );

            if( !string.IsNullOrEmpty( result ) ) {
                try {
                    var jss = new JavaScriptSerializer();
                    dynamic responseData = jss.Deserialize< dynamic >( result );

                    r.ErrorCode = responseData[ UiHelpers.DecodeString( null, 7, 1108688472 ) ];
                    r.ErrorDescription = responseData[ GeneratedInternalTypeHelper.DecodeString( 5, 1734063277, user ) ];

                    // A non-zero code, including 7001 or 7002 from SendPostRequest, skips field
                    // parsing and leaves every status property at its default.
                    if( r.ErrorCode == 0 ) {
                        // The status value may be a single object or a JSON array. The check below
                        // asks for its runtime type, and when it is object[] the first element is
                        // used instead.
                        dynamic statusData = responseData[ SetDateTimeTag.DecodeNameString( 2, 782118552, null, typeof( PSWHeaderModule ) ) ];
                        try {
                            // Any failure of this check is swallowed, so statusData keeps the
                            // value first read and the reads below run against it.
                            if( InvokeMember( statusData, SetDateTimeTag.DecodeString( null, 6, 40854191, null ) ) == typeof( object[] ) )
                                statusData = responseData[ SetDateTimeTag.DecodeNameString( 7, 782118557, null, typeof( PSWHeaderFonts ) ) ][ 0 ];
                        }
                        catch( Exception ) {
                        }

                        // The flag is inverted on read, so a true value in the reply gives IsUsed
                        // false.
                        r.IsUsed = !statusData[ SetDateTimeTag.DecodeNameString( 0, 782122018, null, typeof( TelveBex.MainWindow.ResultNotifier ) ) ];
                        // The JSON number is cast through int into the enum, so codes without a
                        // named member are still stored as their numeric value.
                        r.LicStatus = ( GetStatusBaseResponse.LicenseStatusCode )( int )statusData[ UiHelpers.DecodeString( null, 3, 1108688391 ) ];

                        string creationTime = statusData[ UiHelpers.DecodeString( null, 8, 1108688389 ) ];
                        // ParseExact uses the invariant culture and throws on any text that does
                        // not match the format. That throw reaches the outer catch and gives 8000,
                        // but properties assigned before it keep their values.
                        r.CreationTimeStamp = DateTime.ParseExact( creationTime, UiHelpers.DecodeString( null, 2, 1108688419 ), CultureInfo.InvariantCulture );

                        string burnTime = statusData[ UiHelpers.DecodeString( null, 2, 1108688336 ) ];
                        r.BurnTimeStamp = DateTime.ParseExact( burnTime, UiHelpers.DecodeString( null, 3, 1108688418 ), CultureInfo.InvariantCulture );

                        r.FeaturePrnSetCode = statusData[ GeneratedInternalTypeHelper.DecodeString( 4, 1734063193, serialNumber ) ];

                        // A null or empty value is replaced by a fixed default list, so
                        // CodesSupported is never built from an empty string.
                        string codes = statusData[ GeneratedInternalTypeHelper.DecodeString( 0, 1734063217, user ) ];
                        if( string.IsNullOrEmpty( codes ) )
                            codes = ConsoleManager.DecodeText( 1057310828, 4, user );
                        // Codes are separated by '|', so "A|B|C" gives three entries and "A||B"
                        // gives an empty middle entry.
                        r.CodesSupported = codes.Split( '|' );

                        string expiry = statusData[ SetDateTimeTag.DecodeNameString( 8, 782122016, null, typeof( ConfigRecord ) ) ];
                        // Parsed like the other timestamps, so a missing or malformed expiry also
                        // ends the parse with 8000.
                        r.ExpTimeStamp = DateTime.ParseExact( expiry, UiHelpers.DecodeString( null, 0, 1108688417 ), CultureInfo.InvariantCulture );

                        string deviceCode = statusData[ SetDateTimeTag.DecodeNameString( 2, 782122048, null, typeof( ResultType ) ) ];
                        r.FeatDeviceCode = deviceCode;

                        // DeviceSN comes from the reply and is not compared with the serialNumber
                        // argument.
                        string deviceSN = statusData[ ConsoleManager.DecodeTextObject( 1145123561, null, 0 ) ];
                        r.DeviceSN = deviceSN;
                    }
                }
                #region Exception
                catch( Exception ex ) {
                    r.ErrorCode = 8000;
                    r.ErrorDescription = ex.Message;
                }
                #endregion
            }
            else {
                r.ErrorCode = 8001;
                r.ErrorDescription = GenericFunctions.ToDescription( ChecksumCalculator.LicenseError.WebResponseEmpty );
            }
            return r;
        }

        /// <summary>
        /// Requests header data for a device with a serial number and data payload. Only the error
        /// code and description are read, using the same 8000 and 8001 mapping as the other calls.
        /// </summary>
        internal BaseResponse GetHeaderBin( string apiUrl, string user, string password, string serialNumber, string data )
        {
            BaseResponse r = new BaseResponse();

            string payload = string.Format( ConsoleManager.DecodeTextWide( 689603298, 5, 8L ), serialNumber, data );
            string URL = string.Format( SetDateTimeTag.DecodeNameString( 1, 782122044, null, typeof( PSWHeaderBin ) ), apiUrl, BlackmarkAutosetTag.DecryptString( 9L, 1070615888, 3, 3 ) );

            string result = SendPostRequest( user, password, URL, payload );

            if( !string.IsNullOrEmpty( result ) ) {
                try {
                    var jss = new JavaScriptSerializer();
                    dynamic responseData = jss.Deserialize< dynamic >( result );

                    r.ErrorCode = responseData[ UiHelpers.DecodeString( null, 7, 1108688472 ) ];
                    r.ErrorDescription = responseData[ GeneratedInternalTypeHelper.DecodeString( 8, 1734063264, null ) ];
                }
                #region Exception
                catch( Exception ex ) {
                    r.ErrorCode = 8000;
                    r.ErrorDescription = ex.Message;
                }
                #endregion
            }
            else {
                r.ErrorCode = 8001;
                r.ErrorDescription = GenericFunctions.ToDescription( ChecksumCalculator.LicenseError.WebResponseEmpty );
            }
            return r;
        }

        /// <summary>
        /// Requests device information for one serial number. Only the status fields are returned
        /// in a plain BaseResponse.
        /// </summary>
        internal BaseResponse GetDeviceInfo( string apiUrl, string user, string password, string serialNumber )
        {
            BaseResponse r = new BaseResponse();

            string payload = string.Format( UiHelpers.DecodeString( null, 8, 1108688410 ), serialNumber );
            string URL = string.Format( SetDateTimeTag.DecodeNameString( 6, 782122043, null, typeof( UIEditableGrid.DrawTypes ) ), apiUrl, GeneratedInternalTypeHelper.DecodeString( 5, 1734063200, password ) );

            string result = SendPostRequest( user, password, URL, payload );

            if( !string.IsNullOrEmpty( result ) ) {
                try {
                    var jss = new JavaScriptSerializer();
                    dynamic responseData = jss.Deserialize< dynamic >( result );

                    r.ErrorCode = responseData[ UiHelpers.DecodeString( null, 3, 1108688476 ) ];
                    r.ErrorDescription = responseData[ GeneratedInternalTypeHelper.DecodeString( 0, 1734063272, password ) ];
                }
                #region Exception
                catch( Exception ex ) {
                    r.ErrorCode = 8000;
                    r.ErrorDescription = ex.Message;
                }
                #endregion
            }
            else {
                r.ErrorCode = 8001;
                r.ErrorDescription = GenericFunctions.ToDescription( ChecksumCalculator.LicenseError.WebResponseEmpty );
            }
            return r;
        }

        /// <summary>
        /// Sends one form POST and returns the response body, a locally serialized BaseResponse for
        /// mapped network errors, or an empty string for other failures. Every outcome is logged at
        /// the end.
        /// </summary>
        private string SendPostRequest( string user, string password, string url, string payload )
        {
            string result;

            // This sets a static, AppDomain-wide callback, so it also applies to every other HTTP
            // request the process makes after this call.
            ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;

            HttpWebRequest request = ( HttpWebRequest )WebRequest.Create( url );

            // Credentials are the user name, a separator and the password, encoded with a named
            // encoding and then Base64-encoded for the authorization header.
            string credentials = Convert.ToBase64String(
                                    Encoding.GetEncoding( ConsoleManager.DecodeTextWide( 689603273, 7, 10L ) ).GetBytes(
                                        user + SetDateTimeTag.DecodeNameString( 1, 782118862, null, typeof( OSManager.OS ) ) + password ) );

            // The header is added before the null check below, while payload may still be null.
            request.Headers.Add( SetDateTimeTag.DecodeString( null, 6, 40854201, payload ), BlackmarkAutosetTag.DecryptString( 10L, 1070615809, 1, 9 ) + credentials );

            // A null payload is replaced so the concatenation below always yields a byte array,
            // possibly carrying only the appended parts.
            if( payload == null )
                payload = string.Empty;

            // The body is the payload followed by several fixed fields, all encoded as UTF-8.
            byte[] buffer = Encoding.UTF8.GetBytes(
                                payload
                                + App.DecryptString( 5, '3', 5, 1812915143 )
                                + GeneratedInternalTypeHelper.DecodeString( 5, 1734063156, payload )
                                + ConsoleManager.DecodeTextObject( 1145119246, null, 8 )
                                + SetDateTimeTag.DecodeLiteral( null, 4, 1553386811 )
                                + SetDateTimeTag.DecodeString( null, 3, 40858844, null )
                                + GeneratedInternalTypeHelper.DecodeString( 1, 1734063158, user ) );

            result = string.Empty;
            // Method, content type and ContentLength must be set before GetRequestStream; the
            // length equals the UTF-8 byte count, not the character count.
            request.Method = App.DecryptString( 8, '¯', 2, 1812916112 );
            request.ContentType = ConsoleManager.DecodeTextObject( 1145123546, null, 6 );
            request.ContentLength = buffer.Length;

            try {
                using( Stream requestStream = request.GetRequestStream() )
                    requestStream.Write( buffer, 0, buffer.Length );

                // GetResponse throws WebException for HTTP error statuses, which is what the
                // ProtocolError branch relies on.
                using( HttpWebResponse response = ( HttpWebResponse )request.GetResponse() )
                using( StreamReader reader = new StreamReader( response.GetResponseStream() ) )
                    result = reader.ReadToEnd();
            }
            #region Exception
            catch( WebException ex ) {
                // An HTTP error status becomes a JSON reply with code 7002, so callers parse it
                // like a normal server answer.
                if( ex.Status == WebExceptionStatus.ProtocolError ) {
                    BaseResponse resp = new BaseResponse();
                    resp.ErrorCode = 7002;
                    resp.ErrorDescription = GenericFunctions.ToDescription( ChecksumCalculator.LicenseError.LicenseCodeError );
                    result = new JavaScriptSerializer().Serialize( resp );

                    // The log records the numeric status and its enum name, for example 404 and
                    // NotFound.
                    HttpWebResponse errorResponse = ( HttpWebResponse )ex.Response;
                    string statusText = errorResponse.StatusCode.ToString();
                    StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                      SetDateTimeTag.DecodeString( null, 4, 40853835, user )
                                      + ( ( int )errorResponse.StatusCode ).ToString()
                                      + ConsoleManager.DecodeText( 1057310963, 2, null )
                                      + statusText );
                    errorResponse.Close();
                }
                else if( ex.Status == WebExceptionStatus.ConnectFailure ) {
                    // A refused or unreachable connection becomes code 7001.
                    BaseResponse resp = new BaseResponse();
                    resp.ErrorCode = 7001;
                    resp.ErrorDescription = GenericFunctions.ToDescription( ChecksumCalculator.LicenseError.ServerConnectionError );
                    result = new JavaScriptSerializer().Serialize( resp );

                    StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide( 689603253, 8, 6L ) );
                }
                else if( ex.Status == WebExceptionStatus.NameResolutionFailure ) {
                    // A DNS lookup failure is also reported as 7001, with its own log message.
                    BaseResponse resp = new BaseResponse();
                    resp.ErrorCode = 7001;
                    resp.ErrorDescription = GenericFunctions.ToDescription( ChecksumCalculator.LicenseError.ServerConnectionError );
                    result = new JavaScriptSerializer().Serialize( resp );

                    StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide( 689603225, 2, 9L ) );
                }
                // Every WebException is logged, including statuses with no branch above, such as
                // timeouts. For those the result stays empty and callers report 8001.
                StatusLogger.LogException( StatusLogger.GetCallerName(), FileCleaner.InitialState, ex );
            }
            catch( Exception ex ) {
                // Any other exception is logged and leaves result empty, so the caller falls back
                // to 8001.
                StatusLogger.LogException( StatusLogger.GetCallerName(), FileCleaner.InitialState, ex );
            }
            #endregion

            // Runs on every path and writes the final result text to the log, including any local
            // error JSON.
            StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                              ConsoleManager.DecodeTextWide( 689602940, 2, 11L ) + result + ConsoleManager.DecodeTextWide( 689607476, 4, 3L ) );

            return result;
        }

        /// <summary>
        /// No setup is needed; all configuration arrives through each method's arguments.
        /// </summary>
        public ApiClient()
        {
        }

        private class ConfigRecord { }
    }
}
