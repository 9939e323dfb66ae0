/*
 * Drives the vehicle screens through PhoneHost against the server fixture that every test in the
 * "app" collection shares. Tests create vehicles and maintenance items with server.Code, open the
 * list through List, then tap into vehicles or menu items. They check the text from Show, the
 * screen items from Screen, or the messages collected in Output. Names and plates carry a suffix
 * from U so that rows left by earlier tests on the same server don't match. Tests that stop the
 * server restart it in a finally block so the tests after them still have a running server.
 */
using System;
using System.Globalization;
using System.Linq;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace myvehicles.Tests
{
    // Vehicle jobs J7–J11, J17–J19: the list, adding, the maintenance schedule, deleting, registry data, editing.
    [Collection("app")]
    public class VehicleTests
    {
        readonly ServerFixture server;
        public VehicleTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// The counter is static and shared by every test in the class, so two calls in the same
        /// second still differ.
        /// </summary>
        static int n;
        /// <summary>
        /// At 14:03:07 with n at 4 this gives "1403075": time of day plus the incremented counter.
        /// </summary>
        static string U() => DateTime.Now.ToString("HHmmss") + (++n);
        /// <summary>
        /// The order matches the values passed to Add and Fill, and the theories use it by index:
        /// plate is 0 and name 1 here, while Car has name 0, plate 1, sticker 2 and three numbers
        /// from 3.
        /// </summary>
        static readonly string[] Bike = { "txtBienSo_xemay", "txtTen_xemay", "txtSoKM_xemay", "txtNhieuLieuTieuThu_xemay", "txtSoKmTrungBinhDi1Thang_xemay" };
        static readonly string[] Car = { "txtTen", "txtBienSo", "txtSoTem", "txtSoKmDaDi", "txtNhieuLieuTieuThu_oto", "txtSoKmTrungBinhDi1Thang_oto" };

        /// <summary>
        /// Default odometer 12000 is what the list and the edit checks expect ("12,000",
        /// "sokm":12000). The returned string is the vehicle id that NewItem, the later server.Code
        /// calls and int.Parse in J17 take.
        /// </summary>
        string NewVehicle(int kind, string name, string plate, string serial = "", int km = 12000, int avg = 800) =>
            server.Code(31, km, avg, 1800, StaticClasses.Settings.id_user_myvehicles, name, plate, serial, kind);
        /// <summary>
        /// The due date is today plus days, so Date(days) predicts the rendered due column. km1 and
        /// km2 appear as the first and due km in the row. The fixed 2025, 1, 1 appear as the
        /// 01/01/2025 first column.
        /// </summary>
        void NewItem(string id, int type, int days, int km1, int km2)
        {
            var due = DateTime.Today.AddDays(days);
            server.Code(25, 2025, 1, 1, due.Year, due.Month, due.Day, km1, km2, id, type);
        }

        /// <summary>
        /// Each call starts a new phone and takes the same home-to-list path as StartTests.
        /// </summary>
        PhoneHost List()
        {
            var p = server.StartPhone();
            p.Tap(p.Find("btn1"));
            p.Tap(p.Find("lbPhuongTien_menu"));
            return p;
        }
        /// <summary>
        /// Opens the page menu first; the item isn't tapped until the menu is open.
        /// </summary>
        static void Menu(PhoneHost p, string item) { p.Tap(p.Find("btnMenu_Clicked")); p.Tap(p.Find(item)); }
        static void Fill(PhoneHost p, string[] fields, params string[] values)
        {
            // A null value skips its field, which keeps the form's current text. This is how the
            // edit tests change only some fields. Values fill fields from the start, so fewer
            // values than fields leave the rest untouched.
            for (int i = 0; i < values.Length; i++) if (values[i] != null) p.Type(p.Find(fields[i]), values[i]);
        }
        static void Add(PhoneHost p, int kind, params string[] values)
        {
            // Kind 1 picks the motorbike form; any other kind picks the car form, which saves
            // through btnTraCuu instead of btnLuu_xemay.
            Menu(p, kind == 1 ? "lbTaoMoiXeMay" : "lbTaoMoiOto_thucong");
            Fill(p, kind == 1 ? Bike : Car, values);
            p.Tap(p.Find(kind == 1 ? "btnLuu_xemay" : "btnTraCuu"));
        }
        /// <summary>
        /// The first screen item whose name equals the text or whose text contains it. First throws
        /// if none matches, and the cast throws if the element is of another type.
        /// </summary>
        static T El<T>(PhoneHost p, string name) where T : Element => (T)p.Screen().First(i => i.Name == name || i.Text?.Contains(name) == true).Element;
        static T InRow<T>(PhoneHost p, string rowText, Func<Grid, T> read)
        {
            // The row is found by any text it contains. The read runs inside p.Run, and its result
            // leaves through the captured v.
            T v = default; var cell = El<ViewCell>(p, rowText);
            p.Run(_ => v = read((Grid)cell.View));
            return v;
        }
        /// <summary>
        /// Reads the file name of the first Image in the row; a source that isn't a FileImageSource
        /// fails the cast.
        /// </summary>
        static string Icon(Grid g) => ((FileImageSource)g.Children.OfType<Image>().First().Source).File;
        /// <summary>
        /// Same day/month, newline, year layout as the schedule's date cells, counted from today.
        /// </summary>
        static string Date(int days) => DateTime.Today.AddDays(days).ToString("dd/MM\nyyyy");

        [Fact]
        public void J7_ListShowsEachLiveVehicleWithIconNamePlateKm()
        {
            string u = U();
            NewVehicle(1, "Bike" + u, "29B-" + u);
            NewVehicle(2, "Car" + u, "30C-" + u, "S" + u, 7500);
            // The vehicle created inside the call is passed straight to server.Code(46, ...), and
            // the list must then leave it out.
            server.Code(46, NewVehicle(1, "Gone" + u, "29D-" + u));
            var p = List();
            // Rows read as name, plate and odometer with comma grouping, 7500 becoming "7,500" for
            // the car.
            Assert.Contains("Bike" + u + " | 29B-" + u + " | 12,000", p.Show());
            Assert.Contains("Car" + u + " | 30C-" + u + " | 7,500", p.Show());
            Assert.DoesNotContain("Gone" + u, p.Show());
            Assert.Equal("icon_moto_mau.png", InRow(p, "Bike" + u, Icon));
            Assert.Equal("icon_car_mau.png", InRow(p, "Car" + u, Icon));
        }

        [Fact]
        public void J8_AddMotorbike_IsListed()
        {
            var p = List();
            Add(p, 1, "29A-123.45", "Wave", "12000", "1.8", "800");
            Assert.Contains("Wave | 29A-123.45 | 12,000", p.Show());
        }

        [Fact]
        public void J9_AddCarByHand_IsListed()
        {
            string u = U();
            var p = List();
            Add(p, 2, "Vios" + u, "30K-" + u, "KC-" + u, "45000", "6.5", "1500");
            Assert.Contains("Vios" + u + " | 30K-" + u + " | 45,000", p.Show());
        }

        [Fact]
        public void J10_Schedule_ShowsDatesKmDaysLeft_CarWithInspectionRowFirst()
        {
            // The car's fixed plate and sticker are the ones whose registry brand and inspection
            // dates are asserted below, so they can't carry the U suffix.
            string u = U(), bike = NewVehicle(1, "Sch" + u, "29S-" + u), car = NewVehicle(2, "Car" + u, "88A-12345", "KC-9814488");
            NewItem(bike, 1, 30, 10000, 11500);
            NewItem(car, 9, 30, 40000, 45000);
            var p = List();
            p.Tap(p.Find("Sch" + u));
            Assert.Contains("Xe máy - Sch" + u + " - 29S-" + u + " - 12,000(km)", p.Show());
            // An item due in 30 days shows 29 days left: the shown count is one less than the
            // offset given to NewItem.
            Assert.Contains("Thay dầu nhớt | 01/01\n2025\n10,000 | " + Date(30) + "\n11,500 | 29 ", p.Show());
            p.Tap(p.Find("btnBack_Clicked"));
            p.Tap(p.Find("88A-12345"));   // the row shows the registry brand
            Assert.Contains("Ô tô con - HYUNDAI ACCENT - 88A-12345", p.Show());
            // Only "Row" items are kept so that rows[0] is the first schedule row. The car's
            // inspection row leads even though no item was created for it.
            var rows = p.Screen().Where(i => i.Kind == "Row").Select(i => i.Text).ToList();
            Assert.StartsWith("Đăng kiểm | 04/07\n2025\n | 04/07\n2025\n | ", rows[0]);
            Assert.StartsWith("Thay dầu động cơ | 01/01\n2025\n40,000 | " + Date(30) + "\n45,000", rows[1]);
        }

        [Fact]
        public void J11_DeleteVehicle_IsGoneFromList()
        {
            string u = U();
            NewVehicle(1, "Del" + u, "29E-" + u);
            var p = List();
            p.Tap(p.Find("Del" + u));
            Menu(p, "lbXoaPhuongTien");
            Assert.Contains("Bạn có chắc chắn xoá phương tiện này không?", p.Show());
            p.Tap(p.Find("btnDongY_popup"));
            Assert.DoesNotContain("Del" + u, p.Show());
        }

        [Fact]
        public void J17_RegistryData_ForMatchingCar_NotFoundOtherwise()
        {
            string id = NewVehicle(2, "Ranger", "51G-678.90", "KC-1234567");
            var p = List();
            // The plate can appear in more than one screen item, so this taps the last one by its
            // number.
            p.Tap(p.Screen().Last(i => i.Text?.Contains("51G-678.90") == true).Number);
            p.Tap(p.Find("Đăng kiểm"));
            foreach (var v in new[] { "FORD RANGER", "MNCLSFE40JW123456", "P5AT-1234567", "5362 x 1860 x 1830 (mm)", "2045 (kg)", "5 chỗ ngồi",
                     "lbNgayKiemDinh_giatri: 20/02/2025", "lbHanNopPhi_giatri: 19/02/2026" })
                Assert.Contains(v, p.Show());
            // A car without a record never gets an inspection row, so its lookup is driven on this screen.
            var view = El<Element>(p, "lbTitle").Parent;
            while (!(view is CustomViews.ChiTietPhuongTienView)) view = view.Parent;
            // The plate and sticker have no registry record. The last argument needs the id from
            // NewVehicle to be numeric.
            p.Run(_ => ((CustomViews.ChiTietPhuongTienView)view).LoadAsync("99Z-000.00", "NONE", 0, int.Parse(id)));
            Assert.Contains("lbThongBao: Không tồn tại phương tiện này!", p.Show());
            Assert.DoesNotContain("FORD RANGER", p.Show());
        }

        [Fact]
        public void J18_EditMotorbike_NewValuesShown_ItemsRescheduled()
        {
            string u = U(), id = NewVehicle(1, "Ed" + u, "29F-" + u);
            NewItem(id, 2, 5, 10000, 18000);
            var p = List();
            p.Tap(p.Find("Ed" + u));
            Menu(p, "lbThongTinChiTiet");
            Fill(p, Bike, null, "New" + u, "13000", "2.1", "900");
            p.Tap(p.Find("btnLuu_xemay"));
            Assert.Contains("Xe máy - New" + u + " - 29F-" + u + " - 13,000(km)", p.Show());
            // Integer division: 5000 km left * 30 / 900 a month = 166 days, not 166.67. The row
            // then shows 165 days left.
            int days = (18000 - 13000) * 30 / 900;   // from the item's next km at the new average
            Assert.Contains(" | " + Date(days) + "\n18,000 | " + (days - 1) + " ", p.Show());
            Menu(p, "lbThongTinChiTiet");
            // Reopening the form shows what was saved; the odometer comes back grouped as
            // "13,000", while consumption and average keep the typed text.
            Assert.Equal(new[] { "29F-" + u, "New" + u, "13,000", "2.1", "900" }, Bike.Select(f => El<Entry>(p, f).Text));
            p.Tap(p.Find("btnBack_Clicked"));
            p.Tap(p.Find("btnBack_Clicked"));
            Assert.Contains("New" + u + " | 29F-" + u + " | 13,000", p.Show());
        }

        [Fact]
        public void J19_EditCar_NewValuesShown_ItemsRescheduled()
        {
            string u = U(), id = NewVehicle(2, "Oto" + u, "30H-" + u, "S" + u, 50000, 1500);
            NewItem(id, 10, 5, 45000, 60000);
            var p = List();
            p.Tap(p.Find("Oto" + u));
            Menu(p, "lbThongTinChiTiet");
            // The three nulls leave name, plate and sticker as loaded, so only the numbers change.
            Fill(p, Car, null, null, null, "52000", "7.2", "1800");
            p.Tap(p.Find("btnTraCuu"));
            Assert.Contains("Ô tô - Oto" + u + " - 30H-" + u + " - 52,000(km)", p.Show());
            // 8000 km left * 30 / 1800 = 133 days (133.33 truncated), shown as 132 days left.
            int days = (60000 - 52000) * 30 / 1800;
            Assert.Contains(" | " + Date(days) + "\n60,000 | " + (days - 1) + " ", p.Show());
            Menu(p, "lbThongTinChiTiet");
            // Unlike the motorbike form, the car form shows the monthly average grouped as well:
            // "1,800".
            Assert.Equal(new[] { "52,000", "7.2", "1,800" }, Car.Skip(3).Select(f => El<Entry>(p, f).Text));
        }

        // The add forms: a bad field alone is refused with "Nhập lại thông tin", only its label turns red, nothing is saved.
        [Theory]
        [InlineData(1, 0, "29A12345", "lbBienSo_xemay")]
        [InlineData(1, 1, "  ", "lbTen_xemay")]
        [InlineData(1, 2, "12km", "lbSoKM_xemay")]
        [InlineData(1, 4, "", "lbSoKmTrungBinhDi1Thang_xemay")]
        [InlineData(2, 0, "Vi;os", "lbTen")]
        [InlineData(2, 1, "30A-1;2", "lbBienSo")]
        [InlineData(2, 2, " ", "lbSoTem")]
        public void AddForms_RefuseABadField_AndMarkIt(int kind, int field, string value, string label)
        {
            string u = U();
            // Every value is valid on its own; the next line swaps in the one bad value at the
            // field index, so that field alone decides the refusal.
            var values = kind == 1 ? new[] { "29A-" + u, "Bad" + u, "100", "2", "500" } : new[] { "Bad" + u, "30A-" + u, "S" + u, "100", "6", "500" };
            values[field] = value;
            var p = List();
            Add(p, kind, values);
            Assert.Contains("[Thông báo] Nhập lại thông tin", p.Output);
            // Labels that were coloured red or green by validation; only the bad field's label may
            // be the red one.
            var marked = p.Screen().Where(i => i.Element is Label l && i.Name?.StartsWith("lb") == true && (l.TextColor == Color.DarkRed || l.TextColor == Color.Green));
            Assert.Equal(new[] { label }, marked.Where(i => ((Label)i.Element).TextColor == Color.DarkRed).Select(i => i.Name));
            p.Tap(p.Find("btnBack_Clicked"));
            // The list must not contain the name of the refused vehicle.
            Assert.DoesNotContain("Bad" + u, p.Show());
        }

        // A live car's plate and sticker, in any case, cannot be added twice; once that car is deleted they can.
        [Fact]
        public void AddCar_Duplicate_RefusedWhileTheFirstExists()
        {
            string u = U();
            var p = List();
            Add(p, 2, "Dup" + u, "30L-" + u, "KC-" + u, "1000", "6", "500");
            // Same vehicle with the plate in lower case plus a trailing space and the sticker in
            // lower case; it must still count as a duplicate.
            Add(p, 2, "Dup" + u, "30l-" + u + " ", "kc-" + u, "1000", "6", "500");
            Assert.Contains("[Thông báo] Đã tồn tại phương tiện này!", p.Output);
            p.Tap(p.Find("btnBack_Clicked"));
            Assert.Single(p.Screen(), i => i.Text?.Contains("30L-" + u) == true);
            p.Tap(p.Find("30L-" + u));
            Menu(p, "lbXoaPhuongTien");
            p.Tap(p.Find("btnDongY_popup"));
            Add(p, 2, "Dup" + u, "30L-" + u, "KC-" + u, "1000", "6", "500");
            // The message was recorded only once across all three adds, so the add after the
            // delete was accepted.
            Assert.Single(p.Output, "[Thông báo] Đã tồn tại phương tiện này!");
            Assert.Contains("Dup" + u + " | 30L-" + u, p.Show());
        }

        // Days left: red from a whole day overdue, yellow under 10 days (due today counts 0), green from 10.
        [Fact]
        public void Schedule_Colours_RedYellowGreen()
        {
            string u = U(), id = NewVehicle(1, "Col" + u, "29G-" + u);
            int[] offsets = { -1, 0, 10, 11 };
            // Types 1 to 4 map in order to the four item names read below, each due at its own
            // offset.
            for (int i = 0; i < offsets.Length; i++) NewItem(id, i + 1, offsets[i], 10000, 20000);
            var p = List();
            p.Tap(p.Find("Col" + u));
            // With the shown count one below the offset, -1 shows as overdue, 0 and 10 fall under
            // 10 days, and 11 shows 10, the first green value. That last case is asserted on the
            // next line.
            Assert.Equal(new[] { Color.Red, Color.Yellow, Color.Yellow, Color.Green }, new[] { "Thay dầu nhớt", "Thay lọc gió", "Thay bugi", "Thay bố thắng" }
                .Select(t => InRow(p, t, g => g.Children.OfType<Label>().Last(l => !string.IsNullOrEmpty(l.Text)).BackgroundColor)));
            Assert.Contains("Thay bố thắng | 01/01\n2025\n10,000 | " + Date(11) + "\n20,000 | 10 ", p.Show());
        }

        // The edit forms refuse an empty name and bad numbers, each with its own message, and save nothing.
        [Theory]
        [InlineData(1, 1, " ", "Tên xe không hợp lệ")]
        [InlineData(1, 2, "1x", "Chỉ số km/ODO(Đồng hồ công tơ mét) không hợp lệ")]
        [InlineData(1, 3, "a", "Số nhiêu liệu tiêu thụ/100km")]
        [InlineData(2, 5, "z", "Km trung bình đi /1 tháng không hợp lệ")]
        [InlineData(2, 4, "b", "Số nhiêu liệu tiêu thụ /100km")]
        public void EditForms_RefuseBadInput(int kind, int field, string value, string message)
        {
            string u = U(), id = NewVehicle(kind, "Ref" + u, "29H-" + u, "S" + u);
            var p = List();
            p.Tap(p.Find("29H-" + u));
            Menu(p, "lbThongTinChiTiet");
            // The field index points into Bike or Car, e.g. 5 on a car is the monthly average.
            p.Type(p.Find((kind == 1 ? Bike : Car)[field]), value);
            p.Tap(p.Find(kind == 1 ? "btnLuu_xemay" : "btnTraCuu"));
            // Exactly one bracketed message must be output, so one bad field yields one message
            // and no success notice.
            Assert.Equal(new[] { "[Thông báo] " + message }, p.Output.Where(o => o.StartsWith("[")));
            Assert.Contains(kind == 1 ? "Chi tiết xe máy" : "Chi tiết ô tô", p.Show());
            // The server copy must still hold NewVehicle's default 12000 km, proving the refused
            // edit stored nothing.
            Assert.Contains("\"sokm\":12000", server.Code(10, id));
        }

        // An average of 0 km a month still saves the odometer and leaves the items' due dates as they were.
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void EditForms_ZeroAverage_SavesOdo_KeepsDueDates(int kind)
        {
            string u = U(), id = NewVehicle(kind, "Zero" + u, "29Z-" + u, "S" + u);
            // The item is due in 5 days at 18000 km; with a zero average its due date must stay at
            // Date(5), showing 4 days left.
            NewItem(id, kind == 1 ? 2 : 10, 5, 10000, 18000);
            var p = List();
            p.Tap(p.Find("29Z-" + u));
            Menu(p, "lbThongTinChiTiet");
            var fields = kind == 1 ? Bike : Car;
            // Odometer and average sit at indices 2 and 4 for a motorbike but 3 and 5 for a car.
            p.Type(p.Find(fields[kind == 1 ? 2 : 3]), "13000");
            p.Type(p.Find(fields[kind == 1 ? 4 : 5]), "0");
            p.Tap(p.Find(kind == 1 ? "btnLuu_xemay" : "btnTraCuu"));
            Assert.Contains("Zero" + u + " - 29Z-" + u + " - 13,000(km)", p.Show());
            Assert.Contains(" | " + Date(5) + "\n18,000 | 4 ", p.Show());
        }

        // A motorbike the server does not store keeps its form and shows the no-connection panel.
        [Fact]
        public void AddMotorbike_SaveFails_FormStaysWithError()
        {
            var p = List();
            Menu(p, "lbTaoMoiXeMay");
            // The form is filled while the server still runs; only the save happens with it
            // stopped.
            Fill(p, Bike, "29A-555.55", "Down", "1000", "2", "500");
            server.StopServer();
            try
            {
                p.Tap(p.Find("btnLuu_xemay"));
                Assert.Contains("Thêm xe máy", p.Show());
                Assert.Contains("THỬ LẠI", p.Show());
            }
            finally { server.StartServer(); }
        }

        // After a failed cancel the motorbike form's retry reloads it and takes the panel away.
        [Fact]
        public void EditMotorbike_RetryAfterFailedLoad_HidesPanel()
        {
            string u = U();
            NewVehicle(1, "Re" + u, "29R-" + u);
            var p = List();
            p.Tap(p.Find("Re" + u));
            Menu(p, "lbThongTinChiTiet");
            server.StopServer();
            try
            {
                // Cancelling the edit form is the action that fails while the server is stopped.
                p.Tap(p.Find("btnHuy_xemay"));
                Assert.Contains("THỬ LẠI", p.Show());
            }
            finally { server.StartServer(); }
            // Retry runs only after the server is back, so it can reload the form and hide the
            // panel.
            p.Tap(p.Find("THỬ LẠI"));
            Assert.DoesNotContain("THỬ LẠI", p.Show());
            // The name entry holds the vehicle's stored name again after the reload.
            Assert.Equal("Re" + u, El<Entry>(p, "txtTen_xemay").Text);
        }

        // On a phone whose culture groups thousands with a space, a car of 1000 km and more is saved.
        [Fact]
        public void AddCar_SpaceGroupedCulture_Saves()
        {
            string u = U();
            var p = List();
            // DefaultThreadCurrentCulture applies to threads the process starts, so only the add
            // runs under it.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fr-FR");
            try { Add(p, 2, "Fr" + u, "30F-" + u, "KF-" + u, "45000", "6.5", "1500"); }
            finally { CultureInfo.DefaultThreadCurrentCulture = null; }
            Assert.DoesNotContain("[Thông báo] Nhập lại thông tin", p.Output);
            Assert.Contains("Fr" + u + " | 30F-" + u, p.Show());
        }
    }
}
