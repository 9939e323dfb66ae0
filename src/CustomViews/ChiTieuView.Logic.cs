/*
 * Shows one vehicle's income and expense entries between two picked dates, with a signed total,
 * and lets the user switch vehicles from a slide-in list. LoadAsync sets the language texts and
 * fills the vehicle header with requests 16, 10 and, for cars, 13. It then calls
 * LoadDanhSachAsync, which builds the list from request 52; the date pickers and the vehicle list
 * run that method again. Every server call goes through LayDuLieuAsync, which retries once and on
 * failure shows the lost-connection panel, whose retry button runs LoadAsync again with the stored
 * ids. The owner gets the current vehicle id as the sender of Back and TaoMoi.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using myvehicles.Models;
using myvehicles.StaticClasses;
using myvehicles.ViewModels;

namespace myvehicles.CustomViews
{
    public partial class ChiTieuView : ContentView
    {
        /// <summary>
        /// Both events send id_phuongtien, which may be 0, as the sender instead of this view; the
        /// owner reads it back as a vehicle id.
        /// </summary>
        public event EventHandler Back, TaoMoi;
        /// <summary>
        /// 0 means no vehicle is chosen. Because these are SqlInt32, a Null id makes "!= 0" give
        /// SqlBoolean.Null, which an if treats as false, so the view behaves as if no vehicle were
        /// chosen.
        /// </summary>
        SqlInt32 id_phuongtien = 0, id_user = 0;
        /// <summary>
        /// w is the off-screen x that gridCombobox slides to when the vehicle list closes.
        /// </summary>
        double h, w;
        /// <summary>
        /// This suffix is added to column names such as "noidung" and "tenloaiphuongtien". It keeps
        /// its last value when Settings.NgonNgu is neither language.
        /// </summary>
        private string ngonngu = "_vi";
        /// <summary>
        /// This is rebuilt each time the vehicle list opens.
        /// </summary>
        private ObservableCollection<Combobox_ChiTietPhuongTien> model;

        public ChiTieuView(double h, double w)
        {
            InitializeComponent();
            // Danh sách chọn xe, popup và màn hình mất kết nối chỉ được thêm vào abs khi cần.
            abs.Children.Remove(gridCombobox);
            abs.Children.Remove(absPopup);
            abs.Children.Remove(grid_matketnoi);
            this.h = h;
            this.w = w;
            double fs = Settings.fonsize;
            lbTuNgay.FontSize = fs;
            lbDenNgay.FontSize = fs;
            dteTuNgay.FontSize = fs;
            dteDenNgay.FontSize = fs;
            lbThongTinChung.FontSize = fs;
            lbThongTinChung_2.FontSize = fs;
            // On iOS, screens at least 812 tall get 40 and others get 10; e.g. a height of 700
            // gives 10. Other platforms get 10 plus Settings.Height_Notch.
            row_trencung.Height = Device.RuntimePlatform == Device.iOS ? (Settings.h_myvehicles >= 812 ? 40 : 10) : 10 + Settings.Height_Notch;
            row_gridCombobox.Height = Device.RuntimePlatform == Device.iOS ? (Settings.h_myvehicles >= 812 ? 40 : 20) : 10 + Settings.Height_Notch;
            cot_tieude.Height = 40;
            // Mặc định: từ đầu tháng này đến hôm nay.
            dteTuNgay.Date = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            dteDenNgay.Date = DateTime.Today;
        }

        /// <summary>
        /// Opens the list for vehicle id (0: none chosen yet, the header asks for one) between the
        /// two dates on screen.
        /// </summary>
        public async Task LoadAsync(SqlInt32 id, SqlInt32 id_user)
        {
            // A vehicle list or lost-connection panel left open on an earlier visit would
            // otherwise cover the reloaded screen; removing a child that is not there does
            // nothing.
            abs.Children.Remove(gridCombobox);
            abs.Children.Remove(grid_matketnoi);
            id_phuongtien = id;
            this.id_user = id_user;
            // For any other language value, the labels keep whatever text they already had.
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                ngonngu = "_vi";
                lbTitle.Text = "Quản lý chi thu";
                lbTitle_combobox.Text = "Chọn phương tiện";
                lbTuNgay.Text = "Từ ngày:";
                lbDenNgay.Text = "Đến ngày:";
                lbThongTinChung.Text = "Chọn xe";
                lbLoaiChiTieu_TieuDe.Text = "Loại chi thu";
                lbThoiGian_TieuDe.Text = "Thời gian";
                lbSoTien_TieuDe.Text = "Số tiền";
                lbTongTien_Ten.Text = "Tổng tiền: ";
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                ngonngu = "_en";
                lbTitle.Text = "Income and expenses";
                lbTitle_combobox.Text = "Choose a vehicles";
                lbTuNgay.Text = "From:";
                lbDenNgay.Text = "To:";
                lbThongTinChung.Text = "Choose a vehicle";
                lbLoaiChiTieu_TieuDe.Text = "Category";
                lbThoiGian_TieuDe.Text = "Time";
                lbSoTien_TieuDe.Text = "Money";
                lbTongTien_Ten.Text = "Total: ";
            }
            // The header asks for a vehicle until every lookup below succeeds and switches it to
            // the details.
            HienThongTinXe(false);
            Loading(true);
            if (id != 0)
            {
                // 16❖id_phuongtien, 10❖id_phuongtien, và 13❖bienso❖sotemkiemdinh cho ô tô
                DataTable dtb = await LayDuLieuAsync("16❖" + id);
                // A null table means the lost-connection panel is already up, so the list is not
                // loaded.
                if (dtb == null) return;
                // An unknown id falls back to 0, so the list comes out empty and the header keeps
                // asking for a vehicle.
                if (dtb.Rows.Count > 0)
                {
                    DataTable tmp = await LayDuLieuAsync("10❖" + id);
                    if (tmp == null) return;
                    // N0 adds group separators for the current culture; e.g. 12345 gives
                    // "12,345(km)" under an English culture.
                    lbSokm.Text = Convert.ToInt32(tmp.Rows[0]["sokm"].ToString()).ToString("N0") + "(km)";
                    lbBienSo.Text = dtb.Rows[0]["bienso"].ToString();
                    // Type "1" is a motorbike and takes its name from this row. Any other type is
                    // a car, whose type and brand come from request 13, keyed by plate and
                    // sotemkiemdinh.
                    if (dtb.Rows[0]["id_loaiphuongtien"].ToString() == "1")
                    {
                        lbTenXe.Text = dtb.Rows[0]["ten"].ToString();
                        lbLoaiXe.Text = ngonngu == "_vi" ? "Xe máy" : "Motorbike";
                    }
                    else
                    {
                        DataTable dtbl = await LayDuLieuAsync("13❖" + dtb.Rows[0]["bienso"]?.ToString() + "❖" + dtb.Rows[0]["sotemkiemdinh"]?.ToString());
                        if (dtbl == null) return;
                        lbLoaiXe.Text = dtbl.Rows[0]["tenLoaiXe"].ToString();
                        lbTenXe.Text = dtbl.Rows[0]["nhanhieu"].ToString();
                    }
                    HienThongTinXe(true);
                }
                else
                {
                    id_phuongtien = 0;
                }
            }
            // This also runs when the id is 0, so the previous vehicle's entries are cleared.
            await LoadDanhSachAsync();
        }

        public void Loading(bool _tt)
        {
            if (_tt)
            {
                grid_loading.IsVisible = true;
                imgLoading.IsRunning = true;
                // Raising the spinner keeps it above children added to abs later, such as the
                // vehicle list.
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
            Loading(false);
            if (!abs.Children.Contains(grid_matketnoi))
            {
                abs.Children.Add(grid_matketnoi);
            }
            // Raising is needed even when the panel is already present, because other grids may
            // have been raised after it.
            abs.RaiseChild(grid_matketnoi);
        }

        // Một yêu cầu, thử lại một lần; null khi vẫn lỗi (màn hình mất kết nối đã hiện).
        private async Task<DataTable> LayDuLieuAsync(string key)
        {
            // A null Id counts as failure; on success, name holds the table as JSON.
            ThinItem o = await App.ThinManager.GetDataAsync(key);
            if (o.Id == null)
            {
                o = await App.ThinManager.GetDataAsync(key);
                if (o.Id == null)
                {
                    Load_MatKetNoi();
                    return null;
                }
            }
            return JsonConvert.DeserializeObject<DataTable>(o.name);
        }

        private void HienThongTinXe(bool co)
        {
            lbThongTinChung.IsVisible = !co;
            lbThongTinChung_2.IsVisible = co;
        }

        /// <summary>
        /// 52❖id_phuongtien❖y1❖m1❖d1❖y2❖m2❖d2: the entries of the chosen vehicle between the two
        /// dates; an expense shows as "-", and the total is income minus expenses.
        /// </summary>
        private async Task LoadDanhSachAsync()
        {
            var ds = new ObservableCollection<ChiTieuModel>();
            long tong = 0;
            if (id_phuongtien != 0)
            {
                // When no vehicle is chosen, the list is cleared without showing the spinner, but
                // Loading(false) below still runs.
                Loading(true);
                DateTime d1 = dteTuNgay.Date, d2 = dteDenNgay.Date;
                // Month and day are sent without zero padding; e.g. month 3, day 5 go as "3" and
                // "5". The dates are sent exactly as picked.
                DataTable dt = await LayDuLieuAsync("52❖" + id_phuongtien + "❖" + d1.Year + "❖" + d1.Month + "❖" + d1.Day + "❖" + d2.Year + "❖" + d2.Month + "❖" + d2.Day);
                // On failure the old list stays and Load_MatKetNoi has already hidden the spinner.
                if (dt == null) return;
                foreach (DataRow row in dt.Rows)
                {
                    // A "chi" row is an expense and is negated. For example, an expense of 50000
                    // and an income of 200000 give -50000 and +200000, a total of 150000 shown as
                    // "150,000".
                    long sotien = Convert.ToInt64(row["sotien"]) * (Convert.ToBoolean(row["chi"]) ? -1 : 1);
                    tong += sotien;
                    ds.Add(new ChiTieuModel
                    {
                        id_chitieu = Convert.ToInt32(row["id_chitieu"]),
                        noidung = row["noidung" + ngonngu].ToString(),
                        thoigian = Convert.ToDateTime(row["thoigian"]).ToString("dd/MM/yyyy"),
                        sotien = sotien.ToString("N0")
                    });
                }
            }
            lst.ItemsSource = ds;
            // The column headers show only when there is at least one entry.
            grid_tieude.IsVisible = ds.Count > 0;
            lbTongTien_Giatri.Text = tong.ToString("N0");
            Loading(false);
        }

        private async Task LoadComboboxAsync()
        {
            // The vehicle list uses 80% of the base font size.
            double fonsize = Settings.fonsize * 0.8;
            // Request 21 lists the user's vehicles, then one request 10 per vehicle fetches its
            // km, so n vehicles cost n + 1 requests, not counting retries.
            DataTable tb = await LayDuLieuAsync("21❖" + id_user);
            if (tb == null) return;
            model = new ObservableCollection<Combobox_ChiTietPhuongTien>();
            foreach (DataRow dr in tb.Rows)
            {
                DataTable tb_ptdb = await LayDuLieuAsync("10❖" + dr["id_phuongtien"]);
                // One failed km lookup stops the whole list and it never opens.
                if (tb_ptdb == null) return;
                string sokm = Convert.ToInt32(tb_ptdb.Rows[0]["sokm"].ToString()).ToString("N0") + "(km)";
                // Xe máy: tên loại theo ngôn ngữ và tên xe; ô tô: nhãn hiệu, rồi tên, rồi "Ô tô".
                string ten = dr["ten"].ToString(), loaixe = dr["tenloaiphuongtien" + ngonngu].ToString();
                if (dr["id_loaiphuongtien"].ToString() != "1")
                {
                    string oto = ngonngu == "_vi" ? "Ô tô" : "Car";
                    // For example, a car with an empty nhanhieu and ten "A" shows "A"; if both are
                    // empty it shows "Ô tô" or "Car".
                    ten = dr["nhanhieu"].ToString() != "" ? dr["nhanhieu"].ToString() : (ten != "" ? ten : oto);
                    loaixe = dr["tenLoaiXe"].ToString() != "" ? dr["tenLoaiXe"].ToString() : oto;
                }
                model.Add(new Combobox_ChiTietPhuongTien
                {
                    id_phuongtien = Convert.ToInt32(dr["id_phuongtien"].ToString()),
                    LoaiXe = loaixe,
                    TenXe = ten,
                    BienSo = dr["bienso"].ToString(),
                    Sokm = sokm,
                    fonsize = fonsize
                });
            }
            lst_combobox.ItemsSource = model;
            // This check stops gridCombobox from being added twice when the list is reopened.
            if (!abs.Children.Contains(gridCombobox))
            {
                abs.Children.Add(gridCombobox);
            }
            // Closing moves the list back to x = w before removing it, so the next opening slides
            // in from the right.
            await gridCombobox.TranslateTo(0, 0, 200);
        }

        private void btnBack_Clicked(object sender, EventArgs e) { Back(id_phuongtien, null); }
        private void btnMoi_Clicked(object sender, EventArgs e) { TaoMoi(id_phuongtien, null); }
        private async void dteTuNgay_DateSelected(object sender, DateChangedEventArgs e) { await LoadDanhSachAsync(); }
        private void dteTuNgay_Unfocused(object sender, FocusEventArgs e) { }
        private async void dteDenNgay_DateSelected(object sender, DateChangedEventArgs e) { await LoadDanhSachAsync(); }
        private void dteDenNgay_Unfocused(object sender, FocusEventArgs e) { }
        private async void btnChonXe_Clicked(object sender, EventArgs e)
        {
            Loading(true);
            await LoadComboboxAsync();
            Loading(false);
        }
        private void lst_ItemTapped(object sender, ItemTappedEventArgs e) { }
        /// <summary>
        /// Closing without a choice keeps the previous vehicle and its list.
        /// </summary>
        private async void BtnBack_combobox_Clicked(object sender, EventArgs e)
        {
            await gridCombobox.TranslateTo(w, 0, 200);
            abs.Children.Remove(gridCombobox);
        }
        private async void Lst_combobox_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The header is filled from the cached list item, with no server call.
            var pt = (Combobox_ChiTietPhuongTien)e.Item;
            id_phuongtien = pt.id_phuongtien;
            lbLoaiXe.Text = pt.LoaiXe;
            lbTenXe.Text = pt.TenXe;
            lbBienSo.Text = pt.BienSo;
            lbSokm.Text = pt.Sokm;
            HienThongTinXe(true);
            await gridCombobox.TranslateTo(w, 0, 200);
            abs.Children.Remove(gridCombobox);
            await LoadDanhSachAsync();
        }
        private void btnHuy_Popup_Clicked(object sender, EventArgs e) { }
        private void btnDongY_Popup_Clicked(object sender, EventArgs e) { }
        /// <summary>
        /// The retry runs the whole LoadAsync again, so both the header and the list are fetched
        /// afresh.
        /// </summary>
        private async void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
            await LoadAsync(id_phuongtien, id_user);
        }
    }
}
