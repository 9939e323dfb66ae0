// Stand-in for the message encryption of the dealer booking API (another program of the same
// maker). Its keys are not there, so nothing is encrypted and a reply is passed on as it came.
namespace myvehicles.Model
{
    public class HttpMessageService
    {
        /// <summary>
        /// No key named rsaParamsName is stored, so there is no encrypted text: empty.
        /// </summary>
        public string CallEncryptData(string json, string rsaParamsName)
        {
            return string.Empty;
        }

        /// <summary>
        /// The reply text as received (empty when nothing answered).
        /// </summary>
        public string HttpMessage(string response)
        {
            return response ?? string.Empty;
        }
    }
}
