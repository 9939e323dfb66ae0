/*
 * Collects a car's name, plate, registration serial, odometer reading, average monthly km and fuel
 * consumption, checks them, and submits them through App.ThinManager. The constructor sizes the
 * top and banner rows from the device idiom, platform, notch and ad settings. The host then calls
 * Load with a user id, which sets the label language and clears the form through Huy. Saving, from
 * the button or the overlay menu, runs DongY_LuuLaiAsync: it checks the plate and serial with
 * request 32 and only then stores the car with request 31. Results reach the host through the Back
 * and ThongBao events, and a missing reply shows a retry panel.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using myvehicles.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace myvehicles.CustomViews
{
    public partial class ThemOto_ThuCongView : ContentView
    {
        private bool isLoaded;
        private bool chuacodulieudangkiem_batdaunhapma;
        private double h;
        private int id_loaiphuongtien;
        /// <summary>
        /// User id stored by the last Load call; it is sent in both requests and reused when the
        /// retry button reruns Load.
        /// </summary>
        private SqlInt32 id_user;
        private ObservableCollection<MyComboBoxViewModel> model;
        /// <summary>
        /// Raised with a null sender and args when the back button is pressed and after a
        /// successful save, so the host can close the view.
        /// </summary>
        public event EventHandler Back;
        public event EventHandler Luu;
        public event EventHandler DongY;
        /// <summary>
        /// The message text is passed as the sender argument, in the language chosen by
        /// Settings.NgonNgu.
        /// </summary>
        public event EventHandler ThongBao;
        public event EventHandler ThongBao_ThanhCong;
        public ThemOto_ThuCongView(double h)
        {
            InitializeComponent();
            // The dim backdrop, the menu and the no-connection panel start out of the layout;
            // btnMenu_Clicked and Load_MatKetNoi add them back only when needed.
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            abs.Children.Remove(grid_matketnoi);
            this.h = h;
            // Top padding examples: an iOS phone with h_myvehicles of 812 or more gets 40; an
            // Android phone with a 24 notch gets 34; a non-iOS tablet with notch 0 gets 20; with
            // notch 30 it gets 40; an iOS tablet keeps 10.
            row_trencung.Height = 10;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (StaticClasses.Settings.h_myvehicles >= 812)
                    {
                        row_trencung.Height = 40;
                    }
                }
                else
                {
                    row_trencung.Height = 10 + StaticClasses.Settings.Height_Notch;
                }
            }
            else
            {
                if (Device.RuntimePlatform != Device.iOS)
                {
                    if (StaticClasses.Settings.Height_Notch <= 0)
                    {
                        row_trencung.Height = 20 + StaticClasses.Settings.Height_Notch;
                    }
                    else
                    {
                        row_trencung.Height = 10 + StaticClasses.Settings.Height_Notch;
                    }
                }
            }
            // With ads skipped or the Pro flag set, the banner row shrinks to 10 and the banner is
            // hidden; otherwise the banner gets its unit id and a 60-high row.
            if (StaticClasses.Settings.BoQuaQuangCao == true || StaticClasses.Settings.IsPro == true)
            {
                row_admob_banner.Height = 10;
                admob_banner.IsVisible = false;
            }
            else
            {
                admob_banner.AdUnitId = StaticClasses.Admob_id.id_banner;
                row_admob_banner.Height = 60;
            }
        }
        /// <summary>
        /// Raising the loading grid puts it above every other child, so it covers the form and menu
        /// while a request runs.
        /// </summary>
        public void Loading(bool _tt)
        {
            if (_tt == true)
            {
                grid_loading.IsVisible = true;
                imgLoading.IsRunning = true;
                abs.RaiseChild(grid_loading);
            }
            else
            {
                imgLoading.IsRunning = false;
                grid_loading.IsVisible = false;
            }
        }
        /// <summary>
        /// The panel is added only if it is absent, so repeated failures do not add it twice, and
        /// it is raised above the form after the spinner is turned off.
        /// </summary>
        private void Load_MatKetNoi()
        {
            Loading(false);
            if (!abs.Children.Contains(grid_matketnoi))
            {
                abs.Children.Add(grid_matketnoi);
            }
            abs.RaiseChild(grid_matketnoi);
        }
        private void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
            // Rerunning Load removes the panel but also clears the form through Huy, so entered
            // values are lost on retry.
            Load(id_user);
        }
        /// <summary>
        /// Must run before a save, because it sets id_user. For a NgonNgu value other than the two
        /// handled, the label texts are left unchanged.
        /// </summary>
        public void Load(SqlInt32 id)
        {
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            abs.Children.Remove(grid_matketnoi);
            // There is no else branch here, so once the banner is hidden it stays hidden across
            // later Load calls.
            if (StaticClasses.Settings.BoQuaQuangCao == true || StaticClasses.Settings.IsPro == true)
            {
                row_admob_banner.Height = 10;
                admob_banner.IsVisible = false;
            }
            id_user = id;
            if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase) == true)
            {
                lbTitle.Text = "Thêm ô tô";
                lbBienSo.Text = " Biển số   ";
                lbSoTem.Text = " Số sê-ri(kiểm định)   ";
                btnTraCuu.Text = "LƯU";
                btnHuy.Text = "HỦY";
                lbSoKmDaDi.Text = " Chỉ số km/ODO   ";
                lbNhieuLieuTieuThu_oto.Text = " Số nhiêu liệu tiêu thụ (lít/100km)   ";
                lbSoKmTrungBinhDi1Thang_oto.Text = " Km trung bình đi (km/tháng)   ";
                txtBienSo.Placeholder = "VD: 88A-12345";
                txtSoKmDaDi.Placeholder = "VD: 1000";
                txtSoTem.Placeholder = "VD: KC-9814487";
                txtNhieuLieuTieuThu_oto.Placeholder = "VD: 6";
                txtSoKmTrungBinhDi1Thang_oto.Placeholder = "VD: 500";
                lbTen.Text = " Tên   ";
                txtTen.Placeholder = "Vios 2019";
                lbLuu_menu.Text = "Lưu lại";
                lbHuy_menu.Text = "Hủy bỏ";
            }
            else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase) == true)
            {
                lbTitle.Text = "Add new car";
                lbBienSo.Text = " License plates   ";
                lbSoTem.Text = " Registration seri   ";
                btnTraCuu.Text = "SAVE";
                btnHuy.Text = "CANCEL";
                lbSoKmDaDi.Text = " Km/ODO   ";
                lbNhieuLieuTieuThu_oto.Text = " Fuel consumption (lit/100km)   ";
                lbSoKmTrungBinhDi1Thang_oto.Text = " Average km (km/month)   ";
                lbTen.Text = " Name   ";
                txtTen.Placeholder = "Vios 2019";
                txtBienSo.Placeholder = "Ex: 88A-12345";
                txtSoKmDaDi.Placeholder = "Ex: 1000";
                txtSoTem.Placeholder = "Ex: KC-9814487";
                txtNhieuLieuTieuThu_oto.Placeholder = "Ex: 6";
                txtSoKmTrungBinhDi1Thang_oto.Placeholder = "Ex: 500";
                lbLuu_menu.Text = "Save";
                lbHuy_menu.Text = "Cancel";
            }
            // Resets the fields and their colors so each Load starts with an empty form.
            Huy();
            isLoaded = true;
        }
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Back(null, null);
        }
        private void btnHuy_Clicked(object sender, EventArgs e)
        {
            Huy();
        }
        private async void btnTraCuu_Clicked(object sender, EventArgs e)
        {
            await DongY_LuuLaiAsync();
        }
        /// <summary>
        /// Opens the overlay menu by putting the backdrop and the menu back into the layout.
        /// </summary>
        private void btnMenu_Clicked(object sender, EventArgs e)
        {
            abs.Children.Add(lbNen);
            abs.Children.Add(absMenu);
        }
        private async void LuuThayDoi_menu_Clicked(object sender, EventArgs e)
        {
            // The menu is closed before saving so the spinner and any panel show over the form.
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            await DongY_LuuLaiAsync();
        }
        private void Huy_menu_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            Huy();
        }
        private void Nen_Clicked(object sender, EventArgs e)
        {
            // Tapping the backdrop only closes the menu.
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
        }
        private async Task DongY_LuuLaiAsync()
        {
            // Every check below runs even after one fails, so each bad field is marked at once.
            // The check flag collects the results.
            Loading(true);
            int soKm_ = 0, sokmtrungbinh_ = 0, sonhienlieu_ = 0;
            bool check = true;
            // A name needs at least one non-space character and no semicolon.
            if (txtTen.Text.Replace(" ", "").Length < 1 || txtTen.Text.Contains(";"))
            {
                btnVienTen_oto.BorderColor = Color.DarkRed;
                lbTen.TextColor = Color.DarkRed;
                check = false;
            }
            else
            {
                btnVienTen_oto.BorderColor = Color.Green;
                lbTen.TextColor = Color.Green;
            }
            // A plate needs at least four non-space characters and a hyphen, and no semicolon;
            // "88A-12345" passes, while "88A12345" fails for the missing hyphen.
            if (txtBienSo.Text.Replace(" ", "").Length < 4 || txtBienSo.Text.Contains(";") || !txtBienSo.Text.Contains("-"))
            {
                btnVienBienSo_oto.BorderColor = Color.DarkRed;
                lbBienSo.TextColor = Color.DarkRed;
                check = false;
            }
            else
            {
                btnVienBienSo_oto.BorderColor = Color.Green;
                lbBienSo.TextColor = Color.Green;
            }
            // A serial needs at least one non-space character and no semicolon.
            if (txtSoTem.Text.Replace(" ", "").Length == 0 || txtSoTem.Text.Contains(";"))
            {
                btnVienSoTem_oto.BorderColor = Color.DarkRed;
                lbSoTem.TextColor = Color.DarkRed;
                check = false;
            }
            else
            {
                btnVienSoTem_oto.BorderColor = Color.Green;
                lbSoTem.TextColor = Color.Green;
            }
            try
            {
                // Commas, dots and the culture's group separator are stripped first so the
                // thousands grouping added by the TextChanged handlers parses back, e.g. "1,000"
                // or "1 000" becomes 1000; a value too large for Int32 or a non-number lands in
                // the catch and turns the field red.
                soKm_ = Convert.ToInt32(txtSoKmDaDi.Text.Replace(",", "").Replace(".", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                btnVienSoKm_oto.BorderColor = Color.Green;
                lbSoKmDaDi.TextColor = Color.Green;
            }
            catch
            {
                btnVienSoKm_oto.BorderColor = Color.DarkRed;
                lbSoKmDaDi.TextColor = Color.DarkRed;
                check = false;
            }
            try
            {
                // Parsed like the odometer field, so grouped input such as "1,500" gives 1500.
                sokmtrungbinh_ = Convert.ToInt32(txtSoKmTrungBinhDi1Thang_oto.Text.Replace(",", "").Replace(".", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                btnVienSoKmTrungBinh_oto.BorderColor = Color.Green;
                lbSoKmTrungBinhDi1Thang_oto.TextColor = Color.Green;
            }
            catch
            {
                btnVienSoKmTrungBinh_oto.BorderColor = Color.DarkRed;
                lbSoKmTrungBinhDi1Thang_oto.TextColor = Color.DarkRed;
                check = false;
            }
            try
            {
                // Fuel use is sent as thousandths of a litre per 100 km: "6.5" or "6,5" both
                // become 6.5, then 6500. A blank or unreadable value throws from ConvertToDouble
                // and marks the field red.
                sonhienlieu_ = (int)(ConvertToDouble(txtNhieuLieuTieuThu_oto.Text) * 1000);
                btnVienNhienLieu_oto.BorderColor = Color.Green;
                lbNhieuLieuTieuThu_oto.TextColor = Color.Green;
            }
            catch
            {
                btnVienNhienLieu_oto.BorderColor = Color.DarkRed;
                lbNhieuLieuTieuThu_oto.TextColor = Color.DarkRed;
                check = false;
            }
            // On any failed check, a message is raised and the spinner is hidden with no request
            // sent.
            if (check == false)
            {
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase) == true)
                {
                    ThongBao("Nhập lại thông tin", null);
                }
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase) == true)
                {
                    ThongBao("Re-enter input", null);
                }
                Loading(false);
            }
            else
            {
                // The plate and serial are upper-cased and trimmed before the trailing-letter trim
                // and both requests.
                string bienSo = txtBienSo.Text.ToUpper().Trim();
                string soTemDangKiem = txtSoTem.Text.ToUpper().Trim();
                // Only a trailing T or X is removed; after ToUpper the lowercase checks below can
                // never match.
                if (bienSo[bienSo.Length - 1] == 'T') { bienSo = bienSo.Remove(bienSo.Length - 1); }
                if (bienSo[bienSo.Length - 1] == 't') { bienSo = bienSo.Replace("t", ""); }
                if (bienSo[bienSo.Length - 1] == 'X') { bienSo = bienSo.Remove(bienSo.Length - 1); }
                if (bienSo[bienSo.Length - 1] == 'x') { bienSo = bienSo.Replace("x", ""); }
                // Request fields are joined with the ❖ separator: request code 32, plate, serial,
                // the fixed value 2 (also sent in request 31) and the user id.
                var result = await App.ThinManager.GetDataAsync("32❖" + bienSo + "❖" + soTemDangKiem + "❖" + 2 + "❖" + id_user.ToString());
                // A null Id is treated as no reply. The request is sent once more, and a second
                // null shows the no-connection panel and leaves the spinner off.
                if (result.Id == null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        var current = Xamarin.Essentials.Connectivity.NetworkAccess;
                    }
                    result = await App.ThinManager.GetDataAsync("32❖" + bienSo + "❖" + soTemDangKiem + "❖" + 2 + "❖" + id_user.ToString());
                    if (result.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                // A name of "-1" only hides the spinner with no message; "1" means the vehicle
                // already exists; any other value goes on to save.
                if (result.name == "-1")
                {
                    Loading(false);
                }
                else if (result.name == "1")
                {
                    Loading(false);
                    if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        ThongBao("Đã tồn tại phương tiện này!", null);
                    }
                    else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        ThongBao("This vehicles already exists!", null);
                    }
                }
                else
                {
                    // Request 31 saves the car; a save that did not go through shows the
                    // no-connection panel and keeps the view open.
                    result = await App.ThinManager.GetDataAsync("31❖" + soKm_.ToString() + "❖" + sokmtrungbinh_.ToString() + "❖" + sonhienlieu_.ToString() + "❖" + id_user.ToString() + "❖" + txtTen.Text + "❖" + bienSo + "❖" + soTemDangKiem + "❖" + 2);
                    // Request 31 carries odometer, monthly average, fuel in thousandths, user id,
                    // the raw name text, plate, serial and the fixed 2. An Id of "1" is the only
                    // success.
                    if (result.Id != "1") { Load_MatKetNoi(); return; }
                    Loading(false);
                    // A stored car closes the view through Back.
                    Back(null, null);
                }
            }
        }
        /// <summary>
        /// Tries, in order: invariant parsing when there is no comma; then both separators mapped
        /// to the current culture's decimal separator; then the current culture as is;
        /// then commas and dots swapped. Null gives 0. If every attempt fails, it throws so the
        /// caller marks the field red.
        /// </summary>
        private double ConvertToDouble(string s)
        {
            // Only the first character of the culture's decimal separator is used.
            char systemSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            // Stays 0 when s is null, since every parse is skipped.
            double result = 0;
            try
            {
                // Example: "6.5" has no comma and parses with the invariant culture as 6.5. "6,5"
                // has both separators mapped to the culture's decimal mark, so it also gives 6.5.
                if (s != null)
                    if (!s.Contains(","))
                        result = Double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
                    else
                        result = Convert.ToDouble(s.Replace(".", systemSeparator.ToString()).Replace(",", systemSeparator.ToString()));
            }
            catch (Exception)
            {
                try
                {
                    // Example in a culture with a "." decimal mark: "1,234.5" fails the step above
                    // as "1.234.5", but parses here as 1234.5 with the comma as the group
                    // separator.
                    result = Convert.ToDouble(s);
                }
                catch
                {
                    try
                    {
                        // Example in a culture with a "." decimal mark: "1.234,5" fails both
                        // earlier steps, then the swap gives "1,234.5", which is 1234.5.
                        result = Convert.ToDouble(s.Replace(",", ";").Replace(".", ",").Replace(";", "."));
                    }
                    catch
                    {
                        // The original parse error is replaced by this exception.
                        throw new Exception("Wrong string-to-double format");
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Empties the numeric, plate and serial fields and turns their borders and labels dark
        /// red. The name field keeps its text and colors.
        /// </summary>
        private void Huy()
        {
            chuacodulieudangkiem_batdaunhapma = false;
            txtNhieuLieuTieuThu_oto.Text = "";
            txtSoKmTrungBinhDi1Thang_oto.Text = "";
            txtBienSo.Text = "";
            txtSoKmDaDi.Text = "";
            txtSoTem.Text = "";
            btnVienBienSo_oto.BorderColor = Color.DarkRed;
            btnVienSoTem_oto.BorderColor = Color.DarkRed;
            btnVienSoKm_oto.BorderColor = Color.DarkRed;
            btnVienNhienLieu_oto.BorderColor = Color.DarkRed;
            btnVienSoKmTrungBinh_oto.BorderColor = Color.DarkRed;
            lbBienSo.TextColor = Color.DarkRed;
            lbSoTem.TextColor = Color.DarkRed;
            lbSoKmDaDi.TextColor = Color.DarkRed;
            lbNhieuLieuTieuThu_oto.TextColor = Color.DarkRed;
            lbSoKmTrungBinhDi1Thang_oto.TextColor = Color.DarkRed;
        }
        /// <summary>
        /// Shows the odometer with grouping as the user types, for example "1000" becomes "1,000"
        /// in an en-US culture. Writing the formatted text raises this handler again, which yields
        /// the same string. Input that does not parse or overflows Int32 is left as typed.
        /// </summary>
        private void txtSoKmDaDi_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty field is left alone; otherwise Convert.ToInt32 would throw on every clear,
            // including the clears done by Huy.
            if (txtSoKmDaDi.Text == "") { return; }
            try
            {
                int s = Convert.ToInt32(txtSoKmDaDi.Text.Replace(",", "").Replace(".", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                txtSoKmDaDi.Text = s.ToString("N0");
            }
            catch { }
        }
        /// <summary>
        /// Groups the monthly average while typing, in the same way as the odometer handler, and
        /// leaves unparsable text untouched.
        /// </summary>
        private void txtSoKmTrungBinhDi1Thang_oto_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtSoKmTrungBinhDi1Thang_oto.Text == "") { return; }
            try
            {
                int s = Convert.ToInt32(txtSoKmTrungBinhDi1Thang_oto.Text.Replace(",", "").Replace(".", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                txtSoKmTrungBinhDi1Thang_oto.Text = s.ToString("N0");
            }
            catch { }
        }
    }
}
