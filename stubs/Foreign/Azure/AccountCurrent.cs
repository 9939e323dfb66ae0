// Stand-in for the signed-in account of the OBD add-car program, kept on its Azure backend
// (another program of the same maker). No account and no backend are there: no ads, not shared,
// no cars, an account without an id.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace myvehicles.Models
{
    public static class AccountCurrent
    {
        public static ThongTinTaiKhoan MyInfo { get; } = new ThongTinTaiKhoan();

        public static TaiKhoan getAccount()
        {
            return new TaiKhoan();
        }

        public static Task<List<Otos>> LayDanhSachOto()
        {
            return Task.FromResult(new List<Otos>());
        }

        /// <summary>
        /// Checks the database link of the auto-read; there is none to check.
        /// </summary>
        public static Task TestSQLKetNoiXeAuto()
        {
            return Task.CompletedTask;
        }
    }
}
