// Stand-in for the app's backend (the server the app calls through ThinItemManager): the request codes.
// Each code is one or a few SQL statements with its values as parameters. Table answers are
// JsonConvert.SerializeObject(DataTable): "[]" when empty, integers as integers, the 0/1 flags as JSON
// booleans, dates as the stored 'yyyy-MM-ddTHH:mm:ss'. An id that is not a number ("Null", "") finds nothing.
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

record Reply(string? Id, string name, int Status = 200);

sealed class Codes(SqliteConnection c)
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly HashSet<string> Flags = new(StringComparer.OrdinalIgnoreCase) { "tontai", "chi", "hoanthanh", "trangthai" };
    static readonly Reply NotDone = new("0", "0");

    const string Vehicle = "id_phuongtien, id_user, id_loaiphuongtien, ten, bienso, sotemkiemdinh, sokm, " +
                           "sokmtrungbinh1thang, sonhienlieutieuhao100km, tontai, ngaytao";
    const string Maint = "id_baoduong, id_phuongtien, id_loaibaoduong, thoigianbatdau, thoigianketthuc, " +
                         "sokm_batdau, sokm_ketthuc, songaycachnhau";
    const string Garage = "id_gara, ten, ghichu, sdt1, xephang, id_tinhthanh, id_quanhuyen";
    const string News = "id_tintuc, tieude, noidung, anh, time";
    const string Registry = "nhanhieu, tenLoaiXe, sokhung, somay, kichthuocbao, kichthuocthunghang, khoiluongbanthan, " +
        "khoiluonghanghoachuyencho, songuoingoi, khoiluongtoanbo, sotruc_chieudaicoso, khoiluongkeotheo, ngaykiemdinh, " +
        "donvikiemdinh, bienso, sotemkiemdinh, hankiemdinh, ngaynopphi, donvithuphi, sobienlai, hannopphi, thongbaocoquanchucnang";

    // Plates and sticker serials are compared upper-case without spaces, dots and dashes.
    static string Norm(string x) => $"replace(replace(replace(upper({x}), ' ', ''), '.', ''), '-', '')";
    static readonly string RegistryOf =   // the registry row of vehicle p, if any
        "LEFT JOIN dangkiem d ON d.id_dangkiem = (SELECT x.id_dangkiem FROM dangkiem x WHERE " +
        $"{Norm("x.bienso")} = {Norm("p.bienso")} AND {Norm("x.sotemkiemdinh")} = {Norm("p.sotemkiemdinh")} LIMIT 1)";

    SqliteTransaction? tx;

    public Reply Run(string[] p)
    {
        string A(int i) => i < p.Length ? p[i] : "";
        long? N(int i) => long.TryParse(A(i).Trim(), NumberStyles.AllowLeadingSign, Inv, out var v) ? v : null;
        double? D(int i) => double.TryParse(A(i).Trim().Replace(',', '.'), NumberStyles.Float, Inv, out var v) ? v : null;
        DateTime? Day(int i) => MakeDay(N(i), N(i + 1), N(i + 2));
        string Join(int from, int tail) => from <= p.Length - tail ? string.Join("❖", p[from..(p.Length - tail)]) : "";
        Reply T(string sql, params object?[] ps) => new("1", Table(sql, ps));

        switch (N(0))
        {
            case 8:
                return T("SELECT id_loaitintuc, ten_loaitintuc_vi, ten_loaitintuc_en FROM loaitintuc ORDER BY id_loaitintuc");
            case 9:
                return T("SELECT p.tontai, p.id_phuongtien, p.id_loaiphuongtien, p.ten, p.bienso, p.sotemkiemdinh, " +
                         $"d.nhanhieu, d.tenLoaiXe FROM phuongtien p {RegistryOf} WHERE p.id_user = $0 ORDER BY p.id_phuongtien", N(1));
            case 10: // latest odometer entry; the vehicle's own km and creation time when the log is empty
                return T("SELECT sokm, date FROM (SELECT sokm, date, id_sokm, 0 AS k FROM sokm WHERE id_phuongtien = $0 " +
                         "UNION ALL SELECT sokm, ngaytao, 0, 1 FROM phuongtien WHERE id_phuongtien = $0) " +
                         "ORDER BY k, date DESC, id_sokm DESC LIMIT 1", N(1));
            case 11:
                return T($"SELECT {Vehicle} FROM phuongtien WHERE id_phuongtien = $0", N(1));
            case 12: // the earliest entry at least a day old
                return T("SELECT sokm, date FROM sokm WHERE id_phuongtien = $0 AND date <= $1 ORDER BY date, id_sokm LIMIT 1",
                         N(1), Stamp(DateTime.Now.AddDays(-1)));
            case 13:
                return T($"SELECT {Registry} FROM dangkiem WHERE {Norm("bienso")} = {Norm("$0")} " +
                         $"AND {Norm("sotemkiemdinh")} = {Norm("$1")} ORDER BY id_dangkiem LIMIT 1", A(1), A(2));
            case 14:
                return T($"SELECT {Maint} FROM baoduong WHERE id_baoduong = $0", N(1));
            case 15:
                return T("SELECT id_loaibaoduong, id_loaiphuongtien, ten_vi, ten_en, sokm_kyhan, sokm_batdau, sokm_ketthuc " +
                         "FROM loaibaoduong WHERE id_loaibaoduong = $0", N(1));
            case 16:
                return T($"SELECT {Vehicle} FROM phuongtien WHERE id_phuongtien = $0 AND tontai = 1", N(1));
            case 17:
            {
                if (N(1) is not { } id || N(2) is not { } km) return NotDone;
                return Write(() =>
                {
                    var newId = Scalar("INSERT INTO sokm (id_phuongtien, sokm, date) SELECT id_phuongtien, $1, $2 " +
                                       "FROM phuongtien WHERE id_phuongtien = $0 RETURNING id_sokm", id, km, Stamp(DateTime.Now));
                    if (newId == null) return NotDone;
                    Exec("UPDATE phuongtien SET sokm = $1 WHERE id_phuongtien = $0", id, km);
                    return new("1", newId.ToString()!);
                });
            }
            case 18:
                if (N(2) != null) Exec("UPDATE phuongtien SET sokmtrungbinh1thang = max(1, $1) WHERE id_phuongtien = $0", N(1), N(2));
                return T($"SELECT {Vehicle} FROM phuongtien WHERE id_phuongtien = $0", N(1));
            case 19:
                return T("SELECT b.id_baoduong, b.id_phuongtien, b.id_loaibaoduong, b.sokm_batdau, b.sokm_ketthuc, b.thoigianbatdau, " +
                         "b.thoigianketthuc, b.songaycachnhau, l.ten_vi, l.ten_en, l.sokm_kyhan FROM baoduong b " +
                         "JOIN loaibaoduong l ON l.id_loaibaoduong = b.id_loaibaoduong WHERE b.id_phuongtien = $0 AND b.hoanthanh = 0 " +
                         "ORDER BY b.thoigianketthuc, b.id_baoduong", N(1));
            case 20: // due date = today + the given number of days
            {
                if (N(1) is not { } id || N(2) is not { } days || Math.Abs(days) > 1_000_000) return NotDone;
                int n = Exec("UPDATE baoduong SET songaycachnhau = $1, thoigianketthuc = $2 WHERE id_baoduong = $0",
                             id, days, Stamp(DateTime.Today.AddDays(days)));
                return Done(n);
            }
            case 21:
                return T("SELECT p.id_phuongtien, p.id_loaiphuongtien, l.tenloaiphuongtien_vi, l.tenloaiphuongtien_en, p.ten, p.bienso, " +
                         "p.sotemkiemdinh, d.nhanhieu, d.tenLoaiXe FROM phuongtien p " +
                         $"JOIN loaiphuongtien l ON l.id_loaiphuongtien = p.id_loaiphuongtien {RegistryOf} " +
                         "WHERE p.id_user = $0 AND p.tontai = 1 ORDER BY p.id_phuongtien", N(1));
            case 22: // Id "1" + the active record of that type, "0" + [] when there is none, "-1" + [] for bad arguments
            {
                if (N(1) is not { } pt || N(2) is not { } lt) return new("-1", "[]");
                string rows = Table($"SELECT {Maint} FROM baoduong WHERE id_phuongtien = $0 AND id_loaibaoduong = $1 " +
                                    "AND hoanthanh = 0 ORDER BY id_baoduong DESC LIMIT 1", pt, lt);
                return new(rows == "[]" ? "0" : "1", rows);
            }
            case 23:
                return T("SELECT id_loaibaoduong, ten_vi, ten_en, sokm_kyhan, sokm_batdau, sokm_ketthuc FROM loaibaoduong " +
                         "WHERE id_loaiphuongtien = $0 ORDER BY id_loaibaoduong", N(1));
            case 24:
            {
                if (Day(1) is not { } from || Day(4) is not { } to || N(7) is not { } k1 || N(8) is not { } k2 || N(9) is not { } id)
                    return NotDone;
                int n = Exec("UPDATE baoduong SET thoigianbatdau = $1, thoigianketthuc = $2, sokm_batdau = $3, sokm_ketthuc = $4, " +
                             "songaycachnhau = $5 WHERE id_baoduong = $0", id, Stamp(from), Stamp(to), k1, k2, (to - DateTime.Today).Days);
                return Done(n);
            }
            case 25: // new record; the vehicle's other active record of that type is closed
            {
                if (Day(1) is not { } from || Day(4) is not { } to || N(7) is not { } k1 || N(8) is not { } k2
                    || N(9) is not { } pt || N(10) is not { } lt) return NotDone;
                return Write(() =>
                {
                    var newId = Scalar("INSERT INTO baoduong (id_phuongtien, id_loaibaoduong, thoigianbatdau, thoigianketthuc, sokm_batdau, " +
                                       "sokm_ketthuc, songaycachnhau, hoanthanh) SELECT p.id_phuongtien, l.id_loaibaoduong, $2, $3, $4, $5, $6, 0 " +
                                       "FROM phuongtien p, loaibaoduong l WHERE p.id_phuongtien = $0 AND l.id_loaibaoduong = $1 RETURNING id_baoduong",
                                       pt, lt, Stamp(from), Stamp(to), k1, k2, (to - DateTime.Today).Days);
                    if (newId == null) return NotDone;
                    Exec("UPDATE baoduong SET hoanthanh = 1 WHERE id_phuongtien = $0 AND id_loaibaoduong = $1 AND hoanthanh = 0 " +
                         "AND id_baoduong <> $2", pt, lt, newId);
                    return new("1", newId.ToString()!);
                });
            }
            case 26:
                return T("SELECT id, id_user, trangthai FROM thongbao WHERE id = $0", N(1));
            case 27: // also the app's connectivity probe: always "1"
                Exec("UPDATE thongbao SET trangthai = 0 WHERE id = $0", N(1));
                return new("1", "1");
            case 31: // sokm❖avg❖fuel❖id_user❖ten…❖bienso❖sotemkiemdinh❖id_loaiphuongtien (the name may hold '❖')
            {
                int n = p.Length;
                if (n < 9 || N(1) is not { } km || N(4) is not { } user || N(n - 1) is not { } type || p[n - 3].Trim() == "") return NotDone;
                string now = Stamp(DateTime.Now);
                return Write(() =>
                {
                    Exec("INSERT OR IGNORE INTO users (id_user) VALUES ($0)", user);
                    var newId = Scalar("INSERT INTO phuongtien (id_user, id_loaiphuongtien, ten, bienso, sotemkiemdinh, sokm, " +
                                       "sokmtrungbinh1thang, sonhienlieutieuhao100km, tontai, ngaytao) " +
                                       "SELECT $0, id_loaiphuongtien, $2, $3, $4, $5, max(1, $6), max(0, $7), 1, $8 " +
                                       "FROM loaiphuongtien WHERE id_loaiphuongtien = $1 RETURNING id_phuongtien",
                                       user, type, Join(5, 3), p[n - 3], p[n - 2], km, N(2) ?? 1000, N(3) ?? 0, now);
                    if (newId == null) return NotDone;
                    Exec("INSERT INTO sokm (id_phuongtien, sokm, date) VALUES ($0, $1, $2)", newId, km, now);
                    return new("1", newId.ToString()!);
                });
            }
            case 32: // name "1" = this user already has this live plate + serial, "0" = not, "-1" = bad input
            {
                if (A(1).Trim() == "" || N(4) is not { } user) return new("1", "-1");
                var count = Scalar("SELECT count(*) FROM phuongtien WHERE id_user = $0 AND tontai = 1 " +
                                   "AND upper(trim(bienso)) = upper(trim($1)) AND upper(trim(sotemkiemdinh)) = upper(trim($2))",
                                   user, A(1), A(2));
                return new("1", Convert.ToInt64(count) > 0 ? "1" : "0");
            }
            case 33:
                return T($"SELECT {News} FROM tintuc WHERE id_tintuc = $0", N(1));
            case 39:
            case 40: // 0 = no filter; 40's text (the rest of the key) is looked for in the name or the phone number
                return T($"SELECT {Garage} FROM gara WHERE ($0 = 0 OR id_tinhthanh = $0) AND ($1 = 0 OR id_quanhuyen = $1) " +
                         "AND ($2 = '' OR instr(lower(ten), lower($2)) > 0 OR instr(replace(sdt1, ' ', ''), replace($2, ' ', '')) > 0) ORDER BY xephang DESC, id_gara",
                         N(1), N(2), N(0) == 40 ? Join(3, 0).Trim() : "");
            case 41:
                return T("SELECT id_tinhthanh, ten FROM tinhthanh ORDER BY id_tinhthanh");
            case 42:
                return T("SELECT id_quanhuyen, id_tinhthanh, ten FROM quanhuyen WHERE id_tinhthanh = $0 ORDER BY id_quanhuyen", N(1));
            case 43:
            {
                if (N(1) is not { } id || N(2) is not { } avg || N(3) is not { } fuel) return NotDone;
                int n = Exec("UPDATE phuongtien SET sokmtrungbinh1thang = max(1, $1), sonhienlieutieuhao100km = max(0, $2) " +
                             "WHERE id_phuongtien = $0", id, avg, fuel);
                return Done(n);
            }
            case 44: // id_baoduong❖year❖month❖<the date in the phone's culture>
            {
                if (N(1) is not { } id || DayIn(N(2), N(3), Join(4, 0)) is not { } due) return NotDone;
                int n = Exec("UPDATE baoduong SET thoigianketthuc = $1, songaycachnhau = $2 WHERE id_baoduong = $0",
                             id, Stamp(due), (due - DateTime.Today).Days);
                return Done(n);
            }
            case 45: // id❖avg❖fuel❖ten… (the name is the rest of the key)
            {
                if (N(1) is not { } id || N(2) is not { } avg || N(3) is not { } fuel) return NotDone;
                int n = Exec("UPDATE phuongtien SET sokmtrungbinh1thang = max(1, $1), sonhienlieutieuhao100km = max(0, $2), ten = $3 " +
                             "WHERE id_phuongtien = $0", id, avg, fuel, Join(4, 0));
                return Done(n);
            }
            case 46:
            {
                int n = Exec("UPDATE phuongtien SET tontai = 0 WHERE id_phuongtien = $0", N(1));
                return Done(n);
            }
            case 47: // id_loaichitieu❖id_phuongtien❖sotien❖y❖m❖d
            {
                if (N(1) is not { } cat || N(2) is not { } pt || N(3) is not { } amount || Day(4) is not { } day) return NotDone;
                var newId = Scalar("INSERT INTO chitieu (id_loaichitieu, id_phuongtien, sotien, thoigian) " +
                                   "SELECT l.id_loaichitieu, p.id_phuongtien, $2, $3 FROM loaichitieu l, phuongtien p " +
                                   "WHERE l.id_loaichitieu = $0 AND p.id_phuongtien = $1 RETURNING id_chitieu",
                                   cat, pt, amount, Stamp(day));
                return newId == null ? NotDone : new("1", newId.ToString()!);
            }
            case 48: // True = expense categories, False = income
                return T("SELECT id_loaichitieu, noidung_vi, noidung_en, chi FROM loaichitieu WHERE chi = $0 ORDER BY id_loaichitieu",
                         bool.TryParse(A(1).Trim(), out var chi) ? (chi ? 1 : 0) : null);
            case 49:
                return T($"SELECT {News} FROM tintuc ORDER BY time DESC, id_tintuc DESC LIMIT 50");
            case 50: // alerts of the last 3 hours within about 10 km, newest first
            {
                if (D(1) is not { } lat || D(2) is not { } lon) return new("1", "[]");
                double dLat = 10 / 111.0, dLon = dLat / Math.Max(0.05, Math.Cos(lat * Math.PI / 180));
                return T("SELECT t.id_tin_nguoidung, t.id_loaitintuc AS id_loaitin, " +
                         "CASE WHEN trim(t.diachi) <> '' THEN t.diachi ELSE l.ten_loaitintuc_vi END AS noidung, " +
                         "CAST(t.latitude AS TEXT) AS latitude, CAST(t.longitude AS TEXT) AS longitude, t.date, " +
                         "l.ten_loaitintuc_vi, l.ten_loaitintuc_en FROM tin_nguoidung t JOIN loaitintuc l ON l.id_loaitintuc = t.id_loaitintuc " +
                         "WHERE t.latitude BETWEEN $0 AND $1 AND t.longitude BETWEEN $2 AND $3 AND t.date >= $4 " +
                         "ORDER BY t.date DESC, t.id_tin_nguoidung DESC LIMIT 20",
                         lat - dLat, lat + dLat, lon - dLon, lon + dLon, Stamp(DateTime.Now.AddHours(-3)));
            }
            case 51: // id_loaitintuc❖id_user❖lat❖lon❖address…❖note (the address may hold '❖')
            {
                if (N(1) is not { } type || N(2) is not { } user || D(3) is not { } lat || D(4) is not { } lon
                    || Math.Abs(lat) > 90 || Math.Abs(lon) > 180) return NotDone;
                string address = p.Length >= 7 ? Join(5, 1) : A(5), note = p.Length >= 7 ? p[^1] : "";
                return Write(() =>
                {
                    Exec("INSERT OR IGNORE INTO users (id_user) VALUES ($0)", user);
                    var newId = Scalar("INSERT INTO tin_nguoidung (id_loaitintuc, id_user, latitude, longitude, diachi, ghichu, date) " +
                                       "SELECT id_loaitintuc, $1, $2, $3, $4, $5, $6 FROM loaitintuc WHERE id_loaitintuc = $0 " +
                                       "RETURNING id_tin_nguoidung", type, user, lat, lon, address, note, Stamp(DateTime.Now));
                    return newId == null ? NotDone : new("1", newId.ToString()!);
                });
            }
            case 52: // id_phuongtien❖y1❖m1❖d1❖y2❖m2❖d2: the vehicle's entries of those whole days, by date
            {
                if (N(1) is not { } pt || Day(2) is not { } from || Day(5) is not { } to) return new("1", "[]");
                return T("SELECT c.id_chitieu, c.id_loaichitieu, l.noidung_vi, l.noidung_en, l.chi, c.sotien, c.thoigian " +
                         "FROM chitieu c JOIN loaichitieu l ON l.id_loaichitieu = c.id_loaichitieu " +
                         "WHERE c.id_phuongtien = $0 AND c.thoigian >= $1 AND c.thoigian < $2 ORDER BY c.thoigian, c.id_chitieu",
                         pt, Stamp(from), Stamp(to.AddDays(1)));
            }
            default: // 1–7, 28–30, 34–38 and anything else: not part of this API
                return new(null, "[]", 404);
        }
    }

    // An update's answer: "1" and the number of rows changed, "0" when it found nothing.
    static Reply Done(int n) => new(n > 0 ? "1" : "0", n.ToString());

    static string Stamp(DateTime t) => t.ToString("yyyy-MM-dd'T'HH:mm:ss", Inv);

    static DateTime? MakeDay(long? y, long? m, long? d) =>
        y is >= 1 and <= 9998 && m is >= 1 and <= 12 && d >= 1 && d <= DateTime.DaysInMonth((int)y, (int)m)
            ? new DateTime((int)y, (int)m, (int)d!) : null;

    // Code 44's date comes as DateTime.ToString() in the phone's culture ("5/20/2025 12:00:00 AM",
    // "20/05/2025 00:00:00", "2025-05-20 …"). Of its first three numbers, drop the year and the month:
    // what is left is the day. Failing that, parse with a few cultures and keep a date in that year and month.
    static DateTime? DayIn(long? y, long? m, string s)
    {
        var nums = Regex.Matches(s, @"\d+").Take(3).Select(x => long.TryParse(x.Value, out var v) ? v : -1).ToList();
        if (y != null && m != null && nums.Remove(y.Value) && nums.Remove(m.Value) && nums.Count == 1
            && MakeDay(y, m, nums[0]) is { } day) return day;
        foreach (var name in new[] { "", "en-US", "vi-VN", "en-GB", "de-DE" })
        {
            try
            {
                if (DateTime.TryParse(s, CultureInfo.GetCultureInfo(name), DateTimeStyles.None, out var t) && t.Year == y && t.Month == m)
                    return t.Date;
            }
            catch (CultureNotFoundException) { }
        }
        return null;
    }

    Reply Write(Func<Reply> work)
    {
        using var t = tx = c.BeginTransaction();
        var reply = work();
        if (reply.Id == "1") t.Commit(); else t.Rollback();
        tx = null;
        return reply;
    }

    SqliteCommand Command(string sql, object?[] ps)
    {
        var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        cmd.Transaction = tx;
        for (int i = 0; i < ps.Length; i++) cmd.Parameters.AddWithValue("$" + i, ps[i] ?? DBNull.Value);
        return cmd;
    }

    int Exec(string sql, params object?[] ps) { using var cmd = Command(sql, ps); return cmd.ExecuteNonQuery(); }

    object? Scalar(string sql, params object?[] ps) { using var cmd = Command(sql, ps); return cmd.ExecuteScalar(); }

    string Table(string sql, params object?[] ps)
    {
        using var cmd = Command(sql, ps);
        using var r = cmd.ExecuteReader();
        using var dt = new DataTable();
        for (int i = 0; i < r.FieldCount; i++) dt.Columns.Add(r.GetName(i), typeof(object));
        while (r.Read())
        {
            var row = dt.NewRow();
            for (int i = 0; i < r.FieldCount; i++)
            {
                object v = r.IsDBNull(i) ? DBNull.Value : r.GetValue(i);
                row[i] = v is long flag && Flags.Contains(r.GetName(i)) ? flag != 0 : v;
            }
            dt.Rows.Add(row);
        }
        return JsonConvert.SerializeObject(dt);
    }
}
