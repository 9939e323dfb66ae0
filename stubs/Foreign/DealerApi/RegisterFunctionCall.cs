// Stand-in for the dealer booking API of another program of the same maker. No dealer server is
// there, so every call gets the empty reply the service gives when it cannot be reached.
using System.Threading.Tasks;

namespace myvehicles.Model
{
    public class RegisterFunctionCall
    {
        /// <summary>
        /// Sends the encrypted request under the given function name; the answer is always empty.
        /// </summary>
        public Task<string> AppGetJsonDataFromApi(string encryptedJson, string functionCall)
        {
            return Task.FromResult(string.Empty);
        }
    }
}
