/*
 * Shows and edits one car's stored details: the plate, the inspection serial, the odometer, the
 * fuel use per 100 km and the average km per month. LoadAsync fetches the vehicle record and the
 * odometer from App.ThinManager using id_phuongtien and fills the entries. Saving parses and
 * checks the entries, then sends the new averages and a recomputed date for each service. It sends
 * the odometer last and raises Back2. Each request is retried once, and a second empty result
 * shows the offline panel, grid_matketnoi, on top of the layout abs.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using myvehicles.Classes;
using System.Data;
using Newtonsoft.Json;
using System.Threading.Tasks;
using myvehicles.Models;
using System.Data.SqlTypes;
using System.Globalization;
using System.Threading;

namespace myvehicles.CustomViews
{
    public partial class SuaThongTinOtoView : ContentView
    {
        bool isLoad = false;
        /// <summary>
        /// Raised by the back button with the current vehicle id as sender, before that id is reset
        /// to 0.
        /// </summary>
        public event EventHandler Back;
        public event EventHandler Back2;
        /// <summary>
        /// Raised with the localized error text as sender when saving finds an entry it cannot
        /// parse.
        /// </summary>
        public event EventHandler Luu;
        public event EventHandler DongY;
        public event EventHandler ThongBao;
        /// <summary>
        /// Set by LoadAsync and used to build every request, each as a key and fields joined with
        /// '❖'; reset to 0 when the view is left through back, save or cancel.
        /// </summary>
        public SqlInt32 id_phuongtien;
        private int soKm_ ;
        /// <summary>
        /// Fuel use stored in thousandths of the entered figure, so 7.25 on screen is kept as 7250.
        /// </summary>
        private int sonhienlieu ;
        private int sokmtrungbinh ;
		public SuaThongTinOtoView()
        {
            InitializeComponent();
            // The offline panel is kept out of the layout until a request fails; Load_MatKetNoi
            // adds it back.
            abs.Children.Remove(grid_matketnoi);
            double fsize = myvehicles.StaticClasses.Settings.fonsize;
            // Top row height by device: an iOS phone gets 40 when Height is 812 or more, else 10.
            // Other phones get 10 plus the notch height, e.g. notch 24 gives 34. Non-phone non-iOS
            // gets 20 plus the notch when the notch is 0 or less, else 10 plus it. A non-phone iOS
            // device keeps 10.
            row_trencung.Height = 10;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    if (myvehicles.StaticClasses.Settings.h_myvehicles >= 812)
                    {
                        row_trencung.Height = 40;
                    }
                }
                else
                {
                    row_trencung.Height = 10 + myvehicles.StaticClasses.Settings.Height_Notch;
                }
            }
            else if (Device.Idiom != TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform != "iOS")
                {
                    if (myvehicles.StaticClasses.Settings.Height_Notch <= 0)
                        row_trencung.Height = 20 + myvehicles.StaticClasses.Settings.Height_Notch;
                    else row_trencung.Height = 10 + myvehicles.StaticClasses.Settings.Height_Notch;
                }
            }
            // An interstitial ad is shown on creation unless the skip-ad or pro setting is on.
            if (!myvehicles.StaticClasses.Settings.BoQuaQuangCao && !myvehicles.StaticClasses.Settings.IsPro)
                DependencyService.Get<IAdInterstitial>().ShowAd();
		}
        public async Task LoadAsync(SqlInt32 id_pt)
        {
            // Removing the offline panel first means a retry from its button starts with the panel
            // hidden.
            abs.Children.Remove(grid_matketnoi);
            id_phuongtien = id_pt;
            // Only the two language values get their texts set here; any other value leaves the
            // labels and placeholders as the XAML defines them.
            if (myvehicles.StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Chi tiết ô tô";
                lbBienSo.Text = " Biển số   ";
                lbSoTem.Text = " Số sê-ri(kiểm định)   ";
                btnTraCuu.Text = "LƯU";
                btnHuy.Text = "HỦY";
                lbSoKmDaDi.Text = " Chỉ số km/ODO   ";
                lbNhieuLieuTieuThu_oto.Text = " Số nhiêu liệu tiêu thụ /100km   ";
                lbSoKmTrungBinhDi1Thang_oto.Text = " Km trung bình đi /1 tháng   ";
                txtBienSo.Placeholder = "VD: 88A-12345";
                txtSoKmDaDi.Placeholder = "VD: 1000";
                txtSoTem.Placeholder = "VD: KC-9814487";
                txtNhieuLieuTieuThu_oto.Placeholder = "VD: 6";
                txtSoKmTrungBinhDi1Thang_oto.Placeholder = "VD: 500";
            }
            else if (myvehicles.StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Car details";
                lbBienSo.Text = " License plates   ";
                lbSoTem.Text = " Registration seri   ";
                btnTraCuu.Text = "SAVE";
                btnHuy.Text = "CANCEL";
                lbSoKmDaDi.Text = " Km/ODO   ";
                lbNhieuLieuTieuThu_oto.Text = " Fuel consumption /100km   ";
                lbSoKmTrungBinhDi1Thang_oto.Text = " Average km /month   ";
                txtBienSo.Placeholder = "Ex: 88A-12345";
                txtSoKmDaDi.Placeholder = "Ex: 1000";
                txtSoTem.Placeholder = "Ex: KC-9814487";
                txtNhieuLieuTieuThu_oto.Placeholder = "Ex: 6";
                txtSoKmTrungBinhDi1Thang_oto.Placeholder = "Ex: 500";
            }
            ThinItem item = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
            // A null Id is taken as a failed request; it is asked once more before giving up and
            // showing the offline panel.
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    NetworkAccess current = Connectivity.NetworkAccess;
                }
                item = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            // The record arrives as JSON in item.name and is read as a DataTable; only row 0 is
            // used, so the result must hold at least one row.
            DataTable dt = JsonConvert.DeserializeObject<DataTable>(item.name);
            txtBienSo.Text = dt.Rows[0]["bienso"].ToString();
            // The stored figure is in thousandths, so 6500 becomes 6.5. ToString uses the current
            // culture, so it may read "6,5", which ConvertToDouble accepts back.
            txtNhieuLieuTieuThu_oto.Text = (ConvertToDouble(dt.Rows[0]["sonhienlieutieuhao100km"].ToString()) / 1000).ToString();
            // Formatted with "N0", so the text may carry the current culture's group separators
            // (e.g. 1,500); DongY_LuuLaiAsync strips them and both ',' and '.' before parsing it back.
            txtSoKmTrungBinhDi1Thang_oto.Text = Convert.ToInt32(dt.Rows[0]["sokmtrungbinh1thang"].ToString()).ToString("N0");
            txtSoTem.Text = dt.Rows[0]["sotemkiemdinh"].ToString();

            item = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    NetworkAccess current = Connectivity.NetworkAccess;
                }
                item = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable dt_ = JsonConvert.DeserializeObject<DataTable>(item.name);
            txtSoKmDaDi.Text = Convert.ToInt32(dt_.Rows[0]["sokm"].ToString()).ToString("N0");
            // The save button is enabled only after both records loaded; a failed load returns
            // before this.
            btnTraCuu.IsEnabled = true;
            btnTraCuu.BackgroundColor = Color.Green;
            dt_.Dispose();
            dt.Dispose();
            isLoad = true;
        }
        /// <summary>
        /// A string without a comma is parsed with the invariant culture, so "7.25" gives 7.25.
        /// With a comma, both ',' and '.' become the culture separator. If that throws, a plain
        /// current-culture parse is tried, then a swap of ',' and '.'. If all three fail, an
        /// Exception is thrown. A null string returns 0.
        /// </summary>
        private double ConvertToDouble(string s)
        {
            // The culture's decimal separator is used as the decimal mark when a value
            // contains a comma.
            char systemSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            double result=0;
            try
            {
                if (s != null)
                    if (!s.Contains(","))
                        result = double.Parse(s, CultureInfo.InvariantCulture);
                    else
                        result = Convert.ToDouble(s.Replace(".",systemSeparator.ToString()).Replace(",", systemSeparator.ToString()));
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
                        // ';' is a temporary mark so the two separators can trade places, e.g.
                        // "1,5" becomes "1.5".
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
        /// <summary>
        /// Shows or hides the spinner overlay; when showing, RaiseChild brings it above the other
        /// children of abs, including the offline panel.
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
        /// Hides the spinner, adds the offline panel if it is not already a child, and brings it to
        /// the front.
        /// </summary>
        private void Load_MatKetNoi()
        {
            Loading(false);
            if (!abs.Children.Contains(grid_matketnoi))
                abs.Children.Add(grid_matketnoi);
            abs.RaiseChild(grid_matketnoi);
        }
        /// <summary>
        /// Retries the whole load for the same vehicle id.
        /// </summary>
        private async void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
            await LoadAsync(id_phuongtien);
        }
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            // Handlers get the id before it is cleared. Only the plate, serial and odometer fields
            // are reset here; the fuel and monthly fields keep their text until the next load.
            Back.Invoke(id_phuongtien, null);
            id_phuongtien = 0;
            txtBienSo.Text = "";
            txtSoKmDaDi.Text = "0";
            txtSoTem.Text = "";

        }
        

        private void btnHuy_Clicked(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the click handler returns at the first request
            // while the rest runs on.
            HuyAsync();
        }

        private void btnTraCuu_Clicked(object sender, EventArgs e)
        {
            DongY_LuuLaiAsync();
        }

        /// <summary>
        /// The cancel and save buttons with the _xemay suffix lead to the same methods as the car
        /// buttons.
        /// </summary>
        private void btnHuy_xemay_Clicked(object sender, EventArgs e)
        {
            HuyAsync();
        }

        private void btnLuu_xemay_Clicked(object sender, EventArgs e)
        {
            DongY_LuuLaiAsync();
        }
        private void btnSoTem_Clicked(object sender, EventArgs e)
        {
            txtSoTem.Focus();
        }

        private void btnBienSo_Clicked(object sender, EventArgs e)
        {
            txtBienSo.Focus();
        }

        private void btnSoKmDaDi_Clicked(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Checks three entries in turn, odometer, monthly average and fuel, and stops at the first
        /// that fails. It then sends the averages, reschedules every service of the vehicle and
        /// finally sends the odometer. The spinner stays up until it finishes or fails.
        /// </summary>
        private async Task DongY_LuuLaiAsync()
        {
            Loading(true);
            try
            {
                // ',', '.' and the culture's group separator are removed, so the field must hold whole
                // kilometres: "1.5" is read as 15, not rejected.
                soKm_ = Convert.ToInt32(txtSoKmDaDi.Text.Replace(",", "").Replace(".", "").Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "") );
            }
            catch
            {
                // With a language value other than the two shown, no message is raised, but the
                // save still stops.
                if (myvehicles.StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("Chỉ số km/ODO(Đồng hồ công tơ mét) không hợp lệ", null);
                }
                else if (myvehicles.StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("ODO is not valid", null);
                }
                Loading(false);
                return;
            }
            try
            {
                // Parsed with the same separator stripping as the odometer, so "1,500" gives 1500.
                sokmtrungbinh = Convert.ToInt32(txtSoKmTrungBinhDi1Thang_oto.Text.Replace(",", "").Replace(".", "").Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, ""));
            }
            catch
            {
                if (myvehicles.StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("Km trung bình đi /1 tháng không hợp lệ", null);
                }
                else if (myvehicles.StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("Average km traveled / 1 month is not valid", null);
                }
                Loading(false);
                return;
            }
            ThinItem item;
            try
            {
                // The entry is read by ConvertToDouble and scaled to thousandths, with the cast
                // dropping any fraction; "7.25" gives 7250.
                sonhienlieu = (int)(ConvertToDouble(txtNhieuLieuTieuThu_oto.Text) * 1000);
            }
            catch
            {
                if (myvehicles.StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("Số nhiêu liệu tiêu thụ /100km", null);

                }
                else if (myvehicles.StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao.Invoke("Fuel consumption / 100km", null);
                }
                Loading(false);
                return;
            }

            string bienso = txtSoTem.Text;
            // Averages are sent before the services are rescheduled; this request has no retry and
            // its result is not read.
            await App.ThinManager.GetDataAsync("43❖" + id_phuongtien  + "❖" + sokmtrungbinh + "❖" + sonhienlieu);

            // Each row of this result is one service of the vehicle, giving id_loaibaoduong,
            // sokm_ketthuc and id_baoduong.
            item = await App.ThinManager.GetDataAsync("19❖" + id_phuongtien);
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    NetworkAccess current = Connectivity.NetworkAccess;
                }
                item = await App.ThinManager.GetDataAsync("19❖" + id_phuongtien);
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable dt = JsonConvert.DeserializeObject<DataTable>(item.name);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Fetches the service type of the row by its id_loaibaoduong, also with one retry.
                item = await App.ThinManager.GetDataAsync("15❖" + dt.Rows[i]["id_loaibaoduong"].ToString()); 
                if (item.Id == null)
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        NetworkAccess current = Connectivity.NetworkAccess;
                    }
                    item = await App.ThinManager.GetDataAsync("15❖" + dt.Rows[i]["id_loaibaoduong"].ToString());
                    if (item.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable dt_ = JsonConvert.DeserializeObject<DataTable>(item.name);
                // Service dates are counted from the current local time.
                DateTime denngay = DateTime.Now;
                int kyhan = Convert.ToInt32(dt_.Rows[0]["sokm_kyhan"].ToString());
                dt_.Dispose();
                int sokmbatdau = Convert.ToInt32(dt_.Rows[0]["sokm_batdau"].ToString());
                int sokmketthuc = Convert.ToInt32(dt.Rows[i]["sokm_ketthuc"].ToString());
                // Days until the next service assume a 30-day month: e.g. service due at 15,000
                // km, odometer 12,000 km, 500 km a month gives (15000-12000)*30/500 = 180 days.
                // Integer division truncates, and an odometer past the end km gives a negative
                // count and so a date in the past. A monthly average of 0 leaves the date as is.
                if (sokmtrungbinh == 0) continue;
                int  ngayquasokm = (sokmketthuc-soKm_) * 30 / sokmtrungbinh; ;
                DateTime ngaybaoduong = denngay.AddDays(ngayquasokm);
                // The new date is sent as year, month and Date.ToString(). That text follows the
                // current culture and carries a midnight time.
                await App.ThinManager.GetDataAsync("44❖" + dt.Rows[i]["id_baoduong"] + "❖" + ngaybaoduong.Date.Year + "❖" + ngaybaoduong.Date.Month + "❖" + ngaybaoduong.Date.ToString());
            }
            // The odometer is sent only after every service has been rescheduled; an offline
            // failure inside the loop returns before this, leaving some services moved and the
            // odometer unchanged. A failed odometer send shows the offline panel.
            if ((await App.ThinManager.GetDataAsync("17❖" + id_phuongtien + "❖" + soKm_ )).Id == null) { Load_MatKetNoi(); return; }
            // The same ad rule as in the constructor applies after a completed save.
            if (!myvehicles.StaticClasses.Settings.BoQuaQuangCao && !myvehicles.StaticClasses.Settings.IsPro)
                DependencyService.Get<IAdInterstitial>().ShowAd();
            Loading(false);
            // Back2 is raised before the fields are cleared, with a null sender.
            Back2.Invoke(null, null);
            id_phuongtien = 0;
            txtBienSo.Text = "";
            txtSoKmDaDi.Text = "0";
            txtSoTem.Text = "";
        }
        /// <summary>
        /// Discards the edits: it fetches the same two records as LoadAsync, with the same retry
        /// and offline rule, and writes them back into the entries. It then raises Back2 and clears
        /// the plate, serial and odometer as the other exits do. If a fetch fails, the view stays
        /// open with the offline panel shown.
        /// </summary>
        private async Task HuyAsync()
        {
            ThinItem item = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    NetworkAccess current = Connectivity.NetworkAccess;
                }
                item = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable dtpt = JsonConvert.DeserializeObject<DataTable>(item.name);
            txtBienSo.Text = dtpt.Rows[0]["bienso"].ToString();
            // Same thousandths-to-display conversion as in LoadAsync.
            txtNhieuLieuTieuThu_oto.Text = (ConvertToDouble(dtpt.Rows[0]["sonhienlieutieuhao100km"].ToString()) / 1000).ToString();
            txtSoKmTrungBinhDi1Thang_oto.Text = Convert.ToInt32(dtpt.Rows[0]["sokmtrungbinh1thang"].ToString()).ToString("N0");
            txtSoTem.Text = dtpt.Rows[0]["sotemkiemdinh"].ToString();

            item = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    NetworkAccess current = Connectivity.NetworkAccess;
                }
                item = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable dt = JsonConvert.DeserializeObject<DataTable>(item.name);
            txtSoKmDaDi.Text = Convert.ToInt32(dt.Rows[0]["sokm"].ToString()).ToString("N0");
            dt.Dispose();
            btnTraCuu.IsEnabled = true;
            btnTraCuu.BackgroundColor = Color.Green;
            dtpt.Dispose();
            // Back2 is raised only after both records were reloaded.
            Back2.Invoke(null, null);
            id_phuongtien = 0;
            txtBienSo.Text = "";
            txtSoKmDaDi.Text = "0";
            txtSoTem.Text = "";
        }

        private void btnNhieuLieuTieuThu_oto_Clicked(object sender, EventArgs e)
        {
            txtNhieuLieuTieuThu_oto.Focus();
        }

        private void btnSoKmTrungBinhDi1Thang_oto_Clicked(object sender, EventArgs e)
        {
            txtSoKmTrungBinhDi1Thang_oto.Focus();
        }
    }
}
