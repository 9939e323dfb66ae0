// Stand-in for the server calls of the OBD add-car program (another program of the same maker).
// No server is there: the fuel list is not fetched and there is no next car.
using System.Threading.Tasks;

namespace myvehicles.Models
{
    public static class MyCommon
    {
        /// <summary>
        /// true when the fuel list was fetched.
        /// </summary>
        public static Task<bool> CodeGetDanhSachNhienLieu()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// The id of the next car after idOto, 0 when there is none.
        /// </summary>
        public static Task<int> TimNextIdDoiXe(int myId, int idOto)
        {
            return Task.FromResult(0);
        }
    }
}
