using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Phone;
using Xunit;

namespace myvehicles.Tests
{
    // ODO and maintenance jobs J12–J16: a reading, the average-km question, create / update / finish an item.
    [Collection("app")]
    public class OdoMaintenanceTests
    {
        readonly ServerFixture server;
        public OdoMaintenanceTests(ServerFixture server) { this.server = server; }

        static string Km(int km) => km.ToString("N0");

        JObject Row(params object[] parts) => (JObject)JArray.Parse(server.Code(parts))[0];

        // A motorbike (code 31). daysOld > 0 backdates its first reading, which no code can do: the
        // average-km question needs a reading at least a day old (code 12).
        (string plate, string id) Xe(int km, int avg = 1000, int daysOld = 0)
        {
            string plate = "ODO-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string id = server.Code(31, km, avg, 0, StaticClasses.Settings.id_user_myvehicles, "Xe " + plate, plate, "", 1);
            if (daysOld > 0)
                server.Sql("UPDATE sokm SET date = $0 WHERE id_phuongtien = $1", DateTime.Now.AddDays(-daysOld).AddHours(-1).ToString("yyyy-MM-dd'T'HH:mm:ss"), id);
            return (plate, id);
        }
        // An oil change (type 1, every 1,500 km) done 30 days ago, due in 15 days (code 25); its id.
        string Dau(string id, int km1, int km2)
        {
            DateTime d1 = DateTime.Today.AddDays(-30), d2 = DateTime.Today.AddDays(15);
            return server.Code(25, d1.Year, d1.Month, d1.Day, d2.Year, d2.Month, d2.Day, km1, km2, id, 1);
        }

        // A new phone on home, then these taps (element names or texts).
        PhoneHost Mo(params string[] taps)
        {
            var p = server.StartPhone();
            foreach (var t in taps) p.Tap(p.Find(t));
            return p;
        }
        // Home → menu → vehicles → the vehicle's schedule → this item of its menu, or its oil change row.
        PhoneHost MoXe(string plate, string menu) => Mo("btn1", "lbPhuongTien_menu", plate, "btnMenu_Clicked", menu);
        PhoneHost MoDau(string plate) => Mo("btn1", "lbPhuongTien_menu", plate, "Thay dầu nhớt");
        PhoneHost OdoTuHome(string plate) => Mo("btn3", "btnChonXe", plate);   // home → ODO button → pick the vehicle
        // The ODO screen: close its notice, if any, enter the reading, OK.
        static void NhapKm(PhoneHost p, int km)
        {
            if (p.Screen().Any(i => i.Name == "btnDongY_popup_thongbao")) DongThongBao(p);
            p.Type(p.Find("txtSoKmNhapMoi"), km.ToString());
            p.Tap(p.Find("btnTraCuu"));
        }
        static void DongThongBao(PhoneHost p) => p.Tap(p.Find("btnDongY_popup_thongbao"));
        static string Text(PhoneHost p, string name) => p.Screen().First(i => i.Name == name).Text;
        // The vehicle → "create maintenance" → ODO step (an equal reading is accepted) → the new item's screen, type chosen.
        PhoneHost TaoMoi(string plate, int km)
        {
            var p = MoXe(plate, "lbTaoBaoDuong");
            Assert.Contains("Để tạo mới bảo trì, bảo dưỡng. Vui lòng cập nhập ODO trước", p.Show());
            NhapKm(p, km);
            Assert.Contains("Tạo mới bảo trì, bảo dưỡng", p.Show());
            Assert.Contains(Km(km) + "(km)", Text(p, "lbThongTinXe"));   // no loading overlay hides the vehicle line
            p.Tap(p.Find("btnLoaiBaoDuong"));
            p.Tap(p.Find("Thay dầu nhớt"));
            return p;
        }

        [Fact]
        public void J12_OdoFromHome_Saved_VehicleShowsIt()
        {
            var (plate, _) = Xe(10000);
            var p = OdoTuHome(plate);
            NhapKm(p, 12500);
            Assert.Contains("[Thông báo] Thành công!", p.Output);
            Assert.Contains("Sound: tiengxeno.mp3", p.Output);
            p.Tap(p.Find("btn1"));
            p.Tap(p.Find("lbPhuongTien_menu"));
            Assert.Contains(Km(12500), p.Screen().First(i => i.Text?.Contains(plate) == true).Text);
        }

        [Fact]
        public void J13_AverageQuestion_Yes_SavesAverageAndMovesDueDates()
        {
            var (plate, id) = Xe(10000, 1000, daysOld: 60);
            string bd = Dau(id, 10000, 11500);
            var p = MoXe(plate, "lbCapNhatODO");
            NhapKm(p, 16000);   // 6,000 km in 60 days: 3,000 a month, the vehicle says 1,000
            Assert.Contains("Bạn có muốn cập nhật số km trung bình/1 tháng là:", p.Show());
            Assert.Equal(Km(3000) + "(km)", Text(p, "txtSokmTB_popup"));
            p.Tap(p.Find("btnDongY_popup"));
            Assert.Equal(3000, (int)Row(11, id)["sokmtrungbinh1thang"]);
            var item = Row(14, bd);   // due in (11,500 − 16,000) × 30 / 3,000 = −45 days
            Assert.Equal(-45, (int)item["songaycachnhau"]);
            Assert.Equal(DateTime.Today.AddDays(-45), (DateTime)item["thoigianketthuc"]);
            Assert.Equal("Bảo dưỡng, bảo trì", Text(p, "lbTitle"));   // back on the vehicle
            Assert.Contains(Km(16000), Text(p, "lbThongTinXe"));
        }

        [Fact]
        public void J14_CreateItem_AfterOdoStep_OnSchedule()
        {
            var (plate, id) = Xe(20000);
            var p = TaoMoi(plate, 20000);
            p.Type(p.Find("txtSoKmTruoc"), "20000");
            p.Tap(p.Find("btnTaoMoi"));
            Assert.Contains("[Thông báo] Tạo mới thành công!", p.Output);
            p.Find("btnHoanThanh");   // reloaded as the new item
            var item = Row(19, id);
            Assert.Equal(1, (int)item["id_loaibaoduong"]);
            Assert.Equal(21500, (int)item["sokm_ketthuc"]);
            p.Tap(p.Find("btnBack_Clicked"));
            p.Find("Thay dầu nhớt");
        }

        [Fact]
        public void J15_UpdateItem_ChangeSaved_NoChangeRefused()
        {
            var (plate, id) = Xe(12000);
            string bd = Dau(id, 12000, 13500);
            var p = MoDau(plate);
            Assert.Contains("Để cập nhật bảo trì, bảo dưỡng. Vui lòng cập nhập ODO trước", p.Show());
            NhapKm(p, 12000);
            p.Find("btnHoanThanh");
            p.Type(p.Find("txtSoKmSau"), "14000");   // editing turns FINISH into UPDATE
            p.Tap(p.Find("btnSuaDoi"));
            Assert.Contains("[Thông báo] Cập nhật thành công!", p.Output);
            Assert.Equal(14000, (int)Row(14, bd)["sokm_ketthuc"]);
            p.Type(p.Find("txtSoKmSau"), "14000");
            p.Tap(p.Find("btnSuaDoi"));
            Assert.Contains("Bạn chưa thay đổi thông số nào.\nBảo dưỡng này đã tồn tại!", p.Show());
        }

        [Fact]
        public void J16_FinishItem_SchedulesNextCycle()
        {
            var (plate, id) = Xe(13000);
            Dau(id, 12000, 13500);
            var p = MoDau(plate);
            NhapKm(p, 13200);
            p.Tap(p.Find("btnHoanThanh"));
            // expected: this reading + 1,500, in 30 × 1,500 / 1,000 = 45 days
            Assert.Equal(Km(14700), Text(p, "txtSoODODuKien_popup"));
            Assert.Equal(DateTime.Today.AddDays(45).ToString("yyyy-MM-dd"), Text(p, "dteThoiGianDuKien_popup"));
            p.Type(p.Find("txtSoODODuKien_popup"), "13500");   // not above the item's next ODO
            Assert.Contains("Số ODO dự kiến trước phải lớn hơn số ODO lần tiếp", p.Show());
            DongThongBao(p);
            p.Type(p.Find("txtSoODODuKien_popup"), "14700");
            p.Tap(p.Find("btnDongY_popup"));
            Assert.Contains("[Thông báo] Thành công", p.Output);
            var item = Row(19, id);
            Assert.Equal(13200, (int)item["sokm_batdau"]);
            Assert.Equal(14700, (int)item["sokm_ketthuc"]);
            Assert.Equal("Bảo dưỡng, bảo trì", Text(p, "lbTitle"));   // back on the vehicle
        }

        // Without a connection: a failed create shows the retry layer, no success; a retry reloads the open item,
        // even after its locked type was tapped.
        [Fact]
        public void CreateItem_WithoutConnection_ShowsRetry_NotSuccess()
        {
            var (plate, id) = Xe(20000);
            var p = TaoMoi(plate, 20000);
            p.Type(p.Find("txtSoKmTruoc"), "20000");
            server.StopServer();
            try { p.Tap(p.Find("btnTaoMoi")); Assert.Contains("THỬ LẠI", p.Show()); }
            finally { server.StartServer(); }
            Assert.DoesNotContain("[Thông báo] Tạo mới thành công!", p.Output);
            Assert.Equal("[]", server.Code(19, id));
        }

        [Fact]
        public void LockedType_RetryAfterLostConnection_ReloadsTheSameItem()
        {
            var (plate, id) = Xe(12000);
            Dau(id, 12000, 13500);
            var p = MoDau(plate);
            NhapKm(p, 12000);
            p.Tap(p.Find("btnLoaiBaoDuong"));   // locked: only a notice
            DongThongBao(p);
            server.StopServer();
            try { p.Tap(p.Find("btnHoanThanh")); Assert.Contains("THỬ LẠI", p.Show()); }
            finally { server.StartServer(); }
            p.Tap(p.Find("THỬ LẠI"));
            Assert.Equal("Cập nhật bảo trì, bảo dưỡng", Text(p, "lbTitle"));
        }

        // The ODO screen opened for a vehicle that is gone shows nothing of the vehicle shown before.
        [Fact]
        public void OdoEntry_VehicleGone_ShowsNoEarlierVehicle()
        {
            var (a, _) = Xe(10000);
            var (b, idB) = Xe(20000);
            var p = MoXe(a, "lbCapNhatODO");
            p.Tap(p.Find("btnBack_Clicked"));
            p.Tap(p.Find("btnBack_Clicked"));
            p.Tap(p.Find(b));
            server.Code(46, idB);   // deleted elsewhere
            p.Tap(p.Find("btnMenu_Clicked"));
            p.Tap(p.Find("lbCapNhatODO"));
            Assert.DoesNotContain(a, p.Show());
        }

        [Fact]
        public void OdoEntry_RefusesSmallerReading_AndNoVehicle()
        {
            var (plate, id) = Xe(10000);
            var p = OdoTuHome(plate);
            NhapKm(p, 9999);
            Assert.Contains("Số km bạn đang nhập nhỏ hơn số km đã nhập trước đó", p.Show());
            Assert.Equal(10000, (int)Row(10, id)["sokm"]);
            DongThongBao(p);
            p.Tap(p.Find("btnBack_Clicked"));
            p.Tap(p.Find("btn3"));   // no vehicle chosen
            NhapKm(p, 500);
            Assert.Contains("Nhập lại số km", p.Show());
        }

        [Fact]
        public void NewItem_ChecksTypeOdoOrderAndDateOrder()
        {
            var (plate, id) = Xe(30000);
            var p = MoXe(plate, "lbTaoBaoDuong");
            NhapKm(p, 30000);
            foreach (var (field, km) in new[] { ("txtSoKmTruoc", "100"), ("txtSoKmSau", "200") })
            {
                p.Type(p.Find(field), km);
                DongThongBao(p);
            }
            p.Tap(p.Find("btnTaoMoi"));
            Assert.Contains("Chưa chọn loại bảo trì, bảo dưỡng.\nVui lòng lựa chọn để thực hiện thao tác", p.Show());
            DongThongBao(p);
            p.Tap(p.Find("btnLoaiBaoDuong"));
            p.Tap(p.Find("Thay dầu nhớt"));
            p.Type(p.Find("txtSoKmTruoc"), "30000");
            p.Type(p.Find("txtSoKmSau"), "30000");
            p.Tap(p.Find("btnTaoMoi"));
            Assert.Contains("Số ODO trước phải nhỏ hơn ODO sau", p.Show());
            DongThongBao(p);
            p.Type(p.Find("txtSoKmSau"), "31500");
            p.Date(p.Find("dteThoiGianTruoc"), DateTime.Today.AddDays(50));
            Assert.Contains("Thời gian lần trước phải nhỏ hơn thời gian lần tiếp", p.Show());
            DongThongBao(p);
            p.Tap(p.Find("btnTaoMoi"));
            Assert.Contains("Thời gian lần trước phải nhỏ hơn thời gian lần tiếp", p.Show());
            Assert.Equal("[]", server.Code(19, id));
        }

        // The question shows only when the new monthly average differs from the vehicle's by more than 15 %.
        [Theory]
        [InlineData(11100, false)]
        [InlineData(10900, false)]
        [InlineData(11200, true)]
        [InlineData(10800, true)]
        public void AverageQuestion_OnlyBeyond15Percent(int km, bool asks)
        {
            var (plate, id) = Xe(10000, 1000, daysOld: 30);   // km − 10,000 a month
            var p = OdoTuHome(plate);
            NhapKm(p, km);
            Assert.Equal(asks, p.Show().Contains("Bạn có muốn cập nhật số km trung bình/1 tháng là:"));
            if (asks) p.Tap(p.Find("btnHuy_popup"));
            p.Find("map");   // home
            Assert.Equal(1000, (int)Row(11, id)["sokmtrungbinh1thang"]);
        }

        // A new item's dates come from the monthly average: days = 30 × (ODO − current reading) / average.
        [Fact]
        public void NewItem_DatesEstimatedFromAverage()
        {
            var (plate, _) = Xe(20000, 600);
            var p = TaoMoi(plate, 20000);
            p.Type(p.Find("txtSoKmTruoc"), "18800");
            Assert.Equal(DateTime.Today.AddDays(-60).ToString("yyyy-MM-dd"), Text(p, "dteThoiGianTruoc"));
            Assert.Equal(Km(20300), Text(p, "txtSoKmSau"));
            Assert.Equal(DateTime.Today.AddDays(15).ToString("yyyy-MM-dd"), Text(p, "dteThoiGianSau"));
        }
    }
}
