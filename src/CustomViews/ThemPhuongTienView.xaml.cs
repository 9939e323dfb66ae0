/*
 * Implements a form for adding a motorbike. The constructor sizes the top padding row and the ad
 * banner, and Load stores the user id, translates the labels and empties the form. The save
 * handlers all run DongY_LuuLaiAsync: it checks every field, colours each border and label red or
 * green, sends one ❖-separated request through App.ThinManager.GetDataAsync, and raises Back when
 * the save succeeds. The menu, its background and the offline panel are shown by adding them to
 * the abs layout's children and hidden by removing them. The TextChanged handlers add group
 * separators to the two kilometre fields, and the save parser strips them again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlTypes;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace myvehicles.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThemPhuongTienView : ContentView
    {
        /// <summary>
        /// Raised with a null sender and null args, both when the user leaves and after a
        /// successful save; it is invoked without a null check, so a subscriber must be attached
        /// first.
        /// </summary>
        public event EventHandler Back;
        public event EventHandler Luu;
        public event EventHandler LoaiTin;
        public event EventHandler DongY;
        public event EventHandler KhongHopLe;
        /// <summary>
        /// Raised with the already-translated message string as the sender and null args.
        /// </summary>
        public event EventHandler ThongBao;
        public event EventHandler ThongBao_ThanhCong;
        public event EventHandler ThemThanhCong;

        bool isLoaded = false;
        /// <summary>
        /// The user id passed to Load; it is sent in the save request and reused when the
        /// connection retry calls Load again.
        /// </summary>
        SqlInt32 id_user;
        ObservableCollection<ViewModels.MyComboBoxViewModel> model;

        public ThemPhuongTienView(double h)
        {
            InitializeComponent();
            // The overlay panels start detached from abs, so the form is visible first; the menu
            // and offline handlers attach them on demand.
            abs.Children.Remove(grid_matketnoi);
            abs.Children.Remove(absMenu);
            abs.Children.Remove(lbNen);
            // Padding rules: an iOS phone gets 40 when h_myvehicles is at least 812, otherwise 10;
            // a non-iOS phone gets 10 plus the notch (notch 24 gives 34); a non-iOS non-phone gets
            // 20 plus the notch when the notch is at most 0, else 10 plus it; a non-phone on iOS
            // stays at 10.
            row_trencung.Height = 10;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    if (StaticClasses.Settings.h_myvehicles >= 812)
                    {
                        this.row_trencung.Height = 40;
                    }
                }
                else
                {
                    this.row_trencung.Height = 10 + StaticClasses.Settings.Height_Notch;
                }
            }
            else
            {
                if (Device.RuntimePlatform != "iOS")
                {
                    if (myvehicles.StaticClasses.Settings.Height_Notch <= 0)
                        this.row_trencung.Height = 20 + StaticClasses.Settings.Height_Notch;
                    else
                        this.row_trencung.Height = 10 + StaticClasses.Settings.Height_Notch;
                }
            }
            // With ads skipped or a pro account, the banner is hidden and its row shrinks to 10;
            // otherwise the banner gets its ad unit id and a 60-high row.
            if (StaticClasses.Settings.BoQuaQuangCao || myvehicles.StaticClasses.Settings.IsPro)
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
        /// Prepares the form for user id: it detaches any open overlay (this is how a retry clears
        /// the offline panel), applies the labels for the current language, then empties the
        /// fields. If the language is neither of the two handled values, the labels keep their
        /// earlier text.
        /// </summary>
        public void Load(SqlInt32 id)
        {
            abs.Children.Remove(grid_matketnoi);
            abs.Children.Remove(absMenu);
            abs.Children.Remove(lbNen);
            // This only hides the banner; if the settings later allow ads again, the banner is not
            // shown again here.
            if (StaticClasses.Settings.BoQuaQuangCao || myvehicles.StaticClasses.Settings.IsPro)
            {
                row_admob_banner.Height = 10;
                admob_banner.IsVisible = false;
            }
            id_user = id;
            if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Thêm xe máy";
                btnLuu_xemay.Text = "LƯU";
                btnHuy_xemay.Text = "HỦY";
                lbBienSo_xemay.Text = " Biển số:   ";
                lbTen_xemay.Text = " Tên xe   ";
                lbSoKM_xemay.Text = " Chỉ số km/ODO(Đồng hồ công tơ mét)   ";
                lbNhieuLieuTieuThu_xemay.Text = " Số nhiêu liệu tiêu thụ (lít/100km)   ";
                lbSoKmTrungBinhDi1Thang_xemay.Text = " Km trung bình đi (km/tháng)  ";
                txtBienSo_xemay.Placeholder = "VD: 88A-12345T";
                txtSoKM_xemay.Placeholder = "VD: 1000";
                txtTen_xemay.Placeholder = "Dream";
                txtNhieuLieuTieuThu_xemay.Placeholder = "VD: 6";
                txtSoKmTrungBinhDi1Thang_xemay.Placeholder = "VD: 500";
                lbLuu_menu.Text = "Lưu lại";
                lbHuy_menu.Text = "Hủy bỏ";
            }
            else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Add new motor";
                btnLuu_xemay.Text = "SAVE";
                btnHuy_xemay.Text = "CANCEL";
                lbBienSo_xemay.Text = " License plates  ";
                lbTen_xemay.Text = " Name   ";
                lbSoKM_xemay.Text = " Km/ODO   ";
                lbNhieuLieuTieuThu_xemay.Text = " Fuel consumption (lit/100km)   ";
                lbSoKmTrungBinhDi1Thang_xemay.Text = " Average km (km/month)   ";
                txtBienSo_xemay.Placeholder = "Ex: 88A-12345T";
                txtSoKM_xemay.Placeholder = "Ex: 1000";
                txtTen_xemay.Placeholder = "Dream";
                txtNhieuLieuTieuThu_xemay.Placeholder = "Ex: 6";
                txtSoKmTrungBinhDi1Thang_xemay.Placeholder = "Ex: 500";
                lbLuu_menu.Text = "Save";
                lbHuy_menu.Text = "Cancel";
            }

            Huy();
            isLoaded = true;
        }

        /// <summary>
        /// True shows the spinner overlay and raises it above every other child of abs; false stops
        /// the spinner and hides it.
        /// </summary>
        public void Loading(bool _tt)
        {
            if (_tt)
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
        /// Hides the spinner and puts the offline panel on top; the Contains check keeps the panel
        /// from being added twice when saves fail repeatedly.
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
            Load(id_user);
        }

        /// <summary>
        /// Back is raised before the server probe, so the caller can leave at once. Request "27❖1"
        /// is then sent, and only if two tries both return a null Id is the offline panel shown.
        /// </summary>
        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            Back.Invoke(null, null);
            var check = await App.ThinManager.GetDataAsync("27❖" + "1");
            if (check.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var network = Connectivity.NetworkAccess;
                }
                check = await App.ThinManager.GetDataAsync("27❖" + "1");
                if (check.Id == null)
                {
                    Load_MatKetNoi();
                }
            }
        }

        private void btnHuy_Clicked(object sender, EventArgs e)
        {
            Huy();
        }

        private void btnTraCuu_Clicked(object sender, EventArgs e)
        {
            _ = DongY_LuuLaiAsync();
        }

        private void btnHuy_xemay_Clicked(object sender, EventArgs e)
        {
            Huy();
        }

        private void btnLuu_xemay_Clicked(object sender, EventArgs e)
        {
            _ = DongY_LuuLaiAsync();
        }

        private void btnMenu_Clicked(object sender, EventArgs e)
        {
            // The background is added before the menu, so the menu sits above it.
            abs.Children.Add(lbNen);
            abs.Children.Add(absMenu);
        }

        private void LuuThayDoi_menu_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            _ = DongY_LuuLaiAsync();
        }

        private void Huy_menu_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            Huy();
        }

        /// <summary>
        /// Tapping the background closes the menu and does nothing else.
        /// </summary>
        private void Nen_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
        }
        
        /// <summary>
        /// Validates all four inputs without stopping at the first failure, so every field gets its
        /// own colour. It sends the save only when all of them pass, and keeps the spinner visible
        /// during the request.
        /// </summary>
        private async Task DongY_LuuLaiAsync()
        {
            Loading(true);
            int SoKmTrungBinhDi1Thang = 0;
            int NhieuLieuTieuThu = 0;
            int SoKM = 0;

            bool check = true;
            // The plate needs at least 4 characters other than spaces and at least one hyphen:
            // "88A-12345T" passes, "88A12" fails.
            if (txtBienSo_xemay.Text.Replace(" ", "").Length < 4 || !txtBienSo_xemay.Text.Contains("-"))
            {
                btnVienBienSo_xemay.BorderColor = Color.DarkRed;
                lbBienSo_xemay.TextColor = Color.DarkRed;
                check = false;
            }
            else
            {
                btnVienBienSo_xemay.BorderColor = Color.Green;
                lbBienSo_xemay.TextColor = Color.Green;
            }
            if (txtTen_xemay.Text.Replace(" ", "").Length == 0)
            {
                btnVienTen_xemay.BorderColor = Color.DarkRed;
                lbTen_xemay.TextColor = Color.DarkRed;
                check = false;
            }
            else
            {
                btnVienTen_xemay.BorderColor = Color.Green;
                lbTen_xemay.TextColor = Color.Green;
            }


            try
            {
                // Commas, dots and the culture's group separator are stripped first, because the
                // TextChanged handler shows this field as "1,000" (or "1 000"). So it parses back
                // to 1000. A dot typed as a decimal mark is also removed: "12.5" becomes 125.
                SoKmTrungBinhDi1Thang = Convert.ToInt32(txtSoKmTrungBinhDi1Thang_xemay.Text.Replace(",", "").Replace(".", "").Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                btnVienSoKmTrungBinh_xemay.BorderColor = Color.Green;
                lbSoKmTrungBinhDi1Thang_xemay.TextColor = Color.Green;
            }
            catch
            {
                btnVienSoKmTrungBinh_xemay.BorderColor = Color.DarkRed;
                lbSoKmTrungBinhDi1Thang_xemay.TextColor = Color.DarkRed;
                check = false;
            }

            try
            {
                // Fuel is stored as thousandths, truncated to an int: "6,5" or "6.5" gives 6.5,
                // which becomes 6500; "6.25" gives 6250.
                NhieuLieuTieuThu = (int)(1000 * ConvertToDouble(txtNhieuLieuTieuThu_xemay.Text.Trim()));
                btnVienNhienLieu_xemay.BorderColor = Color.Green;
                lbNhieuLieuTieuThu_xemay.TextColor = Color.Green;
            }
            catch
            {
                btnVienNhienLieu_xemay.BorderColor = Color.DarkRed;
                lbNhieuLieuTieuThu_xemay.TextColor = Color.DarkRed;
                check = false;
            }

            try
            {
                // The odometer parses the same way as the monthly average, so "12,000" becomes
                // 12000.
                SoKM = Convert.ToInt32(txtSoKM_xemay.Text.Replace(",", "").Replace(".", "").Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                btnVienSoKm_xemay.BorderColor = Color.Green;
                lbSoKM_xemay.TextColor = Color.Green;
            }
            catch
            {
                btnVienSoKm_xemay.BorderColor = Color.DarkRed;
                lbSoKM_xemay.TextColor = Color.DarkRed;
                check = false;
            }

            // A failed check shows one message in the current language, hides the spinner and
            // returns without contacting the server.
            if (!check)
            {
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao("Nhập lại thông tin", null);
                }
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao("Re-enter input", null);
                }
                Loading(false);
                return;
            }

            // Field order is odometer, monthly km, fuel, user id, name, upper-cased plate, an
            // empty field, then 1. For example, 1000, 500, 6000, 7, "Dream" and "88a-123" give
            // "31❖1000❖500❖6000❖7❖Dream❖88A-123❖❖1".
            var check_that = await App.ThinManager.GetDataAsync("31❖" + SoKM + "❖" + SoKmTrungBinhDi1Thang + "❖" + NhieuLieuTieuThu + "❖" + id_user + "❖" + txtTen_xemay.Text + "❖" + txtBienSo_xemay.Text.ToUpper() + "❖❖" + 1);
            // A save that did not go through shows the offline panel and keeps the view open.
            if (check_that.Id != "1") { Load_MatKetNoi(); return; }
            // The spinner is turned off only on success here; on failure, Load_MatKetNoi turns it
            // off.
            Loading(false);
            Back.Invoke(null, null);
        }

        double ConvertToDouble(string s)
        {
            // Only the first character of the culture's decimal separator is used.
            char systemSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];

            double result = 0;
            try
            {
                if (s != null)
                    if (!s.Contains(","))
                        result = Double.Parse(s,
                            CultureInfo.InvariantCulture);
                    else
                        result = Convert.ToDouble(
                            s.Replace(".", systemSeparator.ToString())
                             .Replace(",", systemSeparator.ToString()));
            }
            catch (Exception)
            {
                try
                {
                    result = Convert.ToDouble(s);
                }
                catch
                {
                    try
                    {
                        result = Convert.ToDouble(s.Replace(",", ";")
                          .Replace(".", ",")
                          .Replace(";", "."));
                    }
                    catch
                    {
                        throw new Exception("Wrong string-to-double format");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Empties every field and marks all of them red.
        /// </summary>
        private void Huy()
        {
            // Clearing the text raises the TextChanged handlers, which return at once on an empty
            // string.
            txtNhieuLieuTieuThu_xemay.Text = "";
            txtSoKmTrungBinhDi1Thang_xemay.Text = "";
            txtBienSo_xemay.Text = "";
            txtSoKM_xemay.Text = "";
            txtTen_xemay.Text = "";
            btnVienBienSo_xemay.BorderColor = Color.DarkRed;
            btnVienTen_xemay.BorderColor = Color.DarkRed;
            btnVienSoKm_xemay.BorderColor = Color.DarkRed;
            btnVienNhienLieu_xemay.BorderColor = Color.DarkRed;
            btnVienSoKmTrungBinh_xemay.BorderColor = Color.DarkRed;
            lbBienSo_xemay.TextColor = Color.DarkRed;
            lbTen_xemay.TextColor = Color.DarkRed;
            lbSoKM_xemay.TextColor = Color.DarkRed;
            lbNhieuLieuTieuThu_xemay.TextColor = Color.DarkRed;
            lbSoKmTrungBinhDi1Thang_xemay.TextColor = Color.DarkRed;
        }

        
        /// <summary>
        /// Rewrites the field with N0 formatting, so "1000" becomes "1,000" in an en-US culture.
        /// Setting Text raises this handler again; that pass parses "1,000" back to 1000 and
        /// produces the same text, so the rewriting stops. Text that does not parse is left as the
        /// user typed it.
        /// </summary>
        private void txtSoKmTrungBinhDi1Thang_xemay_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtSoKmTrungBinhDi1Thang_xemay.Text == "")
            {
                return;
            }
            try
            {
                int sokm = Convert.ToInt32(txtSoKmTrungBinhDi1Thang_xemay.Text.Replace(",", "").Replace(".", "").Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                txtSoKmTrungBinhDi1Thang_xemay.Text = sokm.ToString("N0");
            }
            catch
            {

            }
        }


        /// <summary>
        /// Applies the same N0 reformatting to the odometer field, with the same stripping and the
        /// same handling of text that does not parse.
        /// </summary>
        private void txtSoKM_xemay_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtSoKM_xemay.Text == "")
            {
                return;
            }
            try
            {
                int sokm = Convert.ToInt32(txtSoKM_xemay.Text.Replace(",", "").Replace(".", "").Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
                txtSoKM_xemay.Text = sokm.ToString("N0");
            }
            catch
            {

            }
        }
    }
}
