using System.Diagnostics;
using System.Threading.Tasks;

namespace myvehicles.Model
{
    /// <summary>
    /// Writes an error and its stack trace to the debug log.
    /// </summary>
    public class LogService
    {
        public Task CreateLog(string message, string stackTrace)
        {
            Debug.WriteLine(message);
            Debug.WriteLine(stackTrace);
            return Task.CompletedTask;
        }
    }
}
