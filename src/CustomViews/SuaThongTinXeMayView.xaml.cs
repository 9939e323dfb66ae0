/*
 * Edits a motorcycle's details in a Xamarin.Forms view. LoadAsync fetches the vehicle record and
 * its ODO reading through App.ThinManager and fills the entries. DongY_LuuLaiAsync checks the
 * entries and writes them back, and HuyAsync reloads the stored values. Each request is a string
 * made of a numeric prefix and fields joined by "❖". A result whose Id is null is retried once,
 * and a second null shows the grid_matketnoi panel, whose retry button calls LoadAsync again with
 * the stored id_phuongtien. Results reach the host through the ThongBao, Back and Back2 events.
 */
using myvehicles.Classes;
using System;
using System.Data;
using Xamarin.Forms;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using myvehicles.Models;

namespace myvehicles.CustomViews
{
    public partial class SuaThongTinXeMayView : ContentView
    {
        /// <summary>
        /// Back, Back2 and ThongBao are invoked without a null check, so the host must attach
        /// handlers to them before the buttons that raise them are used.
        /// </summary>
        public event EventHandler Back;
        public event EventHandler Back2;
        public event EventHandler Luu;
        public event EventHandler LoaiTin;
        public event EventHandler TaoThongTinDangKiem;
        public event EventHandler DongY;
        public event EventHandler Reset;
        public event EventHandler KhongHopLe;
        public event EventHandler ThongBao;
        public event EventHandler ThemThanhCong;
        /// <summary>
        /// Vehicle id put into every request string. LoadAsync sets it, and btnBack_Clicked resets
        /// it to 0 after raising Back.
        /// </summary>
        public SqlInt32 id_phuongtien = 0;
        /// <summary>
        /// Set to true only at the end of a LoadAsync in which both reads succeeded.
        /// </summary>
        bool isLoad;
        /// <summary>
        /// soKm_, sonhienlieu and sokmtrungbinh are filled while DongY_LuuLaiAsync parses the
        /// entries, and are then used in the requests it sends.
        /// </summary>
        int soKm_;
        int sonhienlieu;
        int sokmtrungbinh;
        public SuaThongTinXeMayView()
        {
            InitializeComponent();

            #region Do bề cao top
            // The no-connection panel is taken out of the layout at start, so it appears only when
            // Load_MatKetNoi adds it back.
            abs.Children.Remove(grid_matketnoi);

            double fonsize = StaticClasses.Settings.fonsize;

            // Top spacer height. It defaults to 10. An iOS phone whose h_myvehicles is 812 or more
            // gets 40. Other phones get 10 plus the notch height, so a notch of 24 gives 34.
            // Non-iOS tablets get 20 plus the notch when the notch is 0 or less, and 10 plus the
            // notch otherwise.
            row_trencung.Height = 10;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform == "iOS")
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

                if (Device.RuntimePlatform != "iOS")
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
            #endregion

            // An interstitial ad is shown each time the view is built, unless the ad skip flag or
            // the Pro flag is set.
            if (!StaticClasses.Settings.BoQuaQuangCao && !StaticClasses.Settings.IsPro)
            {
                DependencyService.Get<IAdInterstitial>().ShowAd();
            }

        }


        #region Loadas
        /// <summary>
        /// Save stays disabled and grey until both server reads succeed. If either read fails for
        /// good, the method returns early, Save stays disabled, and the retry panel is shown.
        /// </summary>
        public async Task LoadAsync(SqlInt32 id_pt)
        {
            // Load thu lai như mới bật app vào
            abs.Children.Remove(grid_matketnoi);
            btnLuu_xemay.BackgroundColor = Color.DarkGray;
            btnLuu_xemay.IsEnabled = false;
            id_phuongtien = id_pt;

            // Labels are set only for the two known language values. Any other value leaves the
            // texts defined in the XAML.
            if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Chi tiết xe máy";
                btnLuu_xemay.Text = "LƯU";
                btnHuy_xemay.Text = "HỦY";
                lbBienSo_xemay.Text = " Biển số:   ";
                lbTen_xemay.Text = " Tên xe   ";
                lbSoKM_xemay.Text = " Chỉ số km/ODO(Đồng hồ công tơ mét)   ";
                lbNhieuLieuTieuThu_xemay.Text = " Số nhiêu liệu tiêu thụ /100km   ";
                lbSoKmTrungBinhDi1Thang_xemay.Text = " Km trung bình đi /1 tháng   ";
                txtBienSo_xemay.Placeholder = "VD: 88A-12345T";
                txtSoKM_xemay.Placeholder = "VD: 1000";
                txtTen_xemay.Placeholder = "Dream";
                txtNhieuLieuTieuThu_xemay.Placeholder = "VD: 6";
                txtSoKmTrungBinhDi1Thang_xemay.Placeholder = "VD: 500";
            }
            else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Motorcycle details";
                btnLuu_xemay.Text = "SAVE";
                btnHuy_xemay.Text = "CANCEL";
                lbBienSo_xemay.Text = " License plates  ";
                lbTen_xemay.Text = " Name   ";
                lbSoKM_xemay.Text = " Km/ODO   ";
                lbNhieuLieuTieuThu_xemay.Text = " Fuel consumption /100km   ";
                lbSoKmTrungBinhDi1Thang_xemay.Text = " Average km /month   ";
                txtBienSo_xemay.Placeholder = "Ex: 88A-12345T";
                txtSoKM_xemay.Placeholder = "Ex: 1000";
                txtTen_xemay.Placeholder = "Dream";
                txtNhieuLieuTieuThu_xemay.Placeholder = "Ex: 6";
                txtSoKmTrungBinhDi1Thang_xemay.Placeholder = "Ex: 500";
            }

            // The vehicle record is requested with prefix 11 and the vehicle id. An Id of null
            // gets one more attempt before the view gives up.
            ThinItem tt = await App.ThinManager.GetDataAsync("11❖" + id_pt);
            if (tt.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var current = Connectivity.NetworkAccess;
                }

                tt = await App.ThinManager.GetDataAsync("11❖" + id_pt);

                if (tt.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            // tt.name holds a JSON table, and only its first row is read. Fuel use is stored in
            // thousandths, so a stored 6500 shows as 6.5. The monthly average is shown with group
            // separators through "N0".
            DataTable dtpt = JsonConvert.DeserializeObject<DataTable>(tt.name);
            txtNhieuLieuTieuThu_xemay.Text = (ConvertToDouble(dtpt.Rows[0]["sonhienlieutieuhao100km"].ToString()) / 1000).ToString();
            txtSoKmTrungBinhDi1Thang_xemay.Text = Convert.ToInt32(dtpt.Rows[0]["sokmtrungbinh1thang"].ToString()).ToString("N0");
            txtBienSo_xemay.Text = dtpt.Rows[0]["bienso"].ToString();
            txtTen_xemay.Text = dtpt.Rows[0]["ten"].ToString();



            // A second request, with prefix 10, returns the row that holds the current ODO in its
            // sokm column.
            ThinItem item = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);

            if (item.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var current = Connectivity.NetworkAccess;
                }

                item = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);

                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }

            DataTable dt = JsonConvert.DeserializeObject<DataTable>(item.name);

            txtSoKM_xemay.Text = Convert.ToInt32(dt.Rows[0]["sokm"].ToString()).ToString("N0");
            dt.Dispose();
            dtpt.Dispose();

            // This is the only place in LoadAsync that enables Save, so a failed read keeps it
            // disabled until a retry succeeds.
            btnLuu_xemay.IsEnabled = true;
            btnLuu_xemay.BackgroundColor = Color.Green;

            isLoad = true;
        }
        #endregion
        #region Convert text to double
        private double ConvertToDouble(string s)
        {
            // Only the first character of the culture's decimal separator is taken.
            char systemSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            double result = 0;
            try
            {
                if (s != null)
                    if (!s.Contains(","))
                        result = double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
                    else
                        result = Convert.ToDouble(s.Replace(".", systemSeparator.ToString()).Replace(",", systemSeparator.ToString()));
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
                        result = Convert.ToDouble(s.Replace(",", ";").Replace(".", ",").Replace(";", "."));
                    }
                    catch
                    {
                        throw new Exception("Wrong string-to-double format");
                    }
                }
            }
            return result;
        }
        #endregion

        #region Loading
        /// <summary>
        /// True shows the spinner overlay and brings it in front of the other children of abs.
        /// False stops the spinner and hides the overlay.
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
        /// Hides the spinner first so the panel is not covered. The Contains check means repeated
        /// failures add grid_matketnoi only once, and RaiseChild puts it on top.
        /// </summary>
        void Load_MatKetNoi()
        {
            Loading(false);

            //giu lai ket noi mat ket noi

            if (!abs.Children.Contains(grid_matketnoi))
            {
                abs.Children.Add(grid_matketnoi);
            }
            abs.RaiseChild(grid_matketnoi);
        }
        /// <summary>
        /// Retry runs the whole LoadAsync again, which removes the panel first and shows it again
        /// if the reads still fail.
        /// </summary>
        async void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
            await LoadAsync(id_phuongtien);
        }


        #endregion

        #region Event
        /// <summary>
        /// Back receives the current id as its sender before the id is reset. Only the plate, name
        /// and ODO entries are cleared, so the fuel and monthly average entries keep their text.
        /// </summary>
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Back.Invoke(id_phuongtien, null);
            id_phuongtien = 0;
            txtBienSo_xemay.Text = "";
            txtSoKM_xemay.Text = "0";
            txtTen_xemay.Text = "";
        }
        /// <summary>
        /// The task is not awaited, so an exception inside HuyAsync does not reach this handler.
        /// </summary>
        private void btnHuy_xemay_Clicked(object sender, EventArgs e)
        {
            HuyAsync();
        }
        /// <summary>
        /// The task is not awaited, so the click returns at once while the spinner stays up until
        /// saving ends or fails.
        /// </summary>
        private void btnLuu_xemay_Clicked(object sender, EventArgs e)
        {
            DongY_LuuLaiAsync();
        }
        private void btnBienSo_xemay_Clicked(object sender, EventArgs e)
        {
            txtBienSo_xemay.Focus();
        }
        private void btnTen_xemay_Clicked(object sender, EventArgs e)
        {
            txtTen_xemay.Focus();
        }
        private void btnSoKM_xemay_Clicked(object sender, EventArgs e)
        {
            txtSoKM_xemay.Focus();
        }
        private void btnNhieuLieuTieuThu_xemay_Clicked(object sender, EventArgs e)
        {
            txtNhieuLieuTieuThu_xemay.Focus();
        }
        private void btnSoKmTrungBinhDi1Thang_xemay_Clicked(object sender, EventArgs e)
        {
            txtSoKmTrungBinhDi1Thang_xemay.Focus();
        }
        #endregion

        #region Chức năng

        /// <summary>
        /// Checks the name, the ODO, the monthly average and the fuel use, in that order. The first
        /// invalid field sends a message through ThongBao, hides the spinner, and stops before any
        /// request is sent. When all are valid, it saves the vehicle, recomputes each maintenance
        /// due date and writes the ODO, and then raises Back2.
        /// </summary>
        async Task DongY_LuuLaiAsync()
        {
            Loading(true);
            // A name made only of spaces counts as empty. A message is sent only for the two known
            // languages, but the method returns in every case.
            if (txtTen_xemay.Text.Replace(" ", "").Length == 0)
            {
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("Tên xe không hợp lệ", null);
                        
                }
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                { 
                    ThongBao.Invoke("Invalid vehicle name", null);
                }
                Loading(false);
                return;
            }

            #region số km
            try
            {
                // ',', '.' and the culture's group separator are stripped, so the "N0" text that
                // LoadAsync writes ("1,000", "1.000" or "1 000", depending on culture) parses back
                // to 1000. A decimal typed in, such as "10.5", becomes 105.
                soKm_ = Convert.ToInt32(txtSoKM_xemay.Text.Replace(",", "").Replace(".", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
            }
            catch
            {
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("Chỉ số km/ODO(Đồng hồ công tơ mét) không hợp lệ", null);
                }
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("ODO is not valid", null);
                }
                Loading(false);
                    
                return;
            }
            #endregion

            #region sokm trung binh du kien 1 thang
            try
            {
                // Stripped the same way as the ODO, so the shown "500" or "1,500" parses to 500 or
                // 1500.
                sokmtrungbinh = Convert.ToInt32(txtSoKmTrungBinhDi1Thang_xemay.Text.Replace(",", "").Replace(".", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
            }
            catch
            {
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("Km trung bình đi/1 tháng không hợp lệ", null);
                }
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("Average km traveled/1 month is not valid", null);
                }
                Loading(false);
                return;
            }
            #endregion

            #region số lít nhiên liệu tiêu thụ một trăm kilômét
            try
            {
                // Stored in thousandths to keep an integer. For example, "6.5" gives 6500, and
                // "2.3456" gives 2345.6, which the cast truncates to 2345.
                sonhienlieu = (int)(ConvertToDouble(txtNhieuLieuTieuThu_xemay.Text) * 1000);


            }
            catch
            {
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("Số nhiêu liệu tiêu thụ/100km", null);
                }
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("Fuel consumption/100km", null);
                }

                Loading(false);
                return;
            }
            #endregion

            // Cập nhật phương tiện
            await App.ThinManager.GetDataAsync("45❖" + id_phuongtien + "❖" + sokmtrungbinh + "❖" + sonhienlieu + "❖" + txtTen_xemay.Text);

            // Cập nhật tháng + năm cho bảo dưỡng
            ThinItem tt = await App.ThinManager.GetDataAsync("19❖" + id_phuongtien);

            // The maintenance list for the vehicle, requested with prefix 19, gets the same single
            // retry as the reads in LoadAsync.
            if (tt.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var current = Connectivity.NetworkAccess;
                }

                tt = await App.ThinManager.GetDataAsync("19❖" + id_phuongtien);

                if (tt.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            // Each row gives the id of a maintenance entry, the id of its type and its end mark in
            // km. All three are used in the loop.
            DataTable dtbd = JsonConvert.DeserializeObject<DataTable>(tt.name);

            for (int i = 0; i < dtbd.Rows.Count; i++)
            {
                // The type of each row is fetched separately with prefix 15. A failed retry on any
                // row stops the loop and shows the panel, so the due dates already sent for
                // earlier rows stay updated.
                tt = await App.ThinManager.GetDataAsync("15❖" + dtbd.Rows[i]["id_loaibaoduong"].ToString());
                if (tt.Id == null)
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        var current = Connectivity.NetworkAccess;
                    }

                    tt = await App.ThinManager.GetDataAsync("15❖" + dtbd.Rows[i]["id_loaibaoduong"].ToString());

                    if (tt.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable dtkh = JsonConvert.DeserializeObject<DataTable>(tt.name);

                // Due dates are counted from today, not from the earlier due date.
                var ngaybaoduong = DateTime.Now;

                int sokm_ky = Convert.ToInt32(dtkh.Rows[0]["sokm_kyhan"].ToString());
                dtkh.Dispose();
                int sokm_batdau = Convert.ToInt32(dtkh.Rows[0]["sokm_batdau"].ToString());

                int sokm_ketthuc = Convert.ToInt32(dtbd.Rows[i]["sokm_ketthuc"].ToString());


                // Days until the service falls due: the km still left before its end mark, turned
                // into months of average riding and counted as 30 days each. Example: end mark
                // 12,000, ODO 10,500, 500 km a month gives 1,500 * 30 / 500 = 90 days. Integer
                // division drops the remainder. A past-due mark gives a negative count and a date
                // in the past. An average of 0 leaves the due date as it is.
                if (sokmtrungbinh == 0) continue;
                int ngay = ((sokm_ketthuc - soKm_) * 30) / sokmtrungbinh;

                ngaybaoduong = ngaybaoduong.AddDays(ngay);



                // The fields sent are the entry id, the year, the month and the date. The date is
                // concatenated in its default string form, which follows the current culture.
                await App.ThinManager.GetDataAsync("44❖" + dtbd.Rows[i]["id_baoduong"] + "❖" + ngaybaoduong.Date.Year + "❖" +
                    ngaybaoduong.Date.Month + "❖" + ngaybaoduong.Date.Date);
            }

            // The ODO reading is written last, after the maintenance dates have been worked out
            // from it; a failed send shows the retry panel.
            if ((await App.ThinManager.GetDataAsync("17❖" + id_phuongtien + "❖" + soKm_)).Id == null) { Load_MatKetNoi(); return; }


            // Back2 is raised only after every request has succeeded. Each failure path returns
            // through Load_MatKetNoi, which hides the spinner instead.
            Loading(false);
            Back2.Invoke(null, null);
        }

        /// <summary>
        /// Throws away the edits by reading the same two records as LoadAsync and writing their
        /// values back into the entries, then raises Back2. Unlike LoadAsync, it does not remove
        /// the retry panel or set isLoad.
        /// </summary>
        async Task HuyAsync()
        {
            ThinItem tti = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
            if (tti.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var current = Connectivity.NetworkAccess;
                }

                tti = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);

                if (tti.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            // The same conversions as LoadAsync: fuel use in thousandths is divided by 1000, and
            // the monthly average is formatted with "N0".
            DataTable dtpt = JsonConvert.DeserializeObject<DataTable>(tti.name);
            txtNhieuLieuTieuThu_xemay.Text = (ConvertToDouble(dtpt.Rows[0]["sonhienlieutieuhao100km"].ToString()) / 1000).ToString();
            txtSoKmTrungBinhDi1Thang_xemay.Text = Convert.ToInt32(dtpt.Rows[0]["sokmtrungbinh1thang"].ToString()).ToString("N0");
            txtBienSo_xemay.Text = dtpt.Rows[0]["bienso"].ToString();
            txtTen_xemay.Text = dtpt.Rows[0]["ten"].ToString();

            ThinItem item = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var current = Connectivity.NetworkAccess;
                }

                item = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);

                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable dt = JsonConvert.DeserializeObject<DataTable>(item.name);
            txtSoKM_xemay.Text = Convert.ToInt32(dt.Rows[0]["sokm"].ToString()).ToString("N0");
            dt.Dispose();

            // Save is enabled again after a cancel, even if an earlier load had left it disabled.
            btnLuu_xemay.IsEnabled = true;
            btnLuu_xemay.BackgroundColor = Color.Green;

            Back2.Invoke(null, null);
        }
        #endregion
    }
}
