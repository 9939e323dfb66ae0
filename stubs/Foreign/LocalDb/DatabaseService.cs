// Stand-in for the local database of the dealer booking program (another program of the same
// maker), which kept the partial ("Lửng") maintenance records. No such database is there: nothing
// is stored and nothing can be deleted.
using System.Collections.Generic;

namespace myvehicles.Model
{
    public class DatabaseService
    {
        public List<LichSuBaoDuongModel> KiemTraLuuTruBaoDuongLungTheoLanDau(string id_iot)
        {
            return new List<LichSuBaoDuongModel>();
        }

        public void XoaThongTinBaoDuongLungTheoLanDau(string id_iot)
        {
        }
    }
}
