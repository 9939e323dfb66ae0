/*
 * Lets the owner enter a vehicle's new odometer reading, checks it against the last stored reading
 * and saves it through App.ThinManager. Requests to App.ThinManager are strings made of a numeric
 * prefix and arguments joined by '❖', and their replies carry a JSON DataTable in name. LoadAsync
 * must run first, because it stores the ids and the state code that every later handler reads.
 * After saving, btnDongY_Clicked works out a monthly distance; when that differs from the stored
 * average by more than 15%, it opens a popup whose confirm handler saves the new average and
 * recomputes the days for each maintenance item. Popups, the lost-connection layer and the loading
 * layer share the AbsoluteLayout abs and are added or raised on demand; completed flows end by
 * raising an event chosen by the state code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlTypes;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using myvehicles.Service;
using myvehicles.Structs;
using myvehicles.StaticClasses;
using myvehicles.Classes;
using myvehicles.Models;
using myvehicles.ViewModels;
using System.Collections.ObjectModel;
using Xamarin.Essentials;

namespace myvehicles.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NhapSoKmView : ContentView
    {
        /// <summary>
        /// Screen height and width passed to the constructor; they are stored here only.
        /// </summary>
        private double h;
        private double w;
        /// <summary>
        /// State code set by LoadAsync. 3 routes a finished entry to NhapXong_truockhitaobaoduong,
        /// 4 routes it to NhapXong_truockhicapnhatbaoduong, and any other value raises Back.
        /// </summary>
        private int trangthai;
        // Số km mà chủ xe vừa nhập
        private int _know;
        /// <summary>
        /// Vehicle id. It is appended to every vehicle request, and the completion events pass it
        /// as their sender.
        /// </summary>
        public SqlInt32 id_phuongtien;
        public SqlInt32 id_user;
        public SqlInt32 id_baoduong;
        /// <summary>
        /// Raised with the state code as sender, so the listener has to cast sender back to int to
        /// know where to return.
        /// </summary>
        public event EventHandler Back;
        public event EventHandler Back2;
        public event EventHandler Back3;
        /// <summary>
        /// The sender is the localized "Success!" string, not this view.
        /// </summary>
        public event EventHandler ThongBao_ThanhCong;  // Thong báo thành công lên màn hình cấp cao hơn
        public event EventHandler NhapXong_truockhitaobaoduong;  // Số km đã nhập xong
        public event EventHandler NhapXong_truockhicapnhatbaoduong;  // Số km đã nhập xong
        private string ngonngu = "_vi";
        IAudioPlayerService _audioPlayer;
        private ObservableCollection<Combobox_ChiTietPhuongTien> model;
        /// <summary>
        /// Guards txtSokmTB_popup_TextChanged. Code sets it to false before it writes the popup
        /// text itself, so a write from code is not reformatted and does not re-enter the handler.
        /// </summary>
        private bool isThayDoiSokmTB_popup = false;
        /// <summary>
        /// The overlays are declared in XAML inside abs and are taken out here, so they appear only
        /// when a handler adds them back. Removing them first is also what lets Load_MatKetNoi's
        /// Contains check work.
        /// </summary>
        public NhapSoKmView(double h, double w)
        {
            this.InitializeComponent();
            abs.Children.Remove(gridCombobox);
            abs.Children.Remove(absPopup);
            abs.Children.Remove(absPopup_thongbao);
            abs.Children.Remove(grid_matketnoi);
            this.h = h;
            this.w = w;
            // Every label and entry uses the shared font size, and buttons use 90% of it; for
            // example, a size of 20 gives 18 on buttons.
            double f = Settings.fonsize;
            lbThongTinChung.FontSize = f;
            lbThongTinChung_2.FontSize = f;
            lbThoiGian.FontSize = f;
            lbSoKmNhapMoi.FontSize = f;
            txtSoKmNhapMoi.FontSize = f;
            dteThoiGian.FontSize = f;
            btnTraCuu.FontSize = f * 0.9;
            btnHuy.FontSize = f * 0.9;
            lbPopup.FontSize = f;
            btnHuy_popup.FontSize = f;
            btnDongY_popup.FontSize = f;

            //Get instance of the audio service implementation from dependency service
            _audioPlayer = DependencyService.Get<IAudioPlayerService>();

            // This is the top-row default. Only the iOS notch phone, Android phone and Android
            // tablet branches below replace it; in the iOS non-notch phone and iOS tablet branches
            // only the combobox row changes.
            row_trencung.Height = new GridLength(10);

            // Column Iphone khong phai thiet bi tablet
            if (Device.Idiom == TargetIdiom.Phone)
            {
                // Thiết bị là điện thoại
                // Hệ điều hành thiết bị là iOS
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Màn hình thuộc dạng Notch
                    if (Settings.h_myvehicles >= 812)
                    {
                        // Chiều cao Notch khi tính theo độ phân giải của màn hình
                        // Chiều cao Notch khi thiết kế trên điện thoại iPhone X, Xs
                        row_trencung.Height = new GridLength(40);  // = 20 + 20
                        // A logical screen height of 812 or more is treated as a notched iPhone,
                        // and both rows get 40. Shorter iPhones keep the top row at 10 and set the
                        // combobox row to 20.
                        row_gridCombobox.Height = new GridLength(40);  // = 20 + 20
                    }
                    // Màn hình không thuộc dạng Notch
                    else
                    {
                        // Chiều cao Notch khi tính theo độ phân giải của màn hình
                        row_gridCombobox.Height = new GridLength(20);
                    }
                }
                // Hệ điều hành thiết bị là Android
                else
                {
                    // On Android the reported notch height is added to a 10 base; for example, a
                    // notch of 24 gives rows of 34.
                    row_trencung.Height = new GridLength(10 + Settings.Height_Notch);
                    row_gridCombobox.Height = new GridLength(10 + Settings.Height_Notch);
                }
            }
            else
            // Column thiết bị là tablet
            {
                // Hệ điều hành thiết bị là iOS
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Chiều cao Notch khi tính theo độ phân giải của màn hình                    
                    row_gridCombobox.Height = new GridLength(20);
                }
                else
                {
                    // Chiều cao Notch khi tính theo độ phân giải của màn hình
                    if (Settings.Height_Notch <= 0)
                    {
                        // On Android tablets a notch of zero or less uses a base of 20 instead of
                        // 10, so a notch of 0 gives 20.
                        row_trencung.Height = new GridLength(20 + Settings.Height_Notch);
                        row_gridCombobox.Height = new GridLength(20 + Settings.Height_Notch);
                    }
                    else
                    {
                        row_trencung.Height = new GridLength(10 + Settings.Height_Notch);
                        row_gridCombobox.Height = new GridLength(10 + Settings.Height_Notch);
                    }
                }
            }
            // Admob
            if (!Settings.BoQuaQuangCao && !Settings.IsPro)
            {
                // The interstitial ad is shown once per construction, only when ads are not
                // skipped and the user is not Pro.
                var advInterstitial = DependencyService.Get<IAdInterstitial>();
                advInterstitial.ShowAd();
            }
            // The same two flags decide the banner: when either is set, the row shrinks to 10 and
            // the banner is hidden; otherwise the row is 60 high and gets its ad unit id.
            if (Settings.BoQuaQuangCao || Settings.IsPro)
            {
                row_admob_banner.Height = new GridLength(10);
                this.admob_banner.IsVisible = false;
            }
            else
            {
                this.admob_banner.AdUnitId = Admob_id.id_banner;
                row_admob_banner.Height = new GridLength(60);
            }
        }
        // Gọi khi mở lại
        public async Task LoadAsync(SqlInt32 id, SqlInt32 id_user, int tt, SqlInt32 id_baoduong)
        {
            // The ids and the state are stored before loading, so the retry button and every later
            // handler reuse the values from this call. LoadData receives them in a different
            // argument order.
            this.id_phuongtien = id;
            this.id_user = id_user;
            this.trangthai = tt;
            this.id_baoduong = id_baoduong;
            await LoadData(id_baoduong, tt, id, id_user);
        }
        public void Loading(bool _tt)
        {
            if (_tt)
            {
                // RaiseChild puts the loading grid above any overlay already in abs, so it covers
                // the screen while a request runs.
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
        private void Load_MatKetNoi()
        {
            // The spinner is stopped first, because this is reached in the middle of a request
            // flow that turned it on.
            Loading(false);
            // The layer is added only when it is absent, so repeated failures do not add it twice;
            // RaiseChild then brings it to the front in either case.
            if (!abs.Children.Contains(grid_matketnoi))
            {
                abs.Children.Add(grid_matketnoi);
            }
            abs.RaiseChild(grid_matketnoi);
        }
        private async void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
            // Retrying loads the screen again with the same ids and state.
            LoadAsync(id_phuongtien, id_user, trangthai, id_baoduong);
        }
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            // When leaving by the back button, states 3 and 4 are reported as 2, so the listener
            // receives 2 instead of the maintenance states.
            if (trangthai == 3 || trangthai == 4)
            {
                trangthai = 2;
            }
            Back(trangthai, null);
        }
        // Nhập km mới
        private void btnSoKmNhapMoi_Clicked(object sender, EventArgs e)
        {
            // Tapping the label area moves focus to the entry only if it does not already have
            // focus.
            if (!txtSoKmNhapMoi.IsFocused)
            {
                this.txtSoKmNhapMoi.Focus();
            }
        }
        private void txtSoKmNhapMoi_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Strips ',' and '.' so any group separator is removed, then formats with N0. For
                // example, "12345" becomes "12,345" under a culture that groups with commas.
                // Writing the formatted text back raises TextChanged again, but the second pass
                // yields the same string.
                txtSoKmNhapMoi.Text = Convert.ToUInt32(txtSoKmNhapMoi.Text.Trim().Replace(",", "").Replace(".", "")).ToString("N0");
            }
            catch
            {
                // Empty, negative, non-numeric or over-UInt32 input throws here, so the field
                // falls back to "0".
                txtSoKmNhapMoi.Text = "0";
            }
        }
        // Update số km nhập mới
        private async void btnDongY_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The spinner stays on until a branch below turns it off: a message popup, the
                // lost-connection layer, the catch, or the final call after a completed flow.
                Loading(true);
                txtSoKmNhapMoi.Text = txtSoKmNhapMoi.Text.TrimEnd().TrimStart();
                // The reading is checked only when digits remain after separators are removed;
                // otherwise the "Invalid KM" message is shown.
                if (txtSoKmNhapMoi.Text.Trim().Replace(",", "").Replace(".", "").Length > 0)
                {
                    // Kiểm tra số km nhập có lơn hơn số km đã nhập trước đó hay không
                    int sokmnhap = Convert.ToInt32(txtSoKmNhapMoi.Text.Trim().Replace(",", "").Replace(".", ""));
                    #region Tìm sokm lớn nhất đã nhập trước đó
                    // Each request in this flow is tried twice when the reply has a null Id. If
                    // the second try also fails, the lost-connection layer is shown and the
                    // handler returns without going on.
                    ThinItem thinItem = await App.ThinManager.GetDataAsync("10❖" + this.id_phuongtien);
                    if (thinItem.Id == null)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            bool checkInternetStatus = Connectivity.NetworkAccess == NetworkAccess.Internet;
                        }
                        thinItem = await App.ThinManager.GetDataAsync("10❖" + this.id_phuongtien);
                        if (thinItem.Id == null)
                        {
                            Load_MatKetNoi();
                            return;
                        }
                    }
                    // The prefix-10 reply holds at least one row with a "sokm" column, and its
                    // first row is taken as the last stored reading. With no rows, the indexer
                    // throws and the catch shows the invalid-distance message.
                    DataTable dt = JsonConvert.DeserializeObject<DataTable>(thinItem.name);
                    int sokm = Convert.ToInt32(dt.Rows[0]["sokm"].ToString());
                    // A reading lower than the stored one is rejected; an equal reading is
                    // accepted.
                    if (sokmnhap < sokm)
                    {
                        Loading(false);
                        if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                        {
                            lbPopup_thongbao.Text = "Số km bạn đang nhập nhỏ hơn số km đã nhập trước đó";
                        }
                        else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                        {
                            lbPopup_thongbao.Text = "The number of kilometers you are entering is smaller than the number of kilometers previously entered";
                        }

                        // The message overlay is added here and removed again by
                        // btnDongY_popup_thongbao_Clicked.
                        abs.Children.Add(absPopup_thongbao);
                        return;
                    }
                    #endregion
                    // Kept for btnDongY_popup_Clicked, which computes the days to each maintenance
                    // item from this reading.
                    _know = sokmnhap;
                    // This sends the accepted reading for storage before the vehicle data is read
                    // back; a save that still has no Id after its retry shows the lost-connection
                    // layer.
                    thinItem = await App.ThinManager.GetDataAsync("17❖" + this.id_phuongtien + "❖" + sokmnhap);
                    if (thinItem.Id == null)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            bool checkInternetStatus = Connectivity.NetworkAccess == NetworkAccess.Internet;
                        }
                        thinItem = await App.ThinManager.GetDataAsync("17❖" + this.id_phuongtien + "❖" + sokmnhap);
                        if (thinItem.Id == null)
                        {
                            Load_MatKetNoi();
                            return;
                        }
                    }
                    #region Thay đổi Km - Vào danh sách tình trạng (tablesokm) + Update vào danh sách phương tiện (table phuongtien)
                    // The vehicle data is read again after the save, so it reflects the new
                    // reading.
                    thinItem = await App.ThinManager.GetDataAsync("10❖" + this.id_phuongtien);
                    if (thinItem.Id == null)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            bool checkInternetStatus = Connectivity.NetworkAccess == NetworkAccess.Internet;
                        }
                        thinItem = await App.ThinManager.GetDataAsync("10❖" + this.id_phuongtien);
                        if (thinItem.Id == null)
                        {
                            Load_MatKetNoi();
                            return;
                        }
                    }
                    DataTable dtls = JsonConvert.DeserializeObject<DataTable>(thinItem.name);
                    DateTime date = Convert.ToDateTime(dtls.Rows[0]["date"].ToString());
                    int km = Convert.ToInt32(dtls.Rows[0]["sokm"].ToString());

                    // The prefix-11 reply supplies "sokmtrungbinh1thang", the stored monthly
                    // average used in the 15% comparison below.
                    thinItem = await App.ThinManager.GetDataAsync("11❖" + this.id_phuongtien);
                    if (thinItem.Id == null)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            bool checkInternetStatus = Connectivity.NetworkAccess == NetworkAccess.Internet;
                        }
                        thinItem = await App.ThinManager.GetDataAsync("11❖" + this.id_phuongtien);
                        if (thinItem.Id == null)
                        {
                            Load_MatKetNoi();
                            return;
                        }
                    }
                    DataTable dtpt = JsonConvert.DeserializeObject<DataTable>(thinItem.name);
                    // The success event, like every message here, is set only for "TiengViet" or
                    // "TiengAnh". Any other language setting raises no success event and leaves
                    // the labels unchanged.
                    if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    {
                        ThongBao_ThanhCong("Thành công!", null);
                    }
                    else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    {
                        ThongBao_ThanhCong("Success!", null);
                    }
                    // The shown distance is updated locally from the accepted value instead of
                    // from a server reply.
                    lbSokm.Text = sokmnhap.ToString("N0") + "(km)";
                    _audioPlayer.Play("tiengxeno.mp3");

                    // The prefix-12 reply supplies a "sokm" and "date" pair that serves as the
                    // earlier point for the monthly average.
                    thinItem = await App.ThinManager.GetDataAsync("12❖" + this.id_phuongtien);
                    if (thinItem.Id == null)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            bool checkInternetStatus = Connectivity.NetworkAccess == NetworkAccess.Internet;
                        }
                        thinItem = await App.ThinManager.GetDataAsync("12❖" + this.id_phuongtien);
                        if (thinItem.Id == null)
                        {
                            Load_MatKetNoi();
                            return;
                        }
                    }
                    // When this reply has no rows, or its reading is less than a day old, no monthly
                    // average can be derived, so the flow skips the prompt and goes straight to the
                    // next screen.
                    DataTable dtsk = JsonConvert.DeserializeObject<DataTable>(thinItem.name);
                    if (dtsk.Rows.Count > 0 && DateTime.Now.Subtract(Convert.ToDateTime(dtsk.Rows[0]["date"].ToString())).Days > 0)
                    {
                        // Tính số km trên 1 tháng
                        #region Tính số km trên 1 tháng
                        int sokm_cu = Convert.ToInt32(dtsk.Rows[0]["sokm"].ToString());
                        DateTime date_sokm_cu = Convert.ToDateTime(dtsk.Rows[0]["date"].ToString());

                        DateTime t = DateTime.Now;
                        // Scales the distance since the earlier reading to 30 days, using integer
                        // division. For example, 12,000 now, 10,500 earlier and 45 days give 30 *
                        // 1,500 / 45 = 1,000. With a stored average of 800 the bounds are 920 and
                        // 680, so 1,000 opens the prompt. The check above guarantees at least one
                        // day, so the divisor is never zero.
                        int sokm_tb = (30 * (sokmnhap - sokm_cu)) / (t.Subtract(date_sokm_cu)).Days;

                        // Km trung bình thay đổi hơn 15% thì mới thông báo để hỏi chủ xe có cập nhật lại số km trung bình trên 1 tháng hay không?
                        if (sokm_tb > Convert.ToInt32(dtpt.Rows[0]["sokmtrungbinh1thang"]) * 1.15 || sokm_tb < Convert.ToInt32(dtpt.Rows[0]["sokmtrungbinh1thang"]) * 0.85)
                        {
                            // The flag is turned off while the popup text is written, so the
                            // "(km)" suffix survives. It is turned back on afterwards, so later
                            // user edits are reformatted.
                            isThayDoiSokmTB_popup = false;
                            if(Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                            {
                                lbPopup.Text = "Bạn có muốn cập nhật số km trung bình/1 tháng là:";
                                txtSokmTB_popup.Text = sokm_tb.ToString("N0") + "(km)";
                            }
                            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                            {
                                lbPopup.Text = "Would you like to update your average number of km/one month as:";
                                txtSokmTB_popup.Text = sokm_tb.ToString("N0") + "(km)";
                            }
                            // When the prompt is shown, no event is raised here; the popup's
                            // confirm or cancel button finishes the flow.
                            abs.Children.Add(absPopup);
                            absPopup.IsVisible = true;
                            isThayDoiSokmTB_popup = true;

                        }
                        // Km trung bình thay đổi nhỏ hơn 15% , 
                        else
                        {
                            // Nếu tạo bảo dưỡng
                            if (trangthai == 3)
                            {
                                // Within the 15% band, the stored average is kept and control
                                // passes on according to the state code.
                                NhapXong_truockhitaobaoduong(this.id_phuongtien, null);
                            }
                            // Nếu cập nhật bảo dưỡng - quay lại
                            else if (trangthai == 4)
                            {
                                NhapXong_truockhicapnhatbaoduong(this.id_phuongtien, null);
                            }
                            // Còn lại thì quay lại
                            else
                            {
                                Back(trangthai, null);
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // Nếu tạo bảo dưỡng
                        if (trangthai == 3)
                        {
                            NhapXong_truockhitaobaoduong(this.id_phuongtien, null);
                        }
                        // Nếu cập nhật bảo dưỡng - quay lại
                        else if (trangthai == 4)
                        {
                            NhapXong_truockhicapnhatbaoduong(this.id_phuongtien, null);
                        }
                        // Còn lại thì quay lại
                        else
                        {
                            Back(trangthai, null);
                        }
                    }
                    // The tables are disposed only on this completed path; the early returns leave
                    // them to the garbage collector.
                    dtpt.Dispose();
                    dtls.Dispose();
                    dt.Dispose();
                    #endregion
                }
                else
                {
                    // Reached when only separators or spaces remained in the entry.
                    Loading(false);
                    if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    {
                        lbPopup_thongbao.Text = "Nhập lại số km";
                    }
                    else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    {
                        lbPopup_thongbao.Text = "Invalid KM";
                    }
                    abs.Children.Add(absPopup_thongbao);
                    return;
                }
            }
            catch
            {
                // Any exception from parsing, a missing row or column, or a failed conversion ends
                // here, and the user sees the invalid-distance message.
                Loading(false);
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Nhập lại số km";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Invalid kilometers";
                }
                abs.Children.Add(absPopup_thongbao);
                return;
            }
            // Turns the spinner off after a completed flow, including when the average prompt is
            // left open.
            Loading(false);
        }
        private void btnHuy_Clicked(object sender, EventArgs e)
        {
            // Setting "0" passes through txtSoKmNhapMoi_TextChanged unchanged.
            this.txtSoKmNhapMoi.Text = "0";
        }
        private async void btnChonXe_Clicked(object sender, EventArgs e)
        {
            await LoadComboboxAsync();
        }
        private void btnHuy_popup_Clicked(object sender, EventArgs e)
        {
            // Cancelling hides the prompt without saving the proposed average and then continues
            // exactly as if no prompt had been needed.
            lbPopup.Text = "";
            txtSokmTB_popup.Text = "";
            // The popup is hidden rather than removed from abs.
            absPopup.IsVisible = false;

            // Nếu tạo bảo dưỡng
            if (trangthai == 3)
            {
                NhapXong_truockhitaobaoduong(this.id_phuongtien, null);
            }
            // Nếu cập nhật bảo dưỡng - quay lại
            else if (trangthai == 4)
            {
                NhapXong_truockhicapnhatbaoduong(this.id_phuongtien, null);
            }
            // Còn lại thì quay lại
            else
            {
                Back(trangthai, null);
            }
        }
        private async void btnDongY_popup_Clicked(object sender, EventArgs e)
        {
            #region Update Km trung bình vào danh sách phương tiện (table phuongtien)
            // Sends the average from the popup text. Separators and the "(km)" suffix are stripped
            // first because the text may be in either the N0 form or the suffixed form.
            // Non-numeric text throws here, and this handler has no catch.
            ThinItem thinItem = await App.ThinManager.GetDataAsync("18❖" + this.id_phuongtien + "❖" + Convert.ToInt32(txtSokmTB_popup.Text.Replace(",", "").Replace(".", "").Replace("(km)","")));
            if (thinItem.Id == null)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    bool checkInternetStatus = Connectivity.NetworkAccess == NetworkAccess.Internet;
                }
                thinItem = await App.ThinManager.GetDataAsync("18❖" + this.id_phuongtien + "❖" + Convert.ToInt32(txtSokmTB_popup.Text.Replace(",", "").Replace(".", "").Replace("(km)", "")));
                if (thinItem.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            // The prefix-18 reply must contain "sokmtrungbinh1thang", because the loop below
            // divides by the average it returns rather than by the value typed in the popup.
            DataTable dtpt = JsonConvert.DeserializeObject<DataTable>(thinItem.name);
            #endregion
            #region Update số ngày cách nhau giữa các lần bảo dưỡng
            // 1. Lấy danh sách bảo dưỡng của phương tiện
            thinItem = await App.ThinManager.GetDataAsync("19❖" + this.id_phuongtien);
            // The prefix-19 reply lists the vehicle's maintenance rows. An empty list skips the
            // loop and goes straight to closing the popup.
            if (thinItem.Id == null)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    bool checkInternetStatus = Connectivity.NetworkAccess == NetworkAccess.Internet;
                }
                thinItem = await App.ThinManager.GetDataAsync("19❖" + this.id_phuongtien);
                if (thinItem.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable dtbd = JsonConvert.DeserializeObject<DataTable>(thinItem.name);
            // The items are processed one at a time with awaited requests. A connection failure
            // part way through returns, so items already updated stay updated.
            for (int i = 0; i < dtbd.Rows.Count; i++)
            {
                // 2. Lấy thông tin loại bảo dưỡng tương ứng
                thinItem = await App.ThinManager.GetDataAsync("15❖" + Convert.ToInt32(dtbd.Rows[i]["id_loaibaoduong"].ToString()));
                // The prefix-15 request is made once per row, keyed by that row's id_loaibaoduong.
                if (thinItem.Id == null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        bool checkInternetStatus = Connectivity.NetworkAccess == NetworkAccess.Internet;
                    }
                    thinItem = await App.ThinManager.GetDataAsync("15❖" + Convert.ToInt32(dtbd.Rows[i]["id_loaibaoduong"].ToString()));
                    if (thinItem.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable dtlbd = JsonConvert.DeserializeObject<DataTable>(thinItem.name);
                DateTime date_hientai = DateTime.Now;
                int sokm_kyhan = Convert.ToInt32(dtlbd.Rows[0]["sokm_kyhan"].ToString());
                dtlbd.Dispose();
                // A missing start distance is read as 0. A missing end distance below is also 0,
                // which produces a negative day count.
                int sokm_batdau = (dtbd.Rows[i]["sokm_batdau"] == DBNull.Value) ? 0 : Convert.ToInt32(dtbd.Rows[i]["sokm_batdau"]);

                // 3. Tìm số ngày đến lần bảo dưỡng tiếp theo
                // 30 là số ngày trung bình 1 tháng
                int sokm_ketthuc = (dtbd.Rows[i]["sokm_ketthuc"] == DBNull.Value) ? 0 : Convert.ToInt32(dtbd.Rows[i]["sokm_ketthuc"]);
                // This is the number of days until the item's end distance, at the saved monthly
                // average. For example, sokm_ketthuc 15,000, _know 12,000 and an average of 1,000
                // give 3,000 * 30 / 1,000 = 90 days. The result is negative when the reading has
                // already passed sokm_ketthuc. _know is set only in btnDongY_Clicked, so this
                // relies on that handler having run first. An average of 0 leaves the item as it is.
                if (Convert.ToInt32(dtpt.Rows[0]["sokmtrungbinh1thang"].ToString()) == 0) continue;
                // Integer division truncates toward zero; for example, 1,000 km remaining at an
                // average of 700 gives 30,000 / 700 = 42 days.
                int songaycachnhau = ((sokm_ketthuc - this._know) * 30) / Convert.ToInt32(dtpt.Rows[0]["sokmtrungbinh1thang"].ToString());
                date_hientai.AddDays(songaycachnhau);

                // 4. Update số ngày cách nhau giữa các lần bảo dưỡng
                thinItem = await App.ThinManager.GetDataAsync("20❖" + Convert.ToInt32(dtbd.Rows[i]["id_baoduong"].ToString()) + "❖" + songaycachnhau);
                if (thinItem.Id == null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        bool checkInternetStatus = Connectivity.NetworkAccess == NetworkAccess.Internet;
                    }
                    thinItem = await App.ThinManager.GetDataAsync("20❖" + Convert.ToInt32(dtbd.Rows[i]["id_baoduong"].ToString()) + "❖" + songaycachnhau);
                    if (thinItem.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
            }
            #endregion
            // After every item has been sent, the popup is cleared and hidden, and control passes
            // on according to the state code, as in the cancel path.
            lbPopup.Text = "";
            txtSokmTB_popup.Text = "";
            absPopup.IsVisible = false;

            // Nếu tạo bảo dưỡng
            if (trangthai == 3)
            {
                NhapXong_truockhitaobaoduong(this.id_phuongtien, null);
            }
            // Nếu cập nhật bảo dưỡng - quay lại
            else if (trangthai == 4)
            {
                NhapXong_truockhicapnhatbaoduong(this.id_phuongtien, null);
            }
            // Còn lại thì quay lại
            else
            {
                Back(trangthai, null);
            }
            dtpt.Dispose();
        }
        private void btnDongY_popup_thongbao_Clicked(object sender, EventArgs e)
        {
            // The overlay is removed rather than hidden, so the next message can add it to abs
            // again.
            lbPopup_thongbao.Text = "";
            abs.Children.Remove(absPopup_thongbao);
        }
        private void txtSokmTB_popup_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text written from code while the flag is off returns here untouched; this is how the
            // initial "N0(km)" text keeps its suffix.
            if (!isThayDoiSokmTB_popup)
            {
                return;
            }
            else
            {
                // The flag is turned off while the formatted text is written back, so the
                // TextChanged raised by that write returns at once.
                isThayDoiSokmTB_popup = false;
                try
                {
                    txtSokmTB_popup.Text = Convert.ToUInt32(txtSokmTB_popup.Text.Trim().Replace(",", "").Replace(".", "").Replace("(km)", "")).ToString("N0");
                }
                catch
                {
                    // The "(km)" suffix is stripped before parsing, so the first user edit of the
                    // suffixed text parses and drops the suffix. Unparseable input becomes "0".
                    txtSokmTB_popup.Text = "0";
                }
                isThayDoiSokmTB_popup = true;
            }
        }
    }
}
