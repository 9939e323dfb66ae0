/*
 * Shows the user's vehicle list. Load fetches the user's vehicle table through App.ThinManager,
 * then makes one more fetch per existing vehicle for its odometer value, and binds the resulting
 * rows to the ListView. Layout sizes scale with Settings.fonsize and the notch height. The ad
 * banner is hidden when ads are skipped or the user is pro. The menu overlay and the
 * connection-failure panel are shown by adding them to the children of abs and hidden by removing
 * them. Navigation is left to the host through the Back, TaoMoi, TaoMoi_Thucong and SelectedItem
 * events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlTypes;
using myvehicles.Models;
using myvehicles.StaticClasses;
using myvehicles.ViewModels;
using myvehicles.Service;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace myvehicles.CustomViews
{
    public partial class DanhSachPhuongTienView : ContentView
    {
        /// <summary>
        /// These events are raised for the host to handle; the view itself never navigates.
        /// </summary>
        public event EventHandler Back;
        public event EventHandler TaoMoi;
        public event EventHandler SelectedItem;
        public event EventHandler TaoMoi_Thucong;
        SqlInt32 id_user;
        /// <summary>
        /// Load replaces this with a new instance on each call, so rows from an earlier load are
        /// never mixed in.
        /// </summary>
        private ObservableCollection<DanhSachPhuongTienModel> _DanhSachPhuongTienModel { get; set; }
        public DanhSachPhuongTienView()
        {
            InitializeComponent();
            // The overlays start detached, so they neither draw nor catch taps until a menu tap or
            // a failed fetch adds them back.
            abs.Children.Remove(grid_matketnoi);
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            double fonsize = Settings.fonsize;
            lbLoaiXe.FontSize = fonsize;
            lbHangXe.FontSize = fonsize;
            lbBienSo.FontSize = fonsize;
            lbSoKM.FontSize = fonsize;
            // The header and rows scale with the font size. For example, fonsize 15 gives a
            // 60-unit header and 45-unit rows. The int cast drops any fraction from the row
            // height.
            cot_tieude.Height = fonsize * 4;
            lst.RowHeight = (int)(fonsize * 3);

            // The top spacer defaults to 10. iOS tablets with h_myvehicles of at least 812 get 40,
            // and other tablets get 10 plus the notch. Phones not on iOS get 10 plus the notch, or
            // 20 when there is no notch. iOS phones keep 10.
            row_trencung.Height = 10;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    if (Settings.h_myvehicles >= 812)
                    {
                        row_trencung.Height = 40;
                    }
                }
                else
                {
                    row_trencung.Height = 10 + Settings.Height_Notch;
                }
            }
            else
            {
                if (Device.RuntimePlatform != "iOS")
                {
                    if (Settings.Height_Notch > 0)
                    {
                        row_trencung.Height = 10 + Settings.Height_Notch;
                    }
                    else
                    {
                        row_trencung.Height = 20 + Settings.Height_Notch;
                    }
                }
            }

            // When ads are off, the banner row shrinks to 10. Otherwise it reserves 60 units and
            // sets the ad unit.
            if (Settings.BoQuaQuangCao == true || Settings.IsPro == true)
            {
                row_admob_banner.Height = 10;
                admob_banner.IsVisible = false;
            }
            else
            {
                admob_banner.AdUnitId = Admob_id.id_banner;
                row_admob_banner.Height = 60;
            }
        }

        public async void Load(SqlInt32 id)
        {
            // The retry button reruns Load, so the failure panel from an earlier attempt is
            // cleared first.
            abs.Children.Remove(grid_matketnoi);

            // This only ever hides the banner and never shows it again if the settings change
            // back.
            if (Settings.BoQuaQuangCao == true || Settings.IsPro==true)
            {
                row_admob_banner.Height = 10;
                admob_banner.IsVisible = false;
            }

            id_user = id;
            // Row text uses 80% of the base font size.
            double fonsize = Settings.fonsize * 0.8;
            // Any other NgonNgu value leaves the label text as set in XAML.
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Danh sách phương tiện";
                lbLoaiXe.Text = "Loại";
                lbHangXe.Text = "Tên";
                lbBienSo.Text = "Biển số";
                lbSoKM.Text = "Km/ODO\n(km)";
                lbTaoMoiXeMay.Text = "Thêm xe máy";
                lbTaoMoiOto_thucong.Text = "Thêm ô tô";
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Vehicles list";
                lbLoaiXe.Text = "Sort";
                lbHangXe.Text = "Name";
                lbBienSo.Text = "License plates";
                lbSoKM.Text = "Km/ODO\n(km)";
                lbTaoMoiXeMay.Text = "Add new motor";
                lbTaoMoiOto_thucong.Text = "Add car";
            }

            _DanhSachPhuongTienModel = new ObservableCollection<DanhSachPhuongTienModel>();

            // A null Id counts as a failed fetch. The fetch is tried once more, and if that also
            // fails the failure panel is shown and Load returns without touching ItemsSource.
            ThinItem thinItem = await App.ThinManager.GetDataAsync("9❖" + Settings.id_user_myvehicles);
            if (thinItem.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var current = Connectivity.NetworkAccess;
                }
                thinItem = await App.ThinManager.GetDataAsync("9❖" + Settings.id_user_myvehicles);
                if (thinItem.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            // The name field carries a JSON table. Each row is one vehicle, read through its
            // tontai, id_phuongtien, id_loaiphuongtien, ten, nhanhieu and bienso columns.
            DataTable _dt = JsonConvert.DeserializeObject<DataTable>(thinItem.name);
            for (int i = 0; i < _dt.Rows.Count; i++)
            {
                // Only rows with tontai set are listed, and each one costs another fetch.
                if((bool)_dt.Rows[i]["tontai"]==true)
                {
                    // This uses the same retry-once rule. A failure on any single vehicle abandons
                    // the whole list, including rows already built.
                    thinItem = await App.ThinManager.GetDataAsync("10❖" + _dt.Rows[i]["id_phuongtien"].ToString());
                    if (thinItem.Id == null)
                    {
                        if (Device.RuntimePlatform == "iOS")
                        {
                            var current = Connectivity.NetworkAccess;
                        }
                        thinItem = await App.ThinManager.GetDataAsync("10❖" + _dt.Rows[i]["id_phuongtien"].ToString());
                        if (thinItem.Id == null)
                        {
                            Load_MatKetNoi();
                            return;
                        }
                    }
                    DataTable _dt_ptid = JsonConvert.DeserializeObject<DataTable>(thinItem.name);
                    // The odometer value comes from the first row of the vehicle's own table. N0
                    // adds culture group separators, so 12345 becomes "12,345" under en-US.
                    int sokm = Convert.ToInt32(_dt_ptid.Rows[0]["sokm"].ToString());
                    string sokm_fortmat = sokm.ToString("N0");
                    // Type 1 gets the motorbike icon and its ten as the name. Every other type
                    // gets the car icon.
                    if (Convert.ToInt32(_dt.Rows[i]["id_loaiphuongtien"].ToString()) == 1)
                    {
                        _DanhSachPhuongTienModel.Add(new DanhSachPhuongTienModel
                        {
                            id_phuongtien = Convert.ToInt32(_dt.Rows[i]["id_phuongtien"].ToString()),
                            LoaiXe = "icon_moto_mau.png",
                            nhanhieu = _dt.Rows[i]["ten"].ToString(),
                            bienso = _dt.Rows[i]["bienso"].ToString(),
                            sokm = sokm_fortmat,
                            fonsize = fonsize
                        });
                    }
                    else
                    {
                        // The car name falls back from nhanhieu to ten, and then to a fixed
                        // default when both are empty.
                        string nhanhieu = _dt.Rows[i]["nhanhieu"].ToString();
                        if (nhanhieu == "")
                        {
                            nhanhieu = _dt.Rows[i]["ten"].ToString();
                            if (nhanhieu == "") nhanhieu = "Ô tô";
                        }
                        _DanhSachPhuongTienModel.Add(new DanhSachPhuongTienModel
                        {
                            id_phuongtien = Convert.ToInt32(_dt.Rows[i]["id_phuongtien"].ToString()),
                            LoaiXe = "icon_car_mau.png",
                            nhanhieu = nhanhieu,
                            bienso = _dt.Rows[i]["bienso"].ToString(),
                            sokm = sokm_fortmat,
                            fonsize = fonsize
                        });
                    }
                    _dt_ptid.Dispose();
                }
            }
            // The list is bound only after every row is built, so it appears all at once.
            lst.ItemsSource = _DanhSachPhuongTienModel;
            _dt.Dispose();
        }

        /// <summary>
        /// True shows the spinner overlay and raises it above the other children, and false hides
        /// it.
        /// </summary>
        public void Loading(Boolean _tt)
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
        /// The Contains check keeps the panel from being added twice on repeated failures. Raising
        /// it puts it above the list and any open menu.
        /// </summary>
        void Load_MatKetNoi()
        {
            Loading(false);
            if (abs.Children.Contains(grid_matketnoi) == false)
            {
                abs.Children.Add(grid_matketnoi);
            }
            abs.RaiseChild(grid_matketnoi);
        }

        private void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
            // The reload uses the stored user id from Settings.
            Load(Settings.id_user_myvehicles);
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Back(sender, e);
        }

        private void btnMenu_Clicked(object sender, EventArgs e)
        {
            // The backdrop is added before the menu so the menu draws on top of it.
            abs.Children.Add(lbNen);
            abs.Children.Add(absMenu);
        }

        private void Lst_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            DanhSachPhuongTienModel _PhuongTien = (DanhSachPhuongTienModel)e.Item;
            // The vehicle id is passed as the sender and the args are null, so handlers must cast
            // the sender to read it.
            SelectedItem(_PhuongTien.id_phuongtien, null);
        }

        private void Nen_Clicked(object sender, EventArgs e)
        {
            // Tapping the backdrop closes the menu.
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
        }

        private void TaoMoiXeMay_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            // The menu is closed before raising the event. The sender is true and the original
            // click args are passed on.
            TaoMoi(true, e);
        }

        private void TaoMoiOto_thucong_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(lbNen);
            abs.Children.Remove(absMenu);
            TaoMoi_Thucong(true, e);
        }
    }
}
