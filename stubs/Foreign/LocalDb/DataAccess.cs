// Stand-in for the local SQLite database of the expense program (another program of the same
// maker). No such database file is there: every car query answers an empty table.
using System.Data;

namespace myvehicles.Model
{
    public static class DataAccess
    {
        /// <summary>
        /// Path of the database file; empty, as there is none.
        /// </summary>
        public static string DataPath => string.Empty;

        public static DataTable _GetCAR()
        {
            return BangXe();
        }

        public static DataTable _GetCAR_DEFAULT(int id)
        {
            return BangXe();
        }

        static DataTable BangXe()
        {
            var dt = new DataTable();
            foreach (var cot in new[] { "id", "name", "bien_so_xe", "xa_hoi_ca_nhan", "loai_xe", "km", "ten_nhan_hieu", "ma_hang_xe", "ma_so_lanh" })
            {
                dt.Columns.Add(cot);
            }

            return dt;
        }
    }
}
