/*
 * Maintenance-record view: the constructor sizes fonts, grid rows and columns from shared settings
 * and hides four overlays, and the handlers below react to edits of the two odometer entries and
 * the two date pickers. Once isLoaded is set, an edit shows btnSuaDoi instead of btnHoanThanh and
 * sets isSuaChua_KetThuc, unless btnTaoMoi is showing. Both date handlers need a maintenance type
 * to be chosen and the earlier date to come strictly first. With trangThai 1, the earlier-date
 * handler fetches the type's km interval through App.ThinManager and derives both readings and the
 * next date from _know and _sokmtb.
 */
using Newtonsoft.Json;
using myvehicles.Models;
using myvehicles.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlTypes;
using Xamarin.Forms;

namespace myvehicles.CustomViews
{
    public partial class BaoDuongView : ContentView
    {
        /// <summary>
        /// Both date handlers compare a picker with this value to tell whether the date really
        /// changed.
        /// </summary>
        private DateTime date_chuathaydoi;
        private double h, w;
        private bool isSuaChua_KetThuc;
        private int trangThai;
        /// <summary>
        /// _know is the current reading; _sokmtb is km per 30 days, so per-day figures divide it by
        /// 30.
        /// </summary>
        private int _sokmtb, _know;
        /// <summary>
        /// While false, every edit handler returns at once, so filling the fields does not count as
        /// a user edit.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Zero means no maintenance type is chosen; both date handlers then show a notice and
        /// stop.
        /// </summary>
        private int id_loaibaoduong;
        private int sokm_kyhan;
        private DateTime N2;
        /// <summary>
        /// id_baoDuong and id_phuongtien form the reload key "id_baoDuong;id_phuongtien", and
        /// id_phuongtien is also the sender of Back.
        /// </summary>
        SqlInt32 id_user, id_baoDuong, id_phuongtien;
        private bool isDcChonLoaiBaoDuong = false;
        private ObservableCollection<MyComboBoxViewModel> model;
        public event EventHandler Back, Luu, LoaiTin, ChuaCoThongTinDangKiem, DaCoThongTinDangKiem,
                                   DongY, Reset, KhongHopLe, ThongBao;
        private string ngonNgu = "_vi";
        public BaoDuongView(double h, double w)
        {
            InitializeComponent();
            // These overlays stay out of the layout until needed; later code re-adds them only
            // after a Contains check, so none is added twice.
            abs.Children.Remove(gridCombobox);
            abs.Children.Remove(grid_matketnoi);
            abs.Children.Remove(absPopup_thongbao);
            abs.Children.Remove(absPopup);
            this.h = h;
            this.w = w;
            double fontsize = StaticClasses.Settings.fonsize;

            lbThongTinXe.FontSize = fontsize;
            lbLoaiTin.FontSize = fontsize;
            lbThoiGianTruoc.FontSize = fontsize;
            lbThoiGianSau.FontSize = fontsize;
            lbSoKmTruoc.FontSize = fontsize;
            lbSoKmSau.FontSize = fontsize;
            txtSoKmTruoc.FontSize = fontsize;
            txtSoKmSau.FontSize = fontsize;
            dteThoiGianSau.FontSize = fontsize;
            dteThoiGianTruoc.FontSize = fontsize;
            txtSoKmTB.FontSize = fontsize;
            // Section titles, the average and the note use 70% of the base size, e.g. 16 gives
            // 11.2.
            lbTieuDeLanTruoc.FontSize = fontsize * 0.7;
            lbTieuDeLanSau.FontSize = fontsize * 0.7;
            lbSoKmTB.FontSize = fontsize * 0.7;
            lbGhiChu.FontSize = fontsize * 0.7;

            lbPopup1.FontSize = fontsize;
            lbPopup2.FontSize = fontsize;
            lbtenbaoduong_popup.FontSize = fontsize * 1.2;
            btnHuy_popup.FontSize = fontsize;
            btnDongY_popup.FontSize = fontsize;
            dteThoiGianDuKien_popup.FontSize = fontsize;
            txtSoODODuKien_popup.FontSize = fontsize;
            // Top row defaults to 10 and is raised below by idiom and platform.
            row_trencung.Height = 10;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // iOS phones with a height of at least 812 get 40 for both top rows; shorter
                    // ones get 20 for the combobox row only.
                    if (StaticClasses.Settings.h_myvehicles >= 812)
                    {
                        row_trencung.Height = 40;
                        row_gridCombobox.Height = 40;
                    }  
                    else row_gridCombobox.Height = 20;
                }    
                else
                {
                    // Android phones add the notch height to a base of 10.
                    row_trencung.Height = 10 + StaticClasses.Settings.Height_Notch;
                    row_gridCombobox.Height = 10 + StaticClasses.Settings.Height_Notch;
                }   
            }
            else
            {
                if (Device.RuntimePlatform == Device.iOS)
                    row_gridCombobox.Height = 20;
                else
                {
                    // Other tablets use a base of 20 when there is no notch and 10 otherwise, e.g.
                    // a notch of 24 gives 34.
                    if (StaticClasses.Settings.Height_Notch <= 0)
                    {
                        row_trencung.Height = 20 + StaticClasses.Settings.Height_Notch;
                        row_gridCombobox.Height = 20 + StaticClasses.Settings.Height_Notch;
                    }  
                    else
                    {
                        row_trencung.Height = 10 + StaticClasses.Settings.Height_Notch;
                        row_gridCombobox.Height = 10 + StaticClasses.Settings.Height_Notch;
                    }      
                }

            }
            row_duoicung.Height = 68;
            // Both button columns scale with the font, e.g. 16 gives 128.
            col_suadoi.Width = fontsize * 8;
            col_hoanthanh.Width = fontsize * 8;

            btnHoanThanh.FontSize = fontsize;
            btnSuaDoi.FontSize = fontsize;
            btnTaoMoi.FontSize = fontsize;
            // An interstitial ad is shown on each construction unless ads are skipped or the app
            // is Pro.
            if (!StaticClasses.Settings.BoQuaQuangCao && !StaticClasses.Settings.IsPro) DependencyService.Get<IAdInterstitial>().ShowAd();
        }
        /// <summary>
        /// True shows the spinner and raises it above the other children of abs; false stops and
        /// hides it.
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
        /// Hides the spinner first, re-adds the connection-lost grid if it was removed, and raises
        /// it to the top.
        /// </summary>
        private void Load_MatKetNoi()
        {
            Loading(false);
            grid_matketnoi.IsVisible = true;
            if (!abs.Children.Contains(grid_matketnoi)) abs.Children.Add(grid_matketnoi);
            abs.RaiseChild(grid_matketnoi);
        }
        private async void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
            // Retries the whole load with the same record key and the current user id from
            // settings.
            await LoadAsync(id_baoDuong + ";" + id_phuongtien, StaticClasses.Settings.id_user_myvehicles);
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            // id_phuongtien is passed as the sender, not this view.
            Back.Invoke(id_phuongtien, null);
        }
        private void txtSoKmTruoc_TextChanged(object sender, EventArgs e)
        {
            if (!isLoaded) return;
            // Only an existing record (btnTaoMoi hidden) is switched to the save-changes state.
            if (!(btnTaoMoi.IsVisible))
            {
                btnSuaDoi.IsVisible = true;
                btnHoanThanh.IsVisible = false;
                isSuaChua_KetThuc = true;
            }
            try
            {
                // Strips both separators and reformats with N0, so "12.345" and "12,345" both
                // parse as 12345; empty, non-numeric or out-of-range text makes Convert throw and
                // the field becomes "0".
                txtSoKmTruoc.Text = Convert.ToInt32(txtSoKmTruoc.Text.Trim().Replace(",", "").Replace(".", "")).ToString("N0");
            }
            catch
            {
                txtSoKmTruoc.Text = "0";
            }
        }
        private void txtSoKmSau_TextChanged(object sender, EventArgs e)
        {
            if (!isLoaded) return;
            if (!(btnTaoMoi.IsVisible))
            {
                btnSuaDoi.IsVisible = true;
                btnHoanThanh.IsVisible = false;
                isSuaChua_KetThuc = true;
            }
            try
            {
                // Same normalisation as the previous-reading entry.
                txtSoKmSau.Text = Convert.ToInt32(txtSoKmSau.Text.Trim().Replace(",", "").Replace(".", "")).ToString("N0");
            }
            catch
            {
                txtSoKmSau.Text = "0";
            }
        }

        private async void btnLoaiBaoDuong_Clicked(object sender, EventArgs e)
        {
            await LoadComboboxAsync();
        }

        private async void dteThoiGianTruoc_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isLoaded) return;

            // Text is set only for the two known languages; any other language keeps the popup's
            // previous text.
            if (id_loaibaoduong == 0)
            {
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "Chưa chọn loại bảo trì, bảo dưỡng.\nVui lòng lựa chọn để thực hiện thao tác";
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "No maintenance type has been selected.\nPlease select to perform operation";
                if (!abs.Children.Contains(absPopup_thongbao)) abs.Children.Add(absPopup_thongbao);
                return;
            }
            // A changed date on an existing record switches to the save-changes state even if the
            // check below then rejects it.
            if (dteThoiGianTruoc.Date != date_chuathaydoi && !btnTaoMoi.IsVisible)
            {
                btnSuaDoi.IsVisible = true;
                btnHoanThanh.IsVisible = false;
                isSuaChua_KetThuc = true;
            }
            // Equal dates are rejected too; the early return skips the estimate until the order is
            // valid.
            if (dteThoiGianTruoc.Date >= dteThoiGianSau.Date)
            {
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "Thời gian lần trước phải nhỏ hơn thời gian lần tiếp";
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "Previous date must be smaller than next date";
                if (!abs.Children.Contains(absPopup_thongbao)) abs.Children.Add(absPopup_thongbao);
                vienThoiGianTruoc.BorderColor = Color.Red;
                vienThoiGianSau.BorderColor = Color.Red;
                dteThoiGianTruoc.TextColor = Color.Red;
                dteThoiGianSau.TextColor = Color.Red;
                return;
            }
            else
            {
                // A valid order restores the default border and text colours.
                vienThoiGianTruoc.BorderColor = Color.FromHex("#bbbbbb");
                vienThoiGianSau.BorderColor = Color.FromHex("#bbbbbb");
                dteThoiGianTruoc.TextColor = Color.Black;
                dteThoiGianSau.TextColor = Color.Black;
            }    
            // imgBanTay is made visible before the await, so this estimate runs at most once while
            // trangThai is 1.
            if(trangThai == 1 && !imgBanTay.IsVisible)
            {
                imgBanTay.IsVisible = true;
                // One retry is made; if both replies have no Id, the connection-lost overlay is
                // shown.
                ThinItem item = await App.ThinManager.GetDataAsync("15❖" + id_loaibaoduong);
                if (item.Id == null)
                {
                    item = await App.ThinManager.GetDataAsync("15❖" + id_loaibaoduong);
                    if (item.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable dt = JsonConvert.DeserializeObject<DataTable>(item.name);
                int t1, sk;
                DateTime d_hientai = DateTime.Now;
                // The first row's sokm_kyhan is the km interval for the chosen type.
                sk = Convert.ToInt32(dt.Rows[0]["sokm_kyhan"].ToString());
                t1 = d_hientai.Subtract(dteThoiGianTruoc.Date).Days;
                // Back-estimates the reading at the earlier date: 60 days ago, 20,000 now and 900
                // km a month gives 20,000 - 60*900/30 = 18,200, with integer division.
                txtSoKmTruoc.Text = (_know - t1 * _sokmtb / 30).ToString("N0");
                // Parses the formatted text back and adds the interval, e.g. 18,200 + 3,000 =
                // 21,200.
                int sokmtiep = System.Convert.ToInt32(txtSoKmTruoc.Text.Replace(",", "").Replace(".", "")) + sk;
                txtSoKmSau.Text = sokmtiep.ToString("N0");
                // Days until the next due reading at the monthly average; e.g. due 21,200, current
                // 20,000 and 900 km a month gives 1,200*30/900 = 40 days. A zero _sokmtb leaves
                // the next date as it is.
                if (_sokmtb != 0)
                {
                    int songay = (sokmtiep - _know) * 30 / _sokmtb;
                    dteThoiGianSau.Date = d_hientai.AddDays(songay);
                }
                // The table is only used inside this block.
                dt.Dispose();
            }    
        }

        /// <summary>
        /// Same checks as the earlier-date handler, but an invalid order does not return early and
        /// no estimate is made.
        /// </summary>
        private void dteThoiGianSau_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isLoaded) return;
            if (id_loaibaoduong == 0)
            {
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "Chưa chọn loại bảo trì, bảo dưỡng.\nVui lòng lựa chọn để thực hiện thao tác";
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "No maintenance type has been selected.\nPlease select to perform operation";
                if (!abs.Children.Contains(absPopup_thongbao)) abs.Children.Add(absPopup_thongbao);
                return;
            }
            // Any change from date_chuathaydoi on an existing record marks it as edited.
            if (dteThoiGianSau.Date != date_chuathaydoi && !btnTaoMoi.IsVisible)
            {
                btnSuaDoi.IsVisible = true;
                btnHoanThanh.IsVisible = false;
                isSuaChua_KetThuc = true;
            }
            if (dteThoiGianTruoc.Date >= dteThoiGianSau.Date)
            {
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "Thời gian lần trước phải nhỏ hơn thời gian lần tiếp";
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "Previous date must be smaller than next date";
                if (!abs.Children.Contains(absPopup_thongbao)) abs.Children.Add(absPopup_thongbao);
                vienThoiGianTruoc.BorderColor = Color.Red;
                vienThoiGianSau.BorderColor = Color.Red;
                dteThoiGianTruoc.TextColor = Color.Red;
                dteThoiGianSau.TextColor = Color.Red;
            }
            else
            {
                vienThoiGianTruoc.BorderColor = Color.FromHex("#bbbbbb");
                vienThoiGianSau.BorderColor = Color.FromHex("#bbbbbb");
                dteThoiGianTruoc.TextColor = Color.Black;
                dteThoiGianSau.TextColor = Color.Black;
            }
        }
    }
}
