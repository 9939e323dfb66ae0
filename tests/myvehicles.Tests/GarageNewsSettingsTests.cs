/*
 * Exercises the garage list, news, settings and store screens of the phone app against the shared
 * backend. Open starts a fresh phone and taps through the home menu. Rows collects the texts of
 * list cells named like "lst[0]", Pick taps a picker row by its text, and Stars reads a garage
 * row's image file inside Run. Tests that change the static Settings.NgonNgu save it and restore
 * it in finally, because the value outlives one phone. Store purchases are expected to come back
 * unpaid, so the skip-ads and VIP flags stay false and ads keep showing.
 */
using System;
using System.Linq;
using myvehicles.StaticClasses;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace myvehicles.Tests
{
    // Jobs J22–J29: garages by area and by search, news, language, skip ads, VIP and restoring purchases.
    [Collection("app")]
    public class GarageNewsSettingsTests
    {
        readonly ServerFixture server;
        public GarageNewsSettingsTests(ServerFixture server) { this.server = server; }

        PhoneHost Open(string menuItem)
        {
            var p = server.StartPhone();
            p.Tap(p.Find("btn1"));
            p.Tap(p.Find(menuItem));
            return p;
        }
        /// <summary>
        /// First throws when no item has the name, so a missing element fails the test at the
        /// lookup.
        /// </summary>
        static ScreenItem El(PhoneHost p, string name) => p.Screen().First(i => i.Name == name);
        /// <summary>
        /// Name?. together with == true skips unnamed items. The "[" after the list name keeps
        /// "lst" from also matching "lst_combobox[...]" rows.
        /// </summary>
        static string[] Rows(PhoneHost p, string list) => p.Screen().Where(i => i.Name?.StartsWith(list + "[") == true).Select(i => i.Text).ToArray();
        /// <summary>
        /// Only picker rows are considered, so a list row with the same text is never tapped; the
        /// tap goes by the item's Number.
        /// </summary>
        static void Pick(PhoneHost p, string text) => p.Tap(p.Screen().First(i => i.Name?.StartsWith("lst_combobox[") == true && i.Text == text).Number);
        static string Stars(PhoneHost p, int row)
        {
            // file is assigned inside the Run callback and read after it, so this relies on Run
            // finishing the callback before returning.
            string file = null;
            var cell = (ViewCell)El(p, "lst[" + row + "]").Element;
            // The casts expect a Grid as the cell's view, and a FileImageSource on its first
            // Image; any other layout throws InvalidCastException.
            p.Run(_ => file = ((FileImageSource)((Grid)cell.View).Children.OfType<Image>().First().Source).File);
            return file;
        }

        [Fact]
        public void J22_GaragesOfAProvinceAndDistrict_NumberedWithNamePhoneAddressAndStars()
        {
            var phone = Open("lbDanhSachGara_menu");
            Assert.Equal("Danh sách gara", El(phone, "lbTitle").Text);
            phone.Tap(phone.Find("btnTinhThanh"));
            Pick(phone, "Hà Nội");
            Assert.Equal("Hà Nội", El(phone, "btnTinhThanh").Text);
            // Once a province is chosen, every row must end with it, since the address is the last
            // column of a row.
            Assert.All(Rows(phone, "lst"), r => Assert.EndsWith("Hà Nội", r));
            phone.Tap(phone.Find("btnQuanHuyen"));
            Pick(phone, "Cầu Giấy");
            // After the district is chosen only one garage is left, numbered from 1, in the form
            // number | name | phone | address.
            Assert.Equal(new[] { "1 | Gara Cầu Giấy Auto | 0987 654 321 | 88 Trần Duy Hưng, Cầu Giấy, Hà Nội" }, Rows(phone, "lst"));
            Assert.Equal("star_5.png", Stars(phone, 0));
        }

        [Theory]
        [InlineData("TiengViet", "[Thông báo] Chưa chọn tỉnh thành")]
        [InlineData("TiengAnh", "[Notice] No province selected")]
        public void District_BeforeAProvince_OrAfterLeavingTheProvincePicker_IsRefused(string language, string message)
        {
            // The language is static, so the old value is kept and put back in finally for later
            // tests.
            var was = Settings.NgonNgu;
            Settings.NgonNgu = language;
            try
            {
                var phone = Open("lbDanhSachGara_menu");
                phone.Tap(phone.Find("btnQuanHuyen"));
                // The first refused tap must write exactly one notice, in the active language.
                Assert.Equal(1, phone.Output.Count(l => l == message));
                phone.Tap(phone.Find("btnTinhThanh"));
                Pick(phone, "Đà Nẵng");
                // Reopening the province picker and leaving it with its back button must clear the
                // choice. The list returns to 9 rows, the district tap is refused a second time
                // and no district rows are offered.
                phone.Tap(phone.Find("btnTinhThanh"));
                phone.Tap(phone.Find("BtnBack_combobox_Clicked"));
                Assert.Equal(9, Rows(phone, "lst").Length);
                phone.Tap(phone.Find("btnQuanHuyen"));
                Assert.Equal(2, phone.Output.Count(l => l == message));
                Assert.Empty(Rows(phone, "lst_combobox"));
            }
            finally { Settings.NgonNgu = was; }
        }

        [Fact]
        public void J23_SearchByPartOfANameOrAPhoneNumber_NarrowsTheList()
        {
            var phone = Open("lbDanhSachGara_menu");
            // The lower-case query matches the capitalized name, and the second query matches
            // inside the phone number, space included. Each Type replaces the previous text.
            phone.Type(phone.Find("txtTimKiem"), "bình thạnh");
            Assert.Equal(new[] { "1 | Gara Bình Thạnh | 0938 333 444 | 77 Xô Viết Nghệ Tĩnh, Bình Thạnh, TP. Hồ Chí Minh" }, Rows(phone, "lst"));
            phone.Type(phone.Find("txtTimKiem"), "0905 777");
            Assert.Equal(new[] { "1 | Sửa xe Thanh Khê | 0905 777 888 | 120 Điện Biên Phủ, Thanh Khê, Đà Nẵng" }, Rows(phone, "lst"));
        }

        [Fact]
        public void SearchTypedQuickly_ShowsTheRowsOfOneSearchOnly()
        {
            var phone = Open("lbDanhSachGara_menu");
            var box = (Entry)El(phone, "txtTimKiem").Element;
            // Both text changes happen back to back in one UI-thread callback, so two searches
            // start before either result is shown. Only the second search's single row may be left
            // in the list.
            phone.Run(_ => { box.Text = "bình thạn"; box.Text = "bình thạnh"; });
            Assert.Equal(new[] { "1 | Gara Bình Thạnh | 0938 333 444 | 77 Xô Viết Nghệ Tĩnh, Bình Thạnh, TP. Hồ Chí Minh" }, Rows(phone, "lst"));
        }

        [Fact]
        public void J24_J25_NewsList_ThenAnItemsTitleTimeAndFullText()
        {
            var phone = Open("lbTintuc_menu");
            Assert.Equal("Tin nóng", El(phone, "lbTitle").Text);
            // A list row joins the time as HH:mm dd/MM/yy, the title and the text with " | ".
            Assert.Contains("07:45 20/05/25 | Bảo dưỡng định kỳ | Thay dầu đúng hạn giúp động cơ bền hơn và tiết kiệm nhiên liệu.", Rows(phone, "lst"));
            phone.Tap(phone.Find("Nhắc lịch đăng kiểm"));
            Assert.Equal("Nhắc lịch đăng kiểm", El(phone, "lbTieuDe").Text);
            // The detail screen shows the time with seconds and a four-digit year, unlike the list
            // row.
            Assert.Equal("09:30:00 15/03/2025", El(phone, "lbThoiGian").Text);
            Assert.Equal("Hãy kiểm tra hạn đăng kiểm và phí đường bộ của xe trước khi hết hạn.", El(phone, "lbNoiDung").Text);
            phone.Tap(phone.Find("btnBack_Clicked"));
            Assert.Equal("Tin nóng", El(phone, "lbTitle").Text);
        }

        [Fact]
        public void NewsPostedInTheAfternoon_ShowsItsTimeIn24HourForm()
        {
            // The news row is inserted with SQL. Its 15:20 time must then show in the list as
            // 15:20, not in 12-hour form.
            server.Sql("INSERT INTO tintuc (tieude, noidung, time) VALUES ('Tin buổi chiều', 'Họp báo lúc 15:20.', $0)", "2025-06-01T15:20:00");
            var phone = Open("lbTintuc_menu");
            Assert.Contains("15:20 01/06/25 | Tin buổi chiều | Họp báo lúc 15:20.", Rows(phone, "lst"));
        }

        [Fact]
        public void News_WithTheServerDown_SaysSo()
        {
            var phone = server.StartPhone();
            phone.Tap(phone.Find("btn1"));
            // The server stops only after home has loaded, so only the news request fails. finally
            // restarts it for the rest of the collection.
            server.StopServer();
            try { phone.Tap(phone.Find("lbTintuc_menu")); }
            finally { server.StartServer(); }
            Assert.Contains("[Thông báo] Có lỗi xảy ra. Vui lòng kiểm tra kết nối mạng và thử lại!", phone.Output);
        }

        [Fact]
        public void J26_EnglishInSettings_ThenEveryScreenOnItsNextLoad()
        {
            var was = Settings.NgonNgu;
            try
            {
                var phone = Open("lbSettings_menu");
                // One tap on the switch sets the static setting to English and relabels the
                // settings screen at once.
                phone.Tap(phone.Find("swNgonNgu"));
                Assert.Equal("TiengAnh", Settings.NgonNgu);
                Assert.Equal(new[] { "Language", "Skip ADS", "Upgrade V.I.P", "Restore purchase" },
                    new[] { "lbNgonNgu", "lbBoQuaQuangCao", "lbPro", "lbKhoiPhucMuaHang" }.Select(n => El(phone, n).Text));
                // Other screens take the language when next opened; this is checked on the menu,
                // the garage list and the news.
                phone.Tap(phone.Find("btnBack"));
                phone.Tap(phone.Find("btn1"));
                Assert.Equal("Garages", El(phone, "lbDanhSachGara_menu").Text);
                phone.Tap(phone.Find("lbDanhSachGara_menu"));
                Assert.Equal(new[] { "Garages", "City", "District" }, new[] { "lbTitle", "btnTinhThanh", "btnQuanHuyen" }.Select(n => El(phone, n).Text));
                phone.Tap(phone.Find("btnBack_Clicked"));
                phone.Tap(phone.Find("btn1"));
                phone.Tap(phone.Find("lbTintuc_menu"));
                Assert.Equal("News", El(phone, "lbTitle").Text);
            }
            finally { Settings.NgonNgu = was; }
        }

        [Fact]
        public void J27_SkipAds_TheStoreAnswersUnpaid()
        {
            var phone = Open("lbSettings_menu");
            phone.Tap(phone.Find("lbBoQuaQuangCao"));
            // The store's answer must appear as an Output line naming clsProductID.skipAdsId, and
            // with it unpaid the flag stays false.
            Assert.Contains("Store: " + clsProductID.skipAdsId + " not bought (unpaid)", phone.Output);
            Assert.False(Settings.BoQuaQuangCao);
        }

        [Fact]
        public void J28_Vip_OfferThenConfirm_TheStoreAnswersUnpaid()
        {
            var phone = Open("lbSettings_menu");
            phone.Tap(phone.Find("lbPro"));
            // The VIP tap first shows an offer popup; the test taps lb_btnTren as its confirm
            // step, which reaches the store.
            Assert.Equal("TRỞ THÀNH NGƯỜI DÙNG VIP", El(phone, "lbTieuDe_MuaHang").Text);
            phone.Tap(phone.Find("lb_btnTren"));
            Assert.Contains("Store: " + clsProductID.proId + " not bought (unpaid)", phone.Output);
            Assert.False(Settings.IsPro);
            phone.Tap(phone.Find("btnClose_MuaHang_Clicked"));
            Assert.DoesNotContain("lbTieuDe_MuaHang", phone.Show());
        }

        [Fact]
        public void J29_Restore_WithNothingBought_SaysSo()
        {
            var phone = Open("lbSettings_menu");
            phone.Tap(phone.Find("lbKhoiPhucMuaHang"));
            // With nothing bought, the popup names both products; btnDongY closes it.
            Assert.Equal("Bạn chưa mua sản phẩm nào!\nBạn vui lòng mua sản phẩm: Bỏ qua quảng cáo hoặc Tài khoản VIP", El(phone, "lbPopup").Text);
            phone.Tap(phone.Find("btnDongY"));
            Assert.DoesNotContain("lbPopup", phone.Show());
        }

        [Fact]
        public void UnpaidPurchases_LeaveTheAdsShowing()
        {
            var phone = Open("lbSettings_menu");
            phone.Tap(phone.Find("lbBoQuaQuangCao"));
            phone.Tap(phone.Find("lbPro"));
            // Both purchases are attempted, the VIP one through btnDongY_MuaHang, before checking
            // that the banner is still shown.
            phone.Tap(phone.Find("btnDongY_MuaHang"));
            phone.Tap(phone.Find("btnBack"));
            Assert.StartsWith("banner ", El(phone, "admob_banner").Text);
            // Counting from the current total ignores earlier interstitials: opening the garage
            // list must add exactly one, and a search must add one more.
            int ads = phone.Output.Count(l => l == "Ad: interstitial");
            phone.Tap(phone.Find("btn1"));
            phone.Tap(phone.Find("lbDanhSachGara_menu"));
            Assert.Equal(ads + 1, phone.Output.Count(l => l == "Ad: interstitial"));
            phone.Type(phone.Find("txtTimKiem"), "Gara");
            Assert.Equal(ads + 2, phone.Output.Count(l => l == "Ad: interstitial"));
        }
    }
}
