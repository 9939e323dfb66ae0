/*
 * Drives the phone app's income and expense screens against the shared backend. Each test adds its
 * own vehicle with a random plate, starts a fresh phone and walks from home to the expense list.
 * It then taps, types and sets dates by element name or visible text. Assertions read the rendered
 * screen text, the notices written to phone.Output and, for Save, the button's IsEnabled state.
 * Two tests stop the backend mid-flow to reach the retry layer and restart it in finally, so later
 * tests in the collection find it running.
 */
using System;
using System.Linq;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace myvehicles.Tests
{
    [Collection("app")]
    public class ExpenseTests
    {
        readonly ServerFixture server;
        /// <summary>
        /// xUnit injects the single fixture shared by the collection.
        /// </summary>
        public ExpenseTests(ServerFixture server) { this.server = server; }

        // A motorbike of user 1 with a unique plate, added through the backend; returns its id.
        string AddVehicle(out string plate)
        {
            // Six hex digits of a new GUID keep plates distinct across tests sharing one database,
            // so finding the plate hits only this test's vehicle.
            plate = "29E-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The plate is passed among the ❖-separated arguments. The backend's "name" answer is
            // what callers use as the vehicle id.
            return server.Code("31❖12000❖800❖1800❖1❖Wave❖" + plate + "❖❖1");
        }

        // Home → menu → "Thu nhập": the expense list.
        static void OpenExpenses(PhoneHost phone)
        {
            // Each Tap needs its element on the current screen, so the menu button must come
            // before the menu item. The Contains check fails early if the list did not open.
            phone.Tap(phone.Find("btn1"));
            phone.Tap(phone.Find("lbKinhDoanh_menu"));
            Assert.Contains("Quản lý chi thu", phone.Show());
        }

        static void PickVehicle(PhoneHost phone, string plate)
        {
            // Opens the vehicle picker, then taps the row whose text is exactly the plate.
            phone.Tap(phone.Find("btnChonXe"));
            phone.Tap(phone.Find(plate));
        }

        /// <summary>
        /// Save's state is read from the underlying Button because the screen text does not show
        /// it. First throws if btnTraCuu is not on screen.
        /// </summary>
        static bool SaveEnabled(PhoneHost phone) => ((Button)phone.Screen().First(i => i.Name == "btnTraCuu").Element).IsEnabled;

        /// <summary>
        /// For example, Row("Xăng", 5 March 2024, -150000) gives "Xăng | 05/03/2024 | -150,000"
        /// under a culture that groups with commas. N0 follows the current culture, so the expected
        /// text changes with it.
        /// </summary>
        static string Row(string category, DateTime day, int amount) => category + " | " + day.ToString("dd/MM/yyyy") + " | " + amount.ToString("N0");

        [Fact]
        public void J20_RecordExpense_ShowsSuccess_AndTheListShowsIt()
        {
            AddVehicle(out string plate);
            var phone = server.StartPhone();
            OpenExpenses(phone);
            phone.Tap(phone.Find("btnMoi_Clicked"));
            phone.Tap(phone.Find("btnChi"));
            phone.Tap(phone.Find("btnLoaiChiTieu"));
            phone.Tap(phone.Find("Xăng"));
            PickVehicle(phone, plate);
            phone.Date(phone.Find("dteThoiGian"), DateTime.Today);
            phone.Type(phone.Find("txtSoTien"), "150000");
            phone.Tap(phone.Find("btnTraCuu"));
            // Success is checked twice: as the notice in Output and as the amount field reset to
            // 0.
            Assert.Contains("[Thông báo] Thành công!", phone.Output);
            Assert.Contains("txtSoTien: 0", phone.Show());

            // Back on the list, the plate, the new row with its amount negated and a total of the
            // same figure must show. This vehicle has only this one entry.
            phone.Tap(phone.Find("btnBack_Clicked"));
            string screen = phone.Show();
            Assert.Contains(plate, screen);
            Assert.Contains(Row("Xăng", DateTime.Today, -150000), screen);
            Assert.Contains("Tổng tiền: " + (-150000).ToString("N0"), screen);

            // The next new entry starts with no category, so picking the vehicle leaves Save off.
            phone.Tap(phone.Find("btnMoi_Clicked"));
            phone.Tap(phone.Find("btnChonXe"));
            // More than one screen item can now hold the plate's text, so the last match is tapped
            // by its Number instead of through Find.
            phone.Tap(phone.Screen().Last(i => i.Text != null && i.Text.Contains(plate)).Number);
            Assert.False(SaveEnabled(phone));
        }

        [Fact]
        public void J21_ListExpenses_OfAVehicleBetweenTwoDates_WithTheTotal()
        {
            // Three entries are written through the backend for this vehicle. Going by their
            // trailing comments, two fall inside 1–31 March 2024 and one falls on 1 April.
            string id = AddVehicle(out string plate);
            server.Code("47❖1❖" + id + "❖150000❖2024❖3❖5");    // Xăng, in range
            server.Code("47❖14❖" + id + "❖500000❖2024❖3❖31");  // Chở khách (income), in range
            server.Code("47❖9❖" + id + "❖70000❖2024❖4❖1");     // Ăn uống, after the range
            var phone = server.StartPhone();
            OpenExpenses(phone);
            PickVehicle(phone, plate);

            // Each date change reloads the list. The 31 March income row must appear, so the end
            // date counts as inside the range.
            phone.Date(phone.Find("dteTuNgay"), new DateTime(2024, 3, 1));
            phone.Date(phone.Find("dteDenNgay"), new DateTime(2024, 3, 31));
            string screen = phone.Show();
            Assert.Contains(Row("Xăng", new DateTime(2024, 3, 5), -150000), screen);
            Assert.Contains(Row("Chở khách", new DateTime(2024, 3, 31), 500000), screen);
            Assert.DoesNotContain("Ăn uống", screen);
            // Total = −150,000 + 500,000 = 350,000: expenses count negative, income positive, and
            // the April row is left out of the sum too.
            Assert.Contains("Tổng tiền: " + 350000.ToString("N0"), screen);
        }

        [Fact]
        public void Amount_ZeroOrEmptied_IsRejected()
        {
            AddVehicle(out string plate);
            var phone = server.StartPhone();
            OpenExpenses(phone);
            PickVehicle(phone, plate);
            phone.Tap(phone.Find("btnMoi_Clicked"));   // the chosen vehicle comes along
            Assert.Contains(plate, phone.Show());
            Assert.False(SaveEnabled(phone));          // no category yet
            phone.Tap(phone.Find("btnLoaiChiTieu"));
            phone.Tap(phone.Find("Xăng"));
            // A zero amount gets past the enabled Save button but is refused with a notice.
            phone.Type(phone.Find("txtSoTien"), "0");
            phone.Tap(phone.Find("btnTraCuu"));
            // Last() ensures the newest Output line is this notice, not an earlier one.
            Assert.Equal("[Thông báo] Nhập số tiền", phone.Output.Last());
            // An emptied field turns back to "0" as it changes (txtSoTien_TextChanged), so the
            // empty-amount branch of the save ("Nhập lại số tiền") is not reached from the screen.
            phone.Type(phone.Find("txtSoTien"), "");
            Assert.Contains("txtSoTien: 0", phone.Show());
            phone.Tap(phone.Find("btnTraCuu"));
            // Exactly two refusals: the emptied field, reset to 0, takes the same branch as the
            // typed 0.
            Assert.Equal(2, phone.Output.Count(l => l == "[Thông báo] Nhập số tiền"));
            Assert.DoesNotContain(phone.Output, l => l.Contains("Thành công"));
        }

        [Fact]
        public void Save_NeedsCategoryAndVehicle_AndChiThuSwitchClearsTheCategory()
        {
            AddVehicle(out string plate);
            var phone = server.StartPhone();
            OpenExpenses(phone);
            phone.Tap(phone.Find("btnMoi_Clicked"));
            Assert.False(SaveEnabled(phone));
            phone.Tap(phone.Find("btnLoaiChiTieu"));
            phone.Tap(phone.Find("Xăng"));
            Assert.False(SaveEnabled(phone));          // category, no vehicle
            // Tapping Save while it is disabled writes no notice at all, so no Output line starts
            // with the notice prefix.
            phone.Tap(phone.Find("btnTraCuu"));
            Assert.DoesNotContain(phone.Output, l => l.StartsWith("[Thông báo]"));
            PickVehicle(phone, plate);
            Assert.True(SaveEnabled(phone));
            // Switching to income after a category was chosen disables Save again, and a later
            // tap, even with an amount, still saves nothing.
            phone.Tap(phone.Find("btnThu"));
            Assert.False(SaveEnabled(phone));          // the category was cleared
            phone.Type(phone.Find("txtSoTien"), "1000");
            phone.Tap(phone.Find("btnTraCuu"));
            Assert.DoesNotContain(phone.Output, l => l.StartsWith("[Thông báo]"));
        }

        [Fact]
        public void Save_WithoutConnection_ShowsRetry_NotSuccess()
        {
            AddVehicle(out string plate);
            var phone = server.StartPhone();
            OpenExpenses(phone);
            PickVehicle(phone, plate);
            phone.Tap(phone.Find("btnMoi_Clicked"));
            phone.Tap(phone.Find("btnLoaiChiTieu"));
            phone.Tap(phone.Find("Xăng"));
            phone.Type(phone.Find("txtSoTien"), "150000");
            // The backend stops just before the save so that only the save request fails. finally
            // restarts it even if an assertion throws, because the whole collection shares it.
            server.StopServer();
            try
            {
                phone.Tap(phone.Find("btnTraCuu"));
                Assert.Contains("THỬ LẠI", phone.Show());
            }
            finally { server.StartServer(); }
            // Checked after the restart: the failed save must have left no success notice behind.
            Assert.DoesNotContain(phone.Output, l => l.Contains("Thành công"));
        }

        [Fact]
        public void Chi_OffersExpenseCategories_Thu_OffersIncomeCategories()
        {
            // No vehicle is needed; only the two category lists are compared. The first picker is
            // closed with its back button before switching to income.
            var phone = server.StartPhone();
            OpenExpenses(phone);
            phone.Tap(phone.Find("btnMoi_Clicked"));
            phone.Tap(phone.Find("btnLoaiChiTieu"));
            string chi = phone.Show();
            Assert.Contains("Xăng", chi);
            Assert.DoesNotContain("Chở khách", chi);
            phone.Tap(phone.Find("BtnBack_combobox2_Clicked"));
            phone.Tap(phone.Find("btnThu"));
            phone.Tap(phone.Find("btnLoaiChiTieu"));
            string thu = phone.Show();
            Assert.Contains("Chở khách", thu);
            Assert.Contains("Thu khác", thu);
            Assert.DoesNotContain("Xăng", thu);
        }

        [Fact]
        public void List_WithoutConnection_ShowsRetry_AndRetryLoadsAgain()
        {
            AddVehicle(out string plate);
            var phone = server.StartPhone();
            OpenExpenses(phone);
            PickVehicle(phone, plate);
            server.StopServer();
            try
            {
                // Changing a date triggers a reload, which fails while the backend is down and
                // shows the retry layer.
                phone.Date(phone.Find("dteTuNgay"), new DateTime(2024, 1, 1));
                Assert.Contains("THỬ LẠI", phone.Show());
            }
            finally { server.StartServer(); }
            // With the server back, THỬ LẠI reloads the list; the retry layer goes away and the
            // plate shows again.
            phone.Tap(phone.Find("THỬ LẠI"));
            string screen = phone.Show();
            Assert.DoesNotContain("THỬ LẠI", screen);
            Assert.Contains(plate, screen);
        }
    }
}
