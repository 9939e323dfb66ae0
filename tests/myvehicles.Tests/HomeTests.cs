/*
 * Checks the home map screen. Alerts reported near the phone's fixed GPS position appear as pins
 * and list rows, while far ones do not. A timer picks up new alerts and plays a sound. The buttons
 * recentre the map, slide the list away, report an alert and open the menu. U makes place names
 * unique, so rows from earlier tests cannot satisfy an assertion. Static settings are saved and
 * restored in finally, and tests that stop the backend restart it there too. Home climbs from the
 * map element to the MyMapView, so a non-public method can be invoked on it by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using myvehicles.CustomViews;
using myvehicles.StaticClasses;
using Newtonsoft.Json.Linq;
using Phone;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace myvehicles.Tests
{
    // Home jobs J1–J6 and J30: nearby alerts, spoken alerts, recentre, the alert list, reporting, fines lookup, retry.
    [Collection("app")]
    public class HomeTests
    {
        readonly ServerFixture server;
        public HomeTests(ServerFixture server) { this.server = server; }

        static int n;
        /// <summary>
        /// HHmmss plus a counter that only grows within the process; the counter keeps two calls in
        /// the same second apart.
        /// </summary>
        static string U() => DateTime.Now.ToString("HHmmss") + (++n);

        // An alert another user reported (code 51), at a place near the phone's GPS (21.0285,105.8542) or far from it.
        string Report(int type, string place, string lat = "21.03", string lon = "105.85") => server.Code(51, type, 7, lat, lon, place, "");

        static ScreenItem El(PhoneHost p, string name) => p.Screen().First(i => i.Name == name);
        static string[] Rows(PhoneHost p, string list) => p.Screen().Where(i => i.Name?.StartsWith(list + "[") == true).Select(i => i.Text).ToArray();
        /// <summary>
        /// Walks Parent from the map element until a MyMapView is found; reaching the root without
        /// one ends in a NullReferenceException.
        /// </summary>
        static MyMapView Home(PhoneHost p) { Element e = El(p, "map").Element; while (!(e is MyMapView)) e = e.Parent; return (MyMapView)e; }

        [Fact]
        public void J1_J2_NearbyAlertsShowAsPinsAndList_TimerRefreshesThemAndSpeaks()
        {
            string near = "Phố Huế " + U(), far = "Quận 1 " + U(), later = "Ngõ Trạm " + U();
            Report(3, near);
            // Reported at 10.77,106.70, far from the GPS position, so its place must not show
            // anywhere on screen.
            Report(4, far, "10.77", "106.70");
            bool sound = Settings.IsDocAmThanh;
            // Spoken alerts are forced on for this test and restored in finally, since the setting
            // is static.
            Settings.IsDocAmThanh = true;
            try
            {
                var phone = server.StartPhone();
                Assert.Contains(near, El(phone, "map").Text);
                // The whole row must match the form type | HH:mm | place.
                Assert.Contains(Rows(phone, "lstDanhSachTin"), r => Regex.IsMatch(r, @"^Camera giao thông \| \d\d:\d\d \| " + near + "$"));
                Assert.DoesNotContain(far, phone.Show());

                // The first tap mutes both the icon and the static setting. The second turns sound
                // back on so the refresh below can speak.
                phone.Tap(phone.Find("btnAmThanh"));
                Assert.Equal("ico_mute.png", El(phone, "btnAmThanh").Text);
                Assert.False(Settings.IsDocAmThanh);
                phone.Tap(phone.Find("btnAmThanh"));
                Assert.Equal("ico_sound.png", El(phone, "btnAmThanh").Text);

                Report(7, later);
                // Sixteen seconds pass on the phone so the refresh timer can load the alert
                // reported after start.
                phone.Idle(TimeSpan.FromSeconds(16));
                Assert.Contains(Rows(phone, "lstDanhSachTin"), r => r.StartsWith("Đường ngập |") && r.EndsWith(later));
                // Any of the listed Vietnamese alert sounds passes, because the check does not pin
                // down which one plays.
                Assert.Contains(phone.Output, l => Regex.IsMatch(l, "^Sound: (tacduong|tainangiaothong|camera|bantocdo|thoinongdocon|chuyxehong|duongngap|duongxau)_vi.mp3$"));
            }
            finally { Settings.IsDocAmThanh = sound; }
        }

        [Fact]
        public void AnAfternoonAlert_ShowsItsTimeIn24HourForm()
        {
            string place = "Hàng Bài " + U(), id = Report(2, place);
            // Rewrites this alert's date in the ISO form the column is given elsewhere in these
            // tests.
            void Date(DateTime d) => server.Sql("UPDATE tin_nguoidung SET date = $0 WHERE id_tin_nguoidung = $1", d.ToString("yyyy-MM-dd'T'HH:mm:ss"), id);
            // Tomorrow afternoon keeps it in the list's window of the last three hours; yesterday takes it out again.
            Date(DateTime.Today.AddDays(1).AddHours(15.5));
            try { Assert.Contains("Tai nạn giao thông | 15:30 | " + place, Rows(server.StartPhone(), "lstDanhSachTin")); }
            finally { Date(DateTime.Today.AddDays(-1)); }
        }

        [Fact]
        public void J3_PositionButtonMovesTheMapBackToTheGpsPosition()
        {
            var phone = server.StartPhone();
            var map = (Map)El(phone, "map").Element;
            // Moves the map to 10.77,106.70 on the UI thread; its text starts with the centre at
            // four decimals, and btn2 must bring it back to the GPS position.
            phone.Run(_ => map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(10.77, 106.70), Distance.FromMiles(1))));
            Assert.StartsWith("10.7700,106.7000", El(phone, "map").Text);
            phone.Tap(phone.Find("btn2"));
            Assert.StartsWith("21.0285,105.8542", El(phone, "map").Text);
        }

        [Fact]
        public void J4_ListButtonSlidesTheAlertListAwayAndBack()
        {
            Report(6, "Cầu Giấy " + U());
            var phone = server.StartPhone();
            // The button's parent is the sliding panel: its TranslationX goes negative when the
            // list slides away and is exactly 0 again after the second tap.
            var panel = (VisualElement)El(phone, "btnAnHienDanhSachTin").Element.Parent;
            phone.Tap(phone.Find("btnAnHienDanhSachTin"));
            Assert.Equal("xanh_sangphai.png", El(phone, "btnAnHienDanhSachTin").Text);
            Assert.True(panel.TranslationX < 0);
            phone.Tap(phone.Find("btnAnHienDanhSachTin"));
            Assert.Equal("xanh_sangtrai.png", El(phone, "btnAnHienDanhSachTin").Text);
            Assert.Equal(0, panel.TranslationX);
        }

        [Fact]
        public void J5_ReportATrafficJam_StoredAtMyPositionAndListed()
        {
            var phone = server.StartPhone();
            // Counting jam rows before and after shows that the report added exactly one row.
            int before = Rows(phone, "lstDanhSachTin").Count(r => r.StartsWith("Tắc đường |"));
            phone.Tap(phone.Find("btn4"));
            Assert.Equal("Chọn loại tin tức", El(phone, "lbTitle_combobox").Text);
            // Picking the type both closes the picker, which leaves no picker rows, and submits
            // the report.
            phone.Tap(phone.Screen().First(i => i.Name?.StartsWith("lst_combobox[") == true && i.Text == "Tắc đường").Number);
            Assert.Empty(Rows(phone, "lst_combobox"));
            Assert.Equal(before + 1, Rows(phone, "lstDanhSachTin").Count(r => r.StartsWith("Tắc đường |")));
            // Reads back the backend's rows at the GPS position; the first must be type 1 at that
            // position with the text " - - ".
            var stored = JArray.Parse(server.Code(50, "21.0285", "105.8542"))[0];
            Assert.Equal(new[] { "1", "21.0285", "105.8542", " - - " },
                new[] { "id_loaitin", "latitude", "longitude", "noidung" }.Select(c => stored[c].ToString()));
        }

        [Theory]
        [InlineData("TiengViet", "[Thông báo] Chưa nhập loại tin")]
        [InlineData("TiengAnh", "[Notice] Blank category")]
        public void Report_WithNoTypeChosen_IsRefused(string language, string message)
        {
            var was = Settings.NgonNgu;
            Settings.NgonNgu = language;
            try
            {
                var phone = server.StartPhone();
                var home = Home(phone);
                // ThemTinTuc is invoked directly on the UI thread with no type chosen, to reach
                // the refusal notice in each language.
                phone.Run(_ => typeof(MyMapView).GetMethod("ThemTinTuc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(home, null));
                Assert.Contains(message, phone.Output);
            }
            finally { Settings.NgonNgu = was; }
        }

        [Fact]
        public void J6_FinesLookupOpensTheTrafficPolicePage()
        {
            var phone = server.StartPhone();
            phone.Tap(phone.Find("btn1"));
            // The browser opening shows only as a Console line, so Console.Out is swapped for a
            // StringWriter during the tap and always restored.
            var console = Console.Out;
            var seen = new StringWriter();
            Console.SetOut(seen);
            try { phone.Tap(phone.Find("lbTraCuu_menu")); }
            finally { Console.SetOut(console); }
            Assert.Contains("Browser: http://www.csgt.vn/m/tra-cuu-phuong-tien-vi-pham.html", seen.ToString());
            // Find throws if btn1 is missing, so this checks that a screen with the menu button is
            // still shown.
            phone.Find("btn1");
        }

        [Fact]
        public void J30_HomeWithTheServerDown_ShowsRetry_WhichLoadsItOnceTheServerIsBack()
        {
            const string error = "Có lỗi xảy ra. Vui lòng kiểm tra kết nối mạng và thử lại!";
            // up records whether the restart already happened, so finally starts the server only
            // when the test failed before that point.
            bool up = false;
            server.StopServer();
            try
            {
                // The phone starts while the backend is down, so home shows the error text and the
                // retry layer.
                var phone = server.StartPhone();
                Assert.Contains(error, phone.Show());
                server.StartServer();
                up = true;
                phone.Tap(phone.Find("THỬ LẠI"));
                Assert.DoesNotContain(error, phone.Show());
                phone.Find("btn1");
            }
            finally { if (!up) server.StartServer(); }
        }
    }
}
