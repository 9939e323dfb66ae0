/*
 * Shows one vehicle's maintenance schedule and the actions on it. LoadAsync fetches data through
 * App.ThinManager.GetDataAsync with keys of the form "code❖argument". Each request is retried
 * once; if it still fails, the offline panel is shown. The results become BaoDuongModel rows,
 * colour-coded by the days left until they fall due. The backdrop, menu, popup and offline panel
 * are detached from abs and re-added only while shown. User actions raise events that carry the
 * vehicle id, leaving navigation to the subscribers. One confirmation popup serves both deletion
 * and the odometer update, chosen by the isCapNhatODO flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using myvehicles.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace myvehicles.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class XeMayView : ContentView
    {
        /// <summary>
        /// These events carry their data in the sender argument with null EventArgs: a SqlInt32
        /// vehicle id, a "baoduong;phuongtien" string or a message string. Back passes null for
        /// both.
        /// </summary>
        public event EventHandler Back;
        public event EventHandler TaoMoi;
        public event EventHandler ThongTinChiTiet;
        public event EventHandler SelectedItem;
        public event EventHandler XoaXong;
        public event EventHandler CapNhatODO;
        public event EventHandler ThongBao;
        public event EventHandler XemThongTinDangKiem;
        

        ObservableCollection<BaoDuongModel> _BaoDuongModel { get; set; }
        ObservableCollection<MyComboBoxViewModel> _model { get; set; }
        /// <summary>
        /// Holds the id of the last tapped maintenance row that had a positive id; it is set in
        /// Lst_ItemTapped before SelectedItem is raised.
        /// </summary>
        public SqlInt32 id_baoduong = 0;
        /// <summary>
        /// Decides what the popup's confirm button does: true hands off to CapNhatODO, false
        /// deletes the vehicle. XoaPhuongTien_Clicked resets it to false before opening the popup.
        /// </summary>
        bool isCapNhatODO = false;
        private double h, w;
        /// <summary>
        /// Suffix appended to the "ten" column when reading maintenance names, so "_vi" reads
        /// column "ten_vi" and "_en" reads "ten_en".
        /// </summary>
        private string ngonngu = "_vi";
        /// <summary>
        /// Name given to the synthetic inspection row that LoadAsync adds for cars.
        /// </summary>
        private string tenKiemDinh = "Đăng kiểm";
        /// <summary>
        /// Captured once per load so every row's days-remaining figure is measured against the same
        /// instant.
        /// </summary>
        private DateTime dtnow;
        public SqlInt32 id_phuongtien = new SqlInt32();
        /// <summary>
        /// Stays 0 until a load finishes classifying the vehicle; then 1 means motorbike and 2
        /// means any other type. Only 2 enables the registration action.
        /// </summary>
        int loaiXe = 0;

        public XeMayView(double w, double h)
        {
            InitializeComponent();
            // The four overlays are declared in XAML but removed at start, so they appear only
            // when a handler adds them back.
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            abs.Children.Remove(absPopup);
            abs.Children.Remove(grid_matketnoi);


            this.h = h;
            this.w = w;
            double fonsize = StaticClasses.Settings.fonsize;
            lbThongTinXe.FontSize = fonsize;
            lbTenBaoDuong.FontSize = fonsize;
            lbBatDau.FontSize = fonsize;
            lbHan.FontSize = fonsize;
            lbGhiChu.FontSize = fonsize;
            lbPopup.FontSize = fonsize;
            btnDongY_popup.FontSize = fonsize;
            btnHuy_popup.FontSize = fonsize;
            lbCapNhatODO.FontSize = fonsize;
            lbThongTinChiTiet.FontSize = fonsize;
            lbTaoBaoDuong.FontSize = fonsize;
            lbXoaPhuongTien.FontSize = fonsize;

            // Places the menu at the top right, sized from the font. For example, with fonsize 16
            // it is 232 wide, starts at w − 242, sits at 5% of h plus 10 down, and is 250 tall.
            AbsoluteLayout.SetLayoutBounds(absMenu, new Rectangle(w - (fonsize * 14.5) - 10, 0.05 * h + 10, fonsize * 14.5, 250));
            // The header row and list rows scale with the font: fonsize 16 gives a 64 header and
            // rows 48 high.
            cot_tieude.Height = fonsize * 4;
            lst.RowHeight = (int)(fonsize * 3);

            // The top spacer defaults to 10. An iOS tablet keeps 10 unless the stored height is at
            // least 812, which gives 40. Other tablets and non-iOS phones add the notch height.
            // iOS phones keep 10.
            row_trencung.Height = 10;
            if (Device.Idiom == TargetIdiom.Tablet)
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
                    row_trencung.Height = 10 + StaticClasses.Settings.Height_Notch;
                }
            }
        }
        /// <summary>
        /// Shows or hides the spinner overlay. Showing it also raises it above the other children
        /// so it covers the content.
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
        void Load_MatKetNoi()
        {
            // Guards against adding the panel twice, since a retry can fail again while the panel
            // is still attached.
            if (!abs.Children.Contains(grid_matketnoi))
            {
                abs.Children.Add(grid_matketnoi);
            }
            abs.RaiseChild(grid_matketnoi);
        }
        async void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
            // Reloads with the vehicle id stored by the previous load. The call is not awaited, so
            // the handler returns at once.
            LoadAsync(id_phuongtien);
        }
        public async Task LoadAsync(SqlInt32 id_pt)
        {
            // Clears every overlay on each load, so a successful retry also removes the offline
            // panel.
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            abs.Children.Remove(absPopup);
            abs.Children.Remove(grid_matketnoi);
            // List rows use 80% of the app font size, which is smaller than the headers.
            double fonsize = StaticClasses.Settings.fonsize * 0.8;

            id_phuongtien = id_pt;
            // Fixes the reference time before any row is built.
            dtnow = DateTime.Now;

            // A null Id is treated as a failed request. The key is asked for once more, and a
            // second failure shows the offline panel and ends the load with the view unchanged.
            var thininfo = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
            if (thininfo.Id == null)
            {
                thininfo = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
                if (thininfo.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            // The name field carries a JSON table; its first row supplies the plate, the type id,
            // the name and the inspection sticker number used below.
            DataTable dtpt = JsonConvert.DeserializeObject<DataTable>(thininfo.name);



            // Only the two language settings are handled. Any other value leaves the XAML texts
            // and the default "_vi" suffix in place.
            if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                btnDongY_popup.Text = "Đồng ý";
                btnHuy_popup.Text = "Hủy";
                lbTitle.Text = "Bảo dưỡng, bảo trì";
                ngonngu = "_vi";
                lbTenBaoDuong.Text = "Loại";
                lbBatDau.Text = "Lần trước";
                lbHan.Text = "Lần tiếp";
                lbGhiChu.Text = "Còn lại\n(ngày)";
                lbThongTinChiTiet.Text = "Thông tin chi tiết";
                lbTaoBaoDuong.Text = "Tạo mới bảo dưỡng";
                lbXoaPhuongTien.Text = "Xoá phương tiện này";
                lbCapNhatODO.Text = "Cập nhật ODO";
                tenKiemDinh = "Đăng kiểm";
            }
            else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                btnDongY_popup.Text = "Yes";
                btnHuy_popup.Text = "Cancel";
                lbTitle.Text = "Maintenance";
                ngonngu = "_en";
                lbTenBaoDuong.Text = "Name";
                lbBatDau.Text = "Previous";
                lbHan.Text = "Next";
                lbGhiChu.Text = "Rest\n(days)";
                lbThongTinChiTiet.Text = "This vehicle Details";
                lbTaoBaoDuong.Text = "Create new maintenance";
                lbXoaPhuongTien.Text = "Delete this vehicle";
                lbCapNhatODO.Text = "Update km/ODO";
                tenKiemDinh = "Registry";
            }

            //Lấy thông tin phương tiện
            thininfo = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);
            if (thininfo.Id == null)
            {
                thininfo = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);
                if (thininfo.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable dtpttt = JsonConvert.DeserializeObject<DataTable>(thininfo.name);
            // The odometer reading is parsed and reformatted with N0, so "12345" becomes
            // "12,345(km)" under a culture that uses commas.
            lbSokm.Text = Convert.ToInt32(dtpttt.Rows[0]["sokm"].ToString()).ToString("N0") + "(km)";
            dtpttt.Dispose();

            lbBienSo.Text = dtpt.Rows[0]["bienso"].ToString();
            // A type id of "1" takes the motorbike branch; every other id takes the car branch.
            if (dtpt.Rows[0]["id_loaiphuongtien"].ToString() == "1")//Xe máy
            {
                loaiXe = 1;
                lbTenXe.Text = dtpt.Rows[0]["ten"].ToString();
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbLoaiXe.Text = "Xe máy";
                }
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbLoaiXe.Text = "Motorbike";
                }

                _BaoDuongModel = new ObservableCollection<BaoDuongModel>();

                thininfo = await App.ThinManager.GetDataAsync("19❖" + id_phuongtien);
                if (thininfo.Id == null)
                {
                    thininfo = await App.ThinManager.GetDataAsync("19❖" + id_phuongtien);
                    if (thininfo.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable dt = JsonConvert.DeserializeObject<DataTable>(thininfo.name);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    int sokm_BatDau = Convert.ToInt32(dt.Rows[i]["sokm_batdau"].ToString());
                    int sokm_Ket = Convert.ToInt32(dt.Rows[i]["sokm_ketthuc"].ToString());
                    DateTime thoigian_BatDau = Convert.ToDateTime(dt.Rows[i]["thoigianbatdau"].ToString());
                    DateTime thoigian_ket = Convert.ToDateTime(dt.Rows[i]["thoigianketthuc"].ToString());
                    // TimeSpan.Days truncates toward zero. A due date 9.6 days away gives 9 and
                    // shows yellow. One 0.6 days past gives 0, which is also yellow; only a full
                    // day overdue turns red.
                    TimeSpan ngay = thoigian_ket.Subtract(dtnow);
                    // Blue is only an initial value; the three branches below always replace it.
                    Color tt = Color.Blue;

                    if (ngay.Days < 0)
                    {
                        tt = Color.Red;
                    }
                    else if (ngay.Days < 10)
                    {
                        tt = Color.Yellow;
                    }
                    else
                    {
                        tt = Color.Green;
                    }
                    // Dates use "dd/MM\nyyyy" so the year wraps onto a second line within the row
                    // height.
                    _BaoDuongModel.Add(new BaoDuongModel
                    {
                        id_baoduong = Convert.ToInt32(dt.Rows[i]["id_baoduong"].ToString()),
                        Ten = dt.Rows[i]["ten" + ngonngu].ToString(),
                        ThoiGian_BatDau = thoigian_BatDau.ToString("dd/MM\nyyyy"),
                        Km_BatDau = sokm_BatDau.ToString("N0"),
                        ThoiGian_Han = thoigian_ket.ToString("dd/MM\nyyyy"),
                        Km_Han = sokm_Ket.ToString("N0"),
                        MauGhiChu = tt,
                        GhiChu = ngay.Days.ToString("N0") + " ",
                        fonsize = fonsize,
                        rowheight = fonsize * 3,
                        rowheight2 = (fonsize * 3) - 1
                    });
                }
                // The source is assigned after the collection is filled, so the list binds to the
                // complete set.
                lst.ItemsSource = _BaoDuongModel;
                dt.Dispose();
            }
            else//Xe oto
            {
                loaiXe = 2;

                _BaoDuongModel = new ObservableCollection<BaoDuongModel>();

                // Key 13 looks up inspection data by plate and sticker number, both taken from the
                // first vehicle row.
                thininfo = await App.ThinManager.GetDataAsync("13❖" + dtpt.Rows[0]["bienso"].ToString() + "❖" + dtpt.Rows[0]["sotemkiemdinh"].ToString());
                if (thininfo.Id == null)
                {
                    thininfo = await App.ThinManager.GetDataAsync("13❖" + dtpt.Rows[0]["bienso"].ToString() + "❖" + dtpt.Rows[0]["sotemkiemdinh"].ToString());
                    if (thininfo.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable dt = JsonConvert.DeserializeObject<DataTable>(thininfo.name);
                // With no inspection row, or one without an expiry date, the car list starts
                // directly with the maintenance items.
                if (dt.Rows.Count > 0 && dt.Rows[0]["hankiemdinh"].ToString() != "")
                {
                    // Days until the inspection expires, coloured with the same thresholds as the
                    // maintenance rows.
                    TimeSpan ngay = Convert.ToDateTime(dt.Rows[0]["hankiemdinh"].ToString()).Subtract(dtnow);
                    Color tt = Color.Green;

                    if (ngay.Days < 0)
                    {
                        tt = Color.Red;
                    }
                    else if (ngay.Days < 10)
                    {
                        tt = Color.Yellow;
                    }
                    else
                    {
                        tt = Color.Green;
                    }
                    // Id 0 marks this as the inspection row; Lst_ItemTapped sends ids of 0 or
                    // below to XemThongTinDangKiem. Both date columns show the expiry date, the km
                    // columns stay empty, and the day count has no N0 grouping.
                    _BaoDuongModel.Add(new BaoDuongModel
                    {
                        id_baoduong = 0,
                        Ten = tenKiemDinh,
                        ThoiGian_BatDau = Convert.ToDateTime(dt.Rows[0]["hankiemdinh"].ToString()).ToString("dd/MM\nyyyy"),
                        Km_BatDau = "",
                        ThoiGian_Han = Convert.ToDateTime(dt.Rows[0]["hankiemdinh"].ToString()).ToString("dd/MM\nyyyy"),
                        Km_Han = "",
                        MauGhiChu = tt,
                        GhiChu = ngay.Days.ToString() + " ",
                        fonsize = fonsize,
                        rowheight = fonsize * 3,
                        rowheight2 = (fonsize * 3) - 1
                    });

                }

                // The key-13 request is issued again, and this result supplies the vehicle type
                // and brand labels.
                thininfo = await App.ThinManager.GetDataAsync("13❖" + dtpt.Rows[0]["bienso"].ToString() + "❖" + dtpt.Rows[0]["sotemkiemdinh"].ToString());
                if (thininfo.Id == null)
                {
                    thininfo = await App.ThinManager.GetDataAsync("13❖" + dtpt.Rows[0]["bienso"].ToString() + "❖" + dtpt.Rows[0]["sotemkiemdinh"].ToString());
                    if (thininfo.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                dt = JsonConvert.DeserializeObject<DataTable>(thininfo.name);
                // Without an inspection record, the name falls back to the vehicle row and the
                // type to a generic car label.
                if (dt.Rows.Count > 0)
                {
                    lbLoaiXe.Text = dt.Rows[0]["tenLoaiXe"].ToString();
                    lbTenXe.Text = dt.Rows[0]["nhanhieu"].ToString();
                }
                else
                {
                    lbTenXe.Text = dtpt.Rows[0]["ten"].ToString();
                    if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    {
                        lbLoaiXe.Text = "Ô tô";
                    }
                    else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    {
                        lbLoaiXe.Text = "Car";
                    }
                }

                //Lấy thông tin bảo dưỡng
                thininfo = await App.ThinManager.GetDataAsync("19❖" + id_phuongtien);
                if (thininfo.Id == null)
                {
                    thininfo = await App.ThinManager.GetDataAsync("19❖" + id_phuongtien);
                    if (thininfo.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable dtbd = JsonConvert.DeserializeObject<DataTable>(thininfo.name);

                for (int i = 0; i < dtbd.Rows.Count; i++)
                {
                    int sokm_BatDau = Convert.ToInt32(dtbd.Rows[i]["sokm_batdau"].ToString());
                    int sokm_Ket = Convert.ToInt32(dtbd.Rows[i]["sokm_ketthuc"].ToString());
                    DateTime thoigian_BatDau = Convert.ToDateTime(dtbd.Rows[i]["thoigianbatdau"].ToString());
                    DateTime thoigian_ket = Convert.ToDateTime(dtbd.Rows[i]["thoigianketthuc"].ToString());
                    TimeSpan ngay = thoigian_ket.Subtract(dtnow);
                    Color tt = Color.Blue;

                    if (ngay.Days < 0)
                    {
                        tt = Color.Red;
                    }
                    else if (ngay.Days < 10)
                    {
                        tt = Color.Yellow;
                    }
                    else
                    {
                        tt = Color.Green;
                    }
                    _BaoDuongModel.Add(new BaoDuongModel
                    {
                        id_baoduong = Convert.ToInt32(dtbd.Rows[i]["id_baoduong"].ToString()),
                        Ten = dtbd.Rows[i]["ten" + ngonngu].ToString(),
                        ThoiGian_BatDau = thoigian_BatDau.ToString("dd/MM\nyyyy"),
                        Km_BatDau = sokm_BatDau.ToString("N0"),
                        ThoiGian_Han = thoigian_ket.ToString("dd/MM\nyyyy"),
                        Km_Han = sokm_Ket.ToString("N0"),
                        MauGhiChu = tt,
                        GhiChu = ngay.Days.ToString("N0") + " ",
                        fonsize = fonsize,
                        rowheight = fonsize * 3,
                        rowheight2 = (fonsize * 3) - 1
                    });
                }
                // Binds the car list only after both the inspection row and the maintenance rows
                // are in place.
                lst.ItemsSource = _BaoDuongModel;
                dtbd.Dispose();

            }

            // Released only on a completed load; any early return after a failed request skips
            // this.
            dtpt.Dispose();

        }

        void btnBack_Clicked(object sender, EventArgs e)
        {
            // Back is raised with null sender, so subscribers get no data with it.
            Back(null, null);
        }
        void btnMenu_Clicked(object sender, EventArgs e)
        {
            // The backdrop is added before the menu, so the menu sits above it and a tap outside
            // hits the backdrop.
            abs.Children.Add(lbNen);
            abs.Children.Add(absMenu);
        }

        void Lst_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                BaoDuongModel baoduong = (BaoDuongModel)e.Item;
                // Maintenance rows have positive ids from the server. The synthetic inspection row
                // has 0, so tapping it opens registration details instead.
                if (baoduong.id_baoduong > 0)
                {
                    id_baoduong = baoduong.id_baoduong;
                    // Both ids travel as one semicolon-joined string, for example "7;42" for item
                    // 7 of vehicle 42.
                    SelectedItem((id_baoduong + ";" + id_phuongtien), null);
                }
                else
                {
                    XemThongTinDangKiem(id_phuongtien, null);
                }
            }

        }

        /// <summary>
        /// A tap on the backdrop closes the menu without raising any event.
        /// </summary>
        void Nen_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
        }
        void lbCapNhatODO_Clicked(object sender, EventArgs e)
        {
            // Each menu action closes the menu before raising its event, so the overlay is gone
            // when the subscriber takes over.
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            CapNhatODO(id_phuongtien, null);
        }
        void ThongTinChiTiet_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            ThongTinChiTiet(id_phuongtien, null);
        }
        void TaoMoiBaoDuong_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            TaoMoi(id_phuongtien, null);
        }
        void thongtindangkiem_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            // Registration details exist only for the car branch. A motorbike, or a view not yet
            // loaded, shows a message instead. That message is sent only for the two known
            // language settings.
            if (loaiXe == 2)
            {
                XemThongTinDangKiem(id_phuongtien, null);
            }
            else
            {
                if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    this.ThongBao("Xe máy không có thông tin đăng kiểm", null);
                }
                else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    this.ThongBao("Motorcycle does not have registration information", null);
                }
            }
        }
        async void XoaPhuongTien_Clicked(object sender, EventArgs e)
        {
            // Switches the shared popup to delete mode before showing it.
            isCapNhatODO = false;
            if (StaticClasses.Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                lbPopup.Text = "Bạn có chắc chắn xoá phương tiện này không?";
            }
            else if (StaticClasses.Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbPopup.Text = "Are you sure you delete this vehicle?";
            }
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            // The menu is swapped for the popup, so only one overlay is attached at a time.
            abs.Children.Add(absPopup);
        }
        void btnHuy_Popup_Clicked(object sender, EventArgs e)
        {
            // Cancel clears the prompt text so the next opening starts empty.
            lbPopup.Text = "";
            abs.Children.Remove(absPopup);
        }
        async void btnDongY_Popup_Clicked(object sender, EventArgs e)
        {
            // The spinner covers the popup while the request runs, since a delete awaits the
            // network.
            Loading(true);
            // When the flag is true, confirming hands off to the odometer-update subscriber.
            // Otherwise the delete request is sent and the view raises Back once it went through;
            // a failed delete shows the offline screen instead.
            if (isCapNhatODO)
            {
                CapNhatODO(id_phuongtien, null);
            }
            else
            {
                // Key 46 asks for the deletion. A returned Id of "1" counts as success and raises
                // Back; anything else shows the offline panel.
                if ((await App.ThinManager.GetDataAsync("46❖" + id_phuongtien)).Id != "1") Load_MatKetNoi();
                else Back(null, null);
            }

            // The popup closes and the spinner hides whatever the outcome, leaving either the
            // offline panel or the subscriber's navigation visible.
            lbPopup.Text = "";
            abs.Children.Remove(absPopup);
            Loading(false);
        }
    }
}
