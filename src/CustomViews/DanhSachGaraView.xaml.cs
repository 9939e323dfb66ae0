/*
 * Shows a list of garages fetched through App.ThinManager and lets the user narrow it by
 * id_tinhthanh, id_quanhuyen and a search text. Each fetch sends a ❖-separated request string,
 * tries a second time if the first result has a null Id, then turns the JSON in item.name into a
 * DataTable and rebuilds the list's items. The ids are chosen in a slide-in panel (gridCombobox);
 * the chon_tinhthanh_quanhuyen flag records which of the two lists that panel is showing. Click
 * handlers, the tap handler and the panel's back button all use this flag. The panel and the
 * no-connection panel (grid_matketnoi) are only in abs while they are needed.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using myvehicles.ViewModels;
using myvehicles.Models;
using myvehicles.StaticClasses;
using Xamarin.Essentials;
using myvehicles.Classes;
using System.Linq;

namespace myvehicles.CustomViews
{
    public partial class DanhSachGaraView : ContentView
    {
        /// <summary>
        /// h and w hold the size passed to the constructor; w is the distance the selection panel
        /// slides to the right when it closes.
        /// </summary>
        double h = 0;
        double w = 0;
        /// <summary>
        /// Zero means no filter on this level; both ids are placed in every list and search
        /// request.
        /// </summary>
        SqlInt32 id_tinhthanh = 0;
        SqlInt32 id_quanhuyen = 0;
        /// <summary>
        /// True when the selection panel lists id_tinhthanh values, false when it lists
        /// id_quanhuyen values for the chosen id_tinhthanh.
        /// </summary>
        bool chon_tinhthanh_quanhuyen = false;
        public event EventHandler Back;
        public event EventHandler ThongBao;
        ObservableCollection<MyComboBoxViewModel> model;
        ObservableCollection<DanhSachGaraModel> _DanhSachGaraModel { set; get; }
        public DanhSachGaraView(double h, double w)
        {
            InitializeComponent();
            // Both overlay panels are taken out of the layout at start; Load_MatKetNoi and
            // LoadComboboxAsync add them back only when they are needed.
            abs.Children.Remove(gridCombobox);
            abs.Children.Remove(grid_matketnoi);
            this.h = h;
            this.w = w;
            double fontsize = Settings.fonsize;
            txtTimKiem.FontSize = fontsize;
            lbDiaChi.FontSize = fontsize;
            btnTinhThanh.FontSize = fontsize;
            btnQuanHuyen.FontSize = fontsize;
            // The two address buttons get columns eight times the font size wide, so a font size
            // of 15 gives columns 120 wide.
            cot_tinhthanh.Width = fontsize * 8;
            cot_quanhuyen.Width = fontsize * 8;
            // Top row heights depend on device type and platform. The default of 10 stays on iOS
            // phones and small iOS tablets. Other devices add Settings.Height_Notch.
            row_trencung.Height = 10;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                if (Device.RuntimePlatform =="iOS")
                {
                    if (Settings.h_myvehicles >= 812)
                    {
                        row_trencung.Height = 40;
                        row_gridCombobox.Height = 40;
                    }
                    else
                    {
                        row_gridCombobox.Height = 20;
                    }
                }
                else
                {
                    row_trencung.Height = 10 + Settings.Height_Notch;
                    row_gridCombobox.Height = 10 + Settings.Height_Notch;
                }
            }
            else
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    row_gridCombobox.Height = 20;
                }
                else
                {
                    // On Android phones, a notch height of zero or less gets 20 plus that value,
                    // so 0 gives 20. A positive notch gets only 10 added, so 24 gives 34.
                    if (Settings.Height_Notch <= 0)
                    {
                        row_trencung.Height = 20 + Settings.Height_Notch;
                        row_gridCombobox.Height = 20 + Settings.Height_Notch;
                    }
                    else
                    {
                        row_trencung.Height = 10 + Settings.Height_Notch;
                        row_gridCombobox.Height = 10 + Settings.Height_Notch;
                    }
                }
            }
            // An interstitial ad is shown only when both BoQuaQuangCao and IsPro are false. The
            // same check comes before every ad in this view.
            if (!Settings.BoQuaQuangCao)
            {
                if (!Settings.IsPro)
                {
                    var adInterstitial = DependencyService.Get<IAdInterstitial>();
                    adInterstitial.ShowAd();
                }
            }
        }
        /// <summary>
        /// Shows the full list again. It hides both overlay panels and clears both ids, but leaves
        /// the address button captions as they are. Only the two language values set the captions;
        /// any other NgonNgu keeps what the XAML set.
        /// </summary>
        public async Task LoadAsync()
        {
            abs.Children.Remove(gridCombobox);
            abs.Children.Remove(grid_matketnoi);
            double fontsize = Settings.fonsize;
            // List rows use 80% of the app font size, so 15 becomes 12. The search and filter
            // loads do the same.
            fontsize = fontsize * 0.8;
            id_tinhthanh = 0;
            id_quanhuyen = 0;
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Danh sách gara";
                lbDiaChi.Text = "Đ/c:";
                btnTinhThanh.Text = "Tỉnh thành";
                btnQuanHuyen.Text = "Quận huyện";
                txtTimKiem.Placeholder = "Tìm theo tên hoặc sđt";
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Garages";
                lbDiaChi.Text = "Ad:";
                btnTinhThanh.Text = "City";
                btnQuanHuyen.Text = "District";
                txtTimKiem.Placeholder = "Name or phone number";
            }
            // The request keeps the zeros set just above, so this load never filters by address.
            ThinItem item = await App.ThinManager.GetDataAsync("39❖" + id_tinhthanh.ToString() + "❖" + id_quanhuyen.ToString());
            // A null Id means no data came back. On iOS the network state is read once before the
            // same request is retried. If the second try also fails, the no-connection panel is
            // shown and the list is left as it was.
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    _ = Connectivity.NetworkAccess;
                }
                item = await App.ThinManager.GetDataAsync("39❖" + id_tinhthanh.ToString() + "❖" + id_quanhuyen.ToString());
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }

            DataTable dt = null;

            dt = JsonConvert.DeserializeObject<DataTable>(item.name);
            _DanhSachGaraModel = new ObservableCollection<DanhSachGaraModel>();
            // STT is a 1-based row number. XepHang becomes an image name, so a xephang of 3 gives
            // "star_3.png". id_gara goes through Convert.ToInt32, so a value that is not a number
            // throws here.
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                _DanhSachGaraModel.Add(new DanhSachGaraModel()
                {
                    STT = (i + 1).ToString(),
                    id_gara = Convert.ToInt32(dt.Rows[i]["id_gara"].ToString()),
                    Ten = dt.Rows[i]["ten"].ToString(),
                    DiaChi = dt.Rows[i]["ghichu"].ToString(),
                    SDT = dt.Rows[i]["sdt1"].ToString(),
                    XepHang = "star_" + dt.Rows[i]["xephang"].ToString() + ".png",
                    fontsize = fontsize
                });
            }
            // A new collection is assigned rather than the old one cleared, so the list swaps all
            // its rows at once.
            lst.ItemsSource = _DanhSachGaraModel;
            dt.Dispose();
        }

        
        /// <summary>
        /// Passing true shows the loading overlay and raises it above the other children of abs;
        /// passing false stops it and hides it.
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
        /// Hides the spinner and puts the no-connection panel on top. The Contains check keeps the
        /// panel from being added twice when several loads fail.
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
        /// Retrying calls LoadAsync, which removes the no-connection panel first. It also clears
        /// both ids, so a retry always brings back the unfiltered list.
        /// </summary>
        private async void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
            await LoadAsync();
        }
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            // The search text is cleared before leaving. Back is raised with a null sender and
            // null arguments.
            txtTimKiem.Text = "";
            this.Back.Invoke(null, null);
        }

        private async void btnTinhThanh_Clicked(object sender, EventArgs e)
        {
            chon_tinhthanh_quanhuyen = true;
            await LoadComboboxAsync();
        }

        /// <summary>
        /// A district list only makes sense once an id_tinhthanh is chosen. Without one, the
        /// message text is sent to ThongBao as the sender argument, so listeners must read the text
        /// from there.
        /// </summary>
        private async void btnQuanHuyen_Clicked(object sender, EventArgs e)
        {
            if (id_tinhthanh == 0)
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    this.ThongBao.Invoke("Chưa chọn tỉnh thành", null);
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    this.ThongBao.Invoke("No province selected", null);
                }
            }
            else
            {
                chon_tinhthanh_quanhuyen = false;
                await LoadComboboxAsync();
            }
        }
        /// <summary>
        /// Runs the text search together with the current id_tinhthanh and id_quanhuyen. Spaces are
        /// trimmed from both ends of the text before it is sent.
        /// </summary>
        private async Task Load_TimKiemAsync()
        {
            double fontsize = Settings.fonsize;
            fontsize = fontsize * 0.8;
            // Runs on every keystroke, so several requests may be in flight; each fills the new
            // collection it makes after its answer, and whichever finishes last sets the list.
            // Text length is capped at 15 by the entry.
            ThinItem item = await App.ThinManager.GetDataAsync("40❖" + id_tinhthanh.ToString() + "❖" + id_quanhuyen.ToString() + "❖" + txtTimKiem.Text.TrimEnd().TrimStart());
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    _ = Connectivity.NetworkAccess;
                }
                item = await App.ThinManager.GetDataAsync("40❖" + id_tinhthanh.ToString() + "❖" + id_quanhuyen.ToString() + "❖" + txtTimKiem.Text.TrimEnd().TrimStart());
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }

            DataTable dt = null;

            dt = JsonConvert.DeserializeObject<DataTable>(item.name);
            _DanhSachGaraModel = new ObservableCollection<DanhSachGaraModel>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                _DanhSachGaraModel.Add(new DanhSachGaraModel()
                {
                    STT = (i + 1).ToString(),
                    id_gara = Convert.ToInt32(dt.Rows[i]["id_gara"].ToString()),
                    Ten = dt.Rows[i]["ten"].ToString(),
                    DiaChi = dt.Rows[i]["ghichu"].ToString(),
                    SDT = dt.Rows[i]["sdt1"].ToString(),
                    XepHang = "star_" + dt.Rows[i]["xephang"].ToString() + ".png",
                    fontsize = fontsize
                });
            }
            lst.ItemsSource = _DanhSachGaraModel;
            dt.Dispose();
            // Unlike the other list loads, every successful search also shows an ad when allowed,
            // so typing can show one per keystroke.
            if (!Settings.BoQuaQuangCao)
            {
                if (!Settings.IsPro)
                {
                    var adInterstitial = DependencyService.Get<IAdInterstitial>();
                    adInterstitial.ShowAd();
                }
            }
        }

        private async void btnTimKiem_Clicked(object sender, EventArgs e)
        {
            await Load_TimKiemAsync();
        }

        private async void txtTimKiem_TextChanged(object sender, EventArgs e)
        {
            await Load_TimKiemAsync();
        }

        private void TimKiem_Clicked(object sender, EventArgs e)
        {
            txtTimKiem.Focus();
        }

        /// <summary>
        /// Reloads the list using only the two ids. It does not send the search text, so any text
        /// in txtTimKiem has no effect on this result.
        /// </summary>
        private async Task TimKiemTheoTinhThanhVaQuanHuyenAsync()
        {
            double fontsize = Settings.fonsize;
            fontsize = fontsize * 0.8;
            ThinItem item = await App.ThinManager.GetDataAsync("39❖" + id_tinhthanh.ToString() + "❖" + id_quanhuyen.ToString());
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    _ = Connectivity.NetworkAccess;
                }
                item = await App.ThinManager.GetDataAsync("39❖" + id_tinhthanh.ToString() + "❖" + id_quanhuyen.ToString());
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable dt = null;
            dt = JsonConvert.DeserializeObject<DataTable>(item.name);
            _DanhSachGaraModel = new ObservableCollection<DanhSachGaraModel>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                _DanhSachGaraModel.Add(new DanhSachGaraModel()
                {
                    STT = (i + 1).ToString(),
                    id_gara = Convert.ToInt32(dt.Rows[i]["id_gara"].ToString()),
                    Ten = dt.Rows[i]["ten"].ToString(),
                    DiaChi = dt.Rows[i]["ghichu"].ToString(),
                    SDT = dt.Rows[i]["sdt1"].ToString(),
                    XepHang = "star_" + dt.Rows[i]["xephang"].ToString() + ".png",
                    fontsize = fontsize
                });
            }
            lst.ItemsSource = _DanhSachGaraModel;
            dt.Dispose();
        }
        /// <summary>
        /// Fills the selection panel with either the id_tinhthanh list or the districts of the
        /// current id_tinhthanh. It then slides the panel in. If both tries fail, the method
        /// returns before the panel opens.
        /// </summary>
        private async Task LoadComboboxAsync()
        {
            double fontsize = Settings.fonsize;
            if (chon_tinhthanh_quanhuyen)
            {
                ThinItem item = await App.ThinManager.GetDataAsync("41❖0");
                if (item.Id == null)
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        _ = Connectivity.NetworkAccess;
                    }
                    item = await App.ThinManager.GetDataAsync("41❖0");
                    if (item.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }

                DataTable dt = null;

                dt = JsonConvert.DeserializeObject<DataTable>(item.name);
                model = new ObservableCollection<MyComboBoxViewModel>();
                // ItemsSource is cleared before the new rows are built, so the old rows are not
                // shown while the new list is being filled.
                lst_combobox.ItemsSource = null;
                foreach (DataRow row in dt.Rows)
                {
                    model.Add(new MyComboBoxViewModel()
                    {
                        id_noiDung = Convert.ToInt32(row["id_tinhthanh"].ToString()),
                        noiDung = row["ten"].ToString()
                    });
                }

                lst_combobox.ItemsSource = model;
            }
            else
            {
                ThinItem item = await App.ThinManager.GetDataAsync("42❖" + id_tinhthanh.ToString());
                if (item.Id == null)
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        _ = Connectivity.NetworkAccess;
                    }
                    item = await App.ThinManager.GetDataAsync("42❖" + id_tinhthanh.ToString());
                    if (item.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }

                DataTable dt = null;

                dt = JsonConvert.DeserializeObject<DataTable>(item.name);
                // The district list is kept in a local collection. The model field holds only the
                // last id_tinhthanh list.
                ObservableCollection<MyComboBoxViewModel> model_quanhuyen = new ObservableCollection<MyComboBoxViewModel>();
                lst_combobox.ItemsSource = null;
                foreach (DataRow row in dt.Rows)
                {
                    model_quanhuyen.Add(new MyComboBoxViewModel()
                    {
                        id_noiDung = Convert.ToInt32(row["id_quanhuyen"].ToString()),
                        noiDung = row["ten"].ToString()
                    });
                }

                lst_combobox.ItemsSource = model_quanhuyen;
            }

            // The panel is added only if it is not already there. Then it slides from where it is
            // to the origin over 200 ms; closing slides it back out to x = w.
            if (!abs.Children.Contains(gridCombobox))
            {
                abs.Children.Add(gridCombobox);
            }
            await gridCombobox.TranslateTo(0, 0, 200);
        }

        /// <summary>
        /// Uses chon_tinhthanh_quanhuyen to decide which id the tapped row sets. Then it reloads
        /// the list with the ids and closes the panel. A null item skips straight to closing.
        /// </summary>
        private async void Lst_combobox_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            MyComboBoxViewModel item = (MyComboBoxViewModel)e.Item;
            if (item != null)
            {
                if (chon_tinhthanh_quanhuyen)
                {
                    btnTinhThanh.Text = item.noiDung;

                    id_tinhthanh = item.id_noiDung;
                    // A new id_tinhthanh clears id_quanhuyen and resets its caption, so a district
                    // from the old id_tinhthanh cannot stay in the filter.
                    id_quanhuyen = 0;
                    if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    {
                        btnQuanHuyen.Text = "Quận huyện";
                    }
                    else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    {
                        btnQuanHuyen.Text = "District";
                    }
                }
                else
                {
                    btnQuanHuyen.Text = item.noiDung;
                    id_quanhuyen = item.id_noiDung;
                    if (!Settings.BoQuaQuangCao)
                    {
                        if (!Settings.IsPro)
                        {
                            var adInterstitial = DependencyService.Get<IAdInterstitial>();
                            adInterstitial.ShowAd();
                        }
                    }
                }
                // The list is reloaded before the panel slides out, so the panel stays open until
                // the request finishes or fails.
                await TimKiemTheoTinhThanhVaQuanHuyenAsync();
            }
            await gridCombobox.TranslateTo(this.w, 0, 200);
            // The panel leaves abs only after the slide ends; the next LoadComboboxAsync adds it
            // back.
            if (abs.Children.Contains(gridCombobox))
            {
                abs.Children.Remove(gridCombobox);
            }
        }

        /// <summary>
        /// Leaving the panel without a choice clears the level being chosen. For id_tinhthanh both
        /// ids and both captions reset; for id_quanhuyen only that id and its caption reset. The
        /// list is then reloaded with what remains.
        /// </summary>
        private async void BtnBack_combobox_Clicked(object sender, EventArgs e)
        {
            if (chon_tinhthanh_quanhuyen)
            {
                id_tinhthanh = 0;
                id_quanhuyen = 0;
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    btnTinhThanh.Text = "Tỉnh thành";
                    btnQuanHuyen.Text = "Quận huyện";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    btnTinhThanh.Text = "City";
                    btnQuanHuyen.Text = "District";
                }
            }
            else
            {
                id_quanhuyen = 0;
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    btnQuanHuyen.Text = "Quận huyện";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    btnQuanHuyen.Text = "District";
                }
            }
            // The reload runs even when nothing was chosen before, so pressing back always fetches
            // the list again before the panel closes.
            await TimKiemTheoTinhThanhVaQuanHuyenAsync();
            await gridCombobox.TranslateTo(this.w, 0, 200);
            if (abs.Children.Contains(gridCombobox))
            {
                abs.Children.Remove(gridCombobox);
            }

        }
    }
}
