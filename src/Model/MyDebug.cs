/*
 * Writes text to the debug output through Debug.WriteLine.
 */
using System.Diagnostics;

namespace myvehicles.Model
{
    public static class MyDebug
    {
        public static void Log(string noiDung)
        {
            Debug.WriteLine(noiDung);
        }
    }
}
