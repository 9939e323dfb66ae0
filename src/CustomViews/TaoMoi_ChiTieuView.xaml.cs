/*
 * Builds a Xamarin.Forms form for recording an expense or income: the user toggles between the
 * two, picks a vehicle from one slide-in list and a category from another, and types an amount.
 * Both lists are filled by keyed requests to App.ThinManager whose JSON payload is read into a
 * DataTable; a request that returns no Id is retried once, after which the disconnection panel is
 * shown instead. The fields id_phuongtien and id_loaiChiTieu hold the two picks, and btnTraCuu is
 * enabled only while both are positive. Overlays (loading, disconnection and the two list panels)
 * live in the container abs, where they are added, raised or removed; list panels slide in to x =
 * 0 and out to x = w.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using myvehicles.Models;
using myvehicles.StaticClasses;
using myvehicles.ViewModels;

namespace myvehicles.CustomViews
{
    public partial class TaoMoi_ChiTieuView : ContentView
    {
        /// <summary>
        /// w is the horizontal distance the list panels slide to when they are dismissed.
        /// </summary>
        private double h = 0, w = 0;
        /// <summary>
        /// Holds the picked vehicle id; it is 0 until a vehicle is tapped and is reset to 0 by
        /// btnBack_Clicked.
        /// </summary>
        private SqlInt32 id_phuongtien, id_user;
        /// <summary>
        /// True after btnChi_Clicked (labelled as expense) and false after btnThu_Clicked (labelled
        /// as income); LoadCombobox2Async sends it as "True" or "False" so the category list
        /// matches the chosen side.
        /// </summary>
        private bool Chi_Thu;
        /// <summary>
        /// Gates txtSoTien_TextChanged: while false, typed text is left as it is and is not
        /// reformatted.
        /// </summary>
        private bool isLoad;
        /// <summary>
        /// Appended to column names to pick the localized column, e.g. "noidung" + "_vi" reads
        /// "noidung_vi".
        /// </summary>
        private string ngonngu = "_vi";
        /// <summary>
        /// 0 means no category picked; it is reset on every load, expense/income switch and
        /// category reload, so Save stays off until a fresh pick.
        /// </summary>
        private int id_loaiChiTieu = 0;
        /// <summary>
        /// Rebuilt from scratch on each LoadCombobox1Async call and bound to lst_combobox1 only
        /// after every row has loaded.
        /// </summary>
        private ObservableCollection<Combobox_ChiTietPhuongTien> model;
        /// <summary>
        /// Rebuilt on each LoadCombobox2Async call and bound to lst_combobox2.
        /// </summary>
        private ObservableCollection<MyComboBoxViewModel> modelLoaiChiTieu;

        /// <summary>
        /// Raised by btnBack_Clicked with the current vehicle id passed as the sender.
        /// </summary>
        public event EventHandler Back;
        public event EventHandler ThongBao;
        public event EventHandler ThemThanhCong;

        public TaoMoi_ChiTieuView(double h, double w)
        {
            InitializeComponent();
            this.h = h;
            this.w = w;

            // All label, button and entry sizes derive from this one setting; the two action
            // buttons use 80% of it, e.g. 15 gives 12.
            double fs = Settings.fonsize;

            lbLoaiChiTieu.FontSize = fs;
            lbLoaiXe.FontSize = fs;
            lbThongTinChung.FontSize = fs;
            lbThongTinChung_2.FontSize = fs;
            btnChi.FontSize = fs;
            btnThu.FontSize = fs;
            lbThoiGian.FontSize = fs;
            lbSoTien.FontSize = fs;
            dteThoiGian.FontSize = fs;
            btnTraCuu.FontSize = fs * 0.8;
            btnHuy.FontSize = fs * 0.8;
            txtSoTien.FontSize = fs;


            // Row heights depend on idiom and platform; for example an Android phone with
            // Height_Notch 24 gets 34 for all three rows, while an iOS phone with h_myvehicles
            // below 812 keeps the top row at 10 and sets both list header rows to 20.
            row_trencung.Height = 10;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    if (Settings.h_myvehicles >= 812)
                    {
                        row_trencung.Height = 40;
                        row_gridCombobox1.Height = 40;
                        row_gridCombobox2.Height = 40;
                    }
                    else
                    {
                        row_gridCombobox1.Height = 20;
                        row_gridCombobox2.Height = 20;
                    }
                }
                else
                {
                    row_trencung.Height = 10 + Settings.Height_Notch;
                    row_gridCombobox1.Height = 10 + Settings.Height_Notch;
                    row_gridCombobox2.Height = 10 + Settings.Height_Notch;
                }
            }
            else
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    row_gridCombobox1.Height = 20;
                    row_gridCombobox2.Height = 20;
                }
                else
                {
                    // On Android tablets a notch height of zero or less adds a 20 offset, e.g. 0
                    // gives 20; a positive notch adds only 10, e.g. 30 gives 40.
                    if (Settings.Height_Notch <= 0)
                    {
                        row_trencung.Height = 20 + Settings.Height_Notch;
                        row_gridCombobox1.Height = 20 + Settings.Height_Notch;
                        row_gridCombobox2.Height = 20 + Settings.Height_Notch;
                    }
                    else
                    {
                        row_trencung.Height = 10 + Settings.Height_Notch;
                        row_gridCombobox1.Height = 10 + Settings.Height_Notch;
                        row_gridCombobox2.Height = 10 + Settings.Height_Notch;
                    }
                }
            }

            // The middle column scales with font size, e.g. fonsize 14 gives a width of 126.
            cot_giua.Width = fs * 9;
        }

        /// <summary>
        /// Shows or hides the loading overlay; RaiseChild moves it to the top of abs so it covers
        /// any list panel that is already open.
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
        /// Hides the spinner and brings up the disconnection panel, adding it to abs only if it is
        /// not already there, so repeated failures never add it twice.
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
        /// <summary>
        /// Retries by reloading with the current vehicle id and the user id from Settings.
        /// </summary>
        private async void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
            await LoadAsync(id_phuongtien, Settings.id_user_myvehicles);
        }
        /// <summary>
        /// Both ids must be positive; a null SqlInt32 id_phuongtien makes the comparison Null,
        /// which the if treats as false.
        /// </summary>
        private bool KiemTraXemNhapDuDuLieuChua()
        {
            if (id_loaiChiTieu > 0 && id_phuongtien > 0)
            {
                return true;
            }
            return false;
        }
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            // Back is raised before the fields are cleared, so handlers receive the vehicle id
            // that was selected.
            Back.Invoke(id_phuongtien, null);
            txtSoTien.Text = "0";
            id_phuongtien = 0;
        }
        private void txtSoTien_TextChanged(object sender, EventArgs e)
        {
            // Setting Text below raises this handler again; the second pass changes nothing
            // because the reformatted text reformats to itself.
            if (isLoad == false)
            {
                return;
            }
            try
            {
                // Commas and dots are stripped and the remaining digits are reformatted with group
                // separators, e.g. "1234567" or "1,234.567" become "1,234,567" under a
                // comma-grouping culture; empty, non-numeric or out-of-range Int32 input falls to
                // the catch and becomes "0".
                txtSoTien.Text = Convert.ToInt32(txtSoTien.Text.Replace(",", "").Replace(".", "")).ToString("N0");
            }
            catch
            {
                txtSoTien.Text = "0";
            }
        }
        private void btnHuy_Clicked(object sender, EventArgs e)
        {
        }
        private async void btnChonXe_Clicked(object sender, EventArgs e)
        {
            // The loading overlay stays up until the vehicle list has been fetched or the fetch
            // has failed.
            Loading(true);
            await LoadCombobox1Async();
            Loading(false);
        }
        private void btnChi_Clicked(object sender, EventArgs e)
        {
            id_loaiChiTieu = 0;
            // Switching type clears the chosen category because categories differ between expense
            // and income, so Save turns off until a new pick.
            btnTraCuu.IsEnabled = false;
            btnTraCuu.BackgroundColor = Color.DarkGray;
            Chi_Thu = true;
            btnChi.TextColor = Color.White;
            btnChi.BackgroundColor = Color.FromHex("#3399ff");
            btnThu.TextColor = Color.FromHex("#3399ff");
            btnThu.BackgroundColor = Color.White;

            lbLoaiChiTieu.TextColor = Color.Gray;
            // If Settings.NgonNgu is neither language, the label keeps its previous text.
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                lbLoaiChiTieu.Text = "Chọn loại chi thu";
            }
            else
            if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbLoaiChiTieu.Text = "Expense category";
            }

            lbLoaiChiTieu.TextColor = Color.Gray;
        }
        private void btnThu_Clicked(object sender, EventArgs e)
        {
            // Same reset as btnChi_Clicked, but on the income side.
            id_loaiChiTieu = 0;
            btnTraCuu.IsEnabled = false;
            btnTraCuu.BackgroundColor = Color.DarkGray;
            Chi_Thu = false;
            btnThu.TextColor = Color.White;
            btnThu.BackgroundColor = Color.FromHex("#3399ff");
            btnChi.TextColor = Color.FromHex("#3399ff");
            btnChi.BackgroundColor = Color.White;

            lbLoaiChiTieu.TextColor = Color.Gray;
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                lbLoaiChiTieu.Text = "Chọn loại chi thu";
            }
            else
            if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbLoaiChiTieu.Text = "Income category";
            }
        }
        private async void btnLoaiChiTieu_Clicked(object sender, EventArgs e)
        {
            // The overlay covers the category fetch, which uses the current Chi_Thu value.
            Loading(true);
            await LoadCombobox2Async();
            Loading(false);
        }
        #region Chọn phương tiện
        private async Task LoadCombobox1Async()
        {
            // List rows use 80% of the base font size.
            double fonsize = Settings.fonsize * 0.8;
            var databasedulieu = await App.ThinManager.GetDataAsync("21❖" + id_user);
            // A null Id marks a failed request; one retry follows, and a second failure shows the
            // disconnection panel and leaves the list unchanged.
            if (databasedulieu.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var current = Connectivity.NetworkAccess;
                }
                databasedulieu = await App.ThinManager.GetDataAsync("21❖" + id_user);
                if (databasedulieu.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }

            // The payload's name field carries the vehicles as a JSON table, one row per vehicle.
            DataTable table = JsonConvert.DeserializeObject<DataTable>(databasedulieu.name);

            model = new ObservableCollection<Combobox_ChiTietPhuongTien>();
            foreach (DataRow row in table.Rows)
            {
                string sokm = "";
                // Each vehicle needs its own request for its odometer reading, so the list costs
                // one extra request per row; any failure here aborts the whole list and leaves the
                // previous ItemsSource in place.
                databasedulieu = await App.ThinManager.GetDataAsync("10❖" + row["id_phuongtien"].ToString());
                if (databasedulieu.Id == null)
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        var current = Connectivity.NetworkAccess;
                    }
                    databasedulieu = await App.ThinManager.GetDataAsync("10❖" + row["id_phuongtien"].ToString());
                    if (databasedulieu.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }

                DataTable tb_ptdb = JsonConvert.DeserializeObject<DataTable>(databasedulieu.name);
                // Only the first row of the reply is read; e.g. sokm "12345" becomes "12,345(km)".
                sokm = Convert.ToInt32(tb_ptdb.Rows[0]["sokm"].ToString()).ToString("N0") + "(km)";
                tb_ptdb.Dispose();
                // Rows of type "1" take their type name from the localized column; every other row
                // takes its name from a fallback chain.
                if (row["id_loaiphuongtien"].ToString() == "1")
                {
                    model.Add(new Combobox_ChiTietPhuongTien()
                    {
                        id_phuongtien = Convert.ToInt32(row["id_phuongtien"].ToString()),
                        LoaiXe = row["tenloaiphuongtien" + ngonngu].ToString(),
                        TenXe = row["ten"].ToString(),
                        BienSo = row["bienso"].ToString(),
                        Sokm = sokm,
                        fonsize = fonsize
                    });
                }
                else
                {
                    // The display name falls back from nhanhieu to ten and then to a localized
                    // literal; if NgonNgu matches neither language it stays empty.
                    string tenxe = row["nhanhieu"].ToString();
                    if (tenxe == "")
                    {
                        tenxe = row["ten"].ToString();
                        if (tenxe == "")
                        {
                            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                            {
                                tenxe = "Ô tô";
                            }
                            else
                            if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                            {
                                tenxe = "Car";
                            }
                        }
                    }
                    // An empty tenLoaiXe is replaced by the same localized literal in the same
                    // way.
                    string loaiphuongtien = row["tenLoaiXe"].ToString();
                    if (loaiphuongtien == "")
                    {
                        if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                        {
                            loaiphuongtien = "Ô tô";
                        }
                        else
                        if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                        {
                            loaiphuongtien = "Car";
                        }
                    }
                    model.Add(new Combobox_ChiTietPhuongTien()
                    {
                        id_phuongtien = Convert.ToInt32(row["id_phuongtien"].ToString()),
                        LoaiXe = loaiphuongtien,
                        TenXe = tenxe,
                        BienSo = row["bienso"].ToString(),
                        Sokm = sokm,
                        fonsize = fonsize
                    });
                }
            }
            // The list is bound only after the loop has completed, so a mid-loop failure leaves
            // the previous list in view.
            lst_combobox1.ItemsSource = model;
            if (!abs.Children.Contains(gridCombobox1))
            {
                abs.Children.Add(gridCombobox1);
            }
            // TranslationX is w after the panel was last dismissed, so this animates it back
            // across to x = 0 over 200 ms.
            await gridCombobox1.TranslateTo(0, 0, 200);
        }
        private async void Lst_combobox1_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Choosing a vehicle clears any amount that was already entered.
            txtSoTien.Text = "0";
            var _items = (Combobox_ChiTietPhuongTien)e.Item;
            if (_items != null)
            {
                lbThongTinChung.Text = "";
                // A tapped vehicle fills the summary labels and shows the separators between them;
                // a null item blanks the separators and keeps the earlier vehicle id.
                id_phuongtien = _items.id_phuongtien;
                lbLoaiXe.Text = _items.LoaiXe;
                lbTenXe.Text = _items.TenXe;
                lbBienSo.Text = _items.BienSo;
                lbSokm.Text = _items.Sokm;
                lbGach1.Text = " - ";
                lbGach2.Text = " - ";
                lbGach3.Text = " - ";
            }
            else
            {
                lbGach1.Text = "";
                lbGach2.Text = "";
                lbGach3.Text = "";
            }

            // btnTraCuu is re-evaluated after every pick, so it turns green only once a category
            // has also been picked.
            if (KiemTraXemNhapDuDuLieuChua())
            {
                btnTraCuu.BackgroundColor = Color.DarkGreen;
                btnTraCuu.IsEnabled = true;
            }
            else
            {
                btnTraCuu.BackgroundColor = Color.DarkGray;
                btnTraCuu.IsEnabled = false;
            }
            // The panel is removed from abs only after it has slid off to x = w, so the slide-out
            // animation stays visible.
            await gridCombobox1.TranslateTo(w, 0, 200);
            if (abs.Children.Contains(gridCombobox1))
            {
                abs.Children.Remove(gridCombobox1);
            }
        }
        /// <summary>
        /// Dismisses the vehicle list without changing the current pick.
        /// </summary>
        private async void BtnBack_combobox1_Clicked(object sender, EventArgs e)
        {
            await gridCombobox1.TranslateTo(w, 0, 200);
            if (abs.Children.Contains(gridCombobox1))
            {
                abs.Children.Remove(gridCombobox1);
            }
        }
        #endregion
        #region Loại chi tiêu
        private async Task LoadCombobox2Async()
        {
            double fonsize = Settings.fonsize;
            // The key ends in Chi_Thu's text, "True" or "False", so expense and income get
            // separate category lists.
            var databasedulieu = await App.ThinManager.GetDataAsync("48❖" + Chi_Thu.ToString());
            if (databasedulieu.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var current = Connectivity.NetworkAccess;
                }
                databasedulieu = await App.ThinManager.GetDataAsync("48❖" + Chi_Thu.ToString());
                if (databasedulieu.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }

            DataTable table = JsonConvert.DeserializeObject<DataTable>(databasedulieu.name);
            // The earlier category pick is cleared as soon as a new list arrives, so closing the
            // panel without tapping leaves no category chosen.
            id_loaiChiTieu = 0;
            modelLoaiChiTieu = new ObservableCollection<MyComboBoxViewModel>();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                modelLoaiChiTieu.Add(new MyComboBoxViewModel()
                {
                    id_noiDung = Convert.ToInt32(table.Rows[i]["id_loaichitieu"].ToString()),
                    noiDung = table.Rows[i]["noidung" + ngonngu].ToString()
                });
            }
            lst_combobox2.ItemsSource = modelLoaiChiTieu;
            if (!abs.Children.Contains(gridCombobox2))
            {
                abs.Children.Add(gridCombobox2);
            }
            await gridCombobox2.TranslateTo(0, 0, 200);
        }
        private async void Lst_combobox2_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Choosing a category also clears the entered amount.
            txtSoTien.Text = "0";
            var _items = (MyComboBoxViewModel)e.Item;
            if (_items != null)
            {
                // A null item leaves id_loaiChiTieu at the 0 set by the reload, so btnTraCuu stays
                // off.
                lbLoaiChiTieu.TextColor = Color.Black;
                lbLoaiChiTieu.Text = _items.noiDung;
                id_loaiChiTieu = _items.id_noiDung;
            }

            if (KiemTraXemNhapDuDuLieuChua())
            {
                btnTraCuu.BackgroundColor = Color.DarkGreen;
                btnTraCuu.IsEnabled = true;
            }
            else
            {
                btnTraCuu.BackgroundColor = Color.DarkGray;
                btnTraCuu.IsEnabled = false;
            }
            // The panel slides out to x = w and is then removed from abs, as the vehicle list is.
            await gridCombobox2.TranslateTo(w, 0, 200);
            if (abs.Children.Contains(gridCombobox2))
            {
                abs.Children.Remove(gridCombobox2);
            }
        }
        /// <summary>
        /// Closes the category list; since loading has already reset id_loaiChiTieu, no category
        /// remains chosen.
        /// </summary>
        private async void BtnBack_combobox2_Clicked(object sender, EventArgs e)
        {
            await gridCombobox2.TranslateTo(w, 0, 200);
            if (abs.Children.Contains(gridCombobox2))
            {
                abs.Children.Remove(gridCombobox2);
            }
        }
        #endregion
    }
}
