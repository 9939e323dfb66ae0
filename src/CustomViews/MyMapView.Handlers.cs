/*
 * Drives the map screen: loading items near the device, the side list, the type picker, the
 * slide-out menu and popups. Load_DanhSachTin reads the last known position and fetches a JSON
 * table from App.ThinManager. Each row becomes one map pin, one entry in dsTinHienThi and one list
 * row, and the list panel is then sized to fit them. The counter lanTai_DanhSachTin is shared by
 * all calls, so a newer load stops an older one. Handlers show and hide overlays by adding or
 * removing children of abs, slide them with TranslateTo, or raise events such as NhapSoKm for
 * other screens.
 */
using myvehicles.ViewModels;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using myvehicles.StaticClasses;
using myvehicles.Models;
using Position = Xamarin.Forms.Maps.Position;

namespace myvehicles.CustomViews
{
    public partial class MyMapView : ContentView
    {
        #region Loading

        /// <summary>
        /// Runs as async void, so callers cannot await it and exceptions never reach them. Every
        /// failure ends in the catch blocks below, which hide the loading indicator; the last one,
        /// for any failure but a missing feature or a denied permission, also shows the
        /// lost-connection view. A reload started while an earlier one still waits makes the
        /// earlier one stop at its next step, so overlapping reloads never mix pins and rows.
        /// </summary>
        public async void Load_DanhSachTin()
        {
            var fonsize = Settings.fonsize;
            // The counter goes up on every call and lan keeps this call's value. After each await,
            // a mismatch means a later call has started, and this one returns before touching pins
            // or rows.
            int lan = ++lanTai_DanhSachTin;
            // A new collection is made on every call, so rows from an earlier load never mix in.
            // It is bound to the list only after every row has been added.
            _DanhSachTinTuc_NguoiDungModel = new ObservableCollection<DanhSachTinTuc_NguoiDungModel>();
            try
            {
                var position = await Geolocation.GetLastKnownLocationAsync();
                if (lan != lanTai_DanhSachTin) return;
                // Pins are removed from index 0 until none are left. CustomPins and dsTinHienThi
                // are replaced, so all three lists start empty and stay in step, since each row
                // adds one entry to each.
                while (map.Pins.Count > 0)
                {
                    map.Pins.RemoveAt(0);
                }
                map.CustomPins = new List<Interface.CustomPin>();
                dsTinHienThi = new List<int>();
                // With no known position, the pins stay cleared and the list keeps its previous
                // ItemsSource.
                if (position != null)
                {
                    // The key joins a code with the latitude and longitude using the separator
                    // character. The coordinates use the current culture's ToString, so their
                    // decimal mark follows the device culture.
                    var item = await App.ThinManager.GetDataAsync("50❖"+position.Latitude.ToString()+"❖"+position.Longitude.ToString());
                    // A null Id counts as a failed request. The request is retried once, and a
                    // second failure shows the lost-connection view and returns without binding
                    // any rows.
                    if (item.Id == null)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            var current = Connectivity.NetworkAccess;
                        }
                        item = await App.ThinManager.GetDataAsync("50❖"+position.Latitude.ToString()+"❖"+position.Longitude.ToString());
                        if (item.Id == null)
                        {
                            Load_MatKetNoi();
                            return;
                        }
                    }
                    if (lan != lanTai_DanhSachTin) return;
                    // item.name carries the table as JSON. The loop reads the columns noidung,
                    // latitude, longitude, id_loaitin, id_tin_nguoidung, date and a type-name
                    // column whose suffix is ngonngu.
                    DataTable dataTable = JsonConvert.DeserializeObject<DataTable>(item.name);
                    if(dataTable != null)
                    {
                        double lat = 0;
                        double lon = 0;
                        var pos = new Position();

                        for (int l = 0; l < dataTable.Rows.Count; l++)
                        {
                            string noidung;
                            // This is a direct cast, so a noidung cell that is not a string throws
                            // and ends in the general catch below.
                            noidung = (string)dataTable.Rows[l]["noidung"];
                            var lat_strin = dataTable.Rows[l]["latitude"].ToString();
                            var lon_strin = dataTable.Rows[l]["longitude"].ToString();
                            // Coordinates may come with a point or a comma as the decimal mark.
                            // ConvertToDouble accepts both.
                            lat = ConvertToDouble(lat_strin);
                            lon = ConvertToDouble(lon_strin);
                            // lay cac gia tri khac de dua vao item

                            pos = new Position(lat, lon);
                            // Each row waits for its own reverse-geocode lookup, so rows are added
                            // one at a time in table order. The counter is checked again after
                            // every lookup.
                            var addr = await new Geocoder().GetAddressesForPositionAsync(pos);
                            if (lan != lanTai_DanhSachTin) return;

                            // This is the first address string, or null when the lookup finds
                            // none. The pin then has no address.
                            var address = addr.FirstOrDefault();

                            // id_loaitin becomes the pin's loai and is also recorded in
                            // dsTinHienThi at the same index as the pin.
                            int traffic = Convert.ToInt32(dataTable.Rows[l]["id_loaitin"].ToString());
                            Interface.CustomPin pin = new Interface.CustomPin
                            {
                                loai = traffic,
                                Name = noidung,
                                Label = noidung,
                                Address = address,
                                Type = PinType.Place,
                                Position = pos,
                            };

                            map.CustomPins.Add(pin);
                            map.Pins.Add(pin);
                            dsTinHienThi.Add(traffic);
                            // thoigian keeps only the hour and minute of date. fontsize2 is 80
                            // percent of the font size, so 15 gives 12.
                            _DanhSachTinTuc_NguoiDungModel.Add(new DanhSachTinTuc_NguoiDungModel
                            {
                                id_tintuc_nguoidung = Convert.ToInt32(dataTable.Rows[l]["id_tin_nguoidung"].ToString()),
                                loaitin = dataTable.Rows[l]["ten_loaitintuc" + ngonngu].ToString(),
                                diadiem = noidung,
                                thoigian = Convert.ToDateTime(dataTable.Rows[l]["date"]).ToString("HH:mm"),
                                fontsize = fonsize,
                                fontsize2 = fonsize * 0.8
                            });
                        }
                    }

                    // With no rows (or no table), the list panel is taken off the layout. Otherwise
                    // it is sized to fit every row.
                    if (dataTable == null || dataTable.Rows.Count == 0)
                    {
                        if (abs.Children.Contains(absDanhSachTin))
                        {
                            abs.Children.Remove(absDanhSachTin);
                        }
                    }
                    else
                    {
                        // Every row gets the height chieucao1hang, and the panel is that height
                        // times the row count: 50 and 4 rows give 200. The panel sits at x 20 and
                        // y equal to 5 percent of h plus 60, so h 800 puts it at 100. The list and
                        // its background take the panel width less 20, and the toggle button fills
                        // that last 20-wide strip at 50 high.
                        lstDanhSachTin.RowHeight = (int)chieucao1hang;
                        chieudaidanhsachbangtin = chieucao1hang * dataTable.Rows.Count;
                        AbsoluteLayout.SetLayoutBounds(absDanhSachTin, new Rectangle(20, ((h * 0.05) + 40 + 20), chieurongdanhsachbangtin, chieudaidanhsachbangtin));
                        AbsoluteLayout.SetLayoutBounds(lstDanhSachTin, new Rectangle(0, 0, chieurongdanhsachbangtin - 20, 1));
                        AbsoluteLayout.SetLayoutBounds(lbNenDanhSachTin, new Rectangle(0, 0, chieurongdanhsachbangtin - 20, 1));
                        AbsoluteLayout.SetLayoutBounds(btnAnHienDanhSachTin, new Rectangle((chieurongdanhsachbangtin - 20), 0, 20, 50));

                        if (!abs.Children.Contains(absDanhSachTin))
                        {
                            abs.Children.Add(absDanhSachTin);
                        }
                    }
                    lstDanhSachTin.ItemsSource = _DanhSachTinTuc_NguoiDungModel;
                    // The table is disposed only after its values have been copied into pins and
                    // rows.
                    dataTable?.Dispose();
                }
            }
            catch (FeatureNotSupportedException)
            {
                // Handle not supported on device exception
                Loading(false);
            }
            catch (PermissionException)
            {
                Loading(false);
                // Handle permission exception
            }
            catch (Exception)
            {
                // Any other failure, including a bad cell value or a failed conversion, shows the
                // lost-connection view.
                Load_MatKetNoi();
            }
        }

        /// <summary>
        /// Parses a coordinate that may use a point or a comma as the decimal mark. "10.5" has no
        /// comma and is parsed with the invariant culture to 10.5. "10,5" has both marks replaced
        /// by the culture's separator and is then parsed with the current culture.
        /// </summary>
        private double ConvertToDouble(string s)
        {
            // The number decimal separator of the current culture stands in for the decimal mark.
            char systemSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            // A null string skips every parse and returns 0.
            double result = 0;
            try
            {
                if (s != null)
                    if (!s.Contains(","))
                        result = double.Parse(s, CultureInfo.InvariantCulture);
                    else
                        result = Convert.ToDouble(s.Replace(".", systemSeparator.ToString()).Replace(",", systemSeparator.ToString()));
            }
            catch (Exception)
            {
                try
                {
                    // The first fallback parses the string unchanged with the current culture.
                    result = Convert.ToDouble(s);
                }
                catch
                {
                    try
                    {
                        // The last fallback swaps the two marks, using ';' as a placeholder so the
                        // second replace does not undo the first: "1.234,5" becomes "1,234.5". If
                        // this also fails, a plain Exception is thrown to the caller.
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

        #region Button Events

        /// <summary>
        /// anHien_DsTin true means the panel is showing. It then slides left by its own width, or
        /// back to x 0 when hidden. The duration in milliseconds equals the panel width, so a width
        /// of 300 takes 300 ms. The list is reloaded after every toggle.
        /// </summary>
        private async void btnAnHienDanhSachTin_Clicked(object sender, EventArgs e)
        {
            if (anHien_DsTin) // neu an
            {
                await absDanhSachTin.TranslateTo(-chieurongdanhsachbangtin, 0, (uint)chieurongdanhsachbangtin);
                btnAnHienDanhSachTin.Source = ImageSource.FromFile("xanh_sangphai.png");
                anHien_DsTin = false;
            }
            else
            {
                await absDanhSachTin.TranslateTo(0, 0, (uint)chieurongdanhsachbangtin);
                btnAnHienDanhSachTin.Source = ImageSource.FromFile("xanh_sangtrai.png");
                anHien_DsTin = true; 
            }
            Load_DanhSachTin();
        }

        /// <summary>
        /// Uses the haversine formula on coordinates in degrees, scaled by 6360. From (0,0) to
        /// (0,1): lng is 0.017453 rad, a is about 7.615e-5, c is about 0.017453, and d is about
        /// 111.0.
        /// </summary>
        public double distanceBetween2Points(double la1, double lo1, double la2, double lo2)
        {
            double lat = (la2 - la1) * ((Math.PI / 180));
            double lng = (lo2 - lo1) * ((Math.PI / 180));
            double latgoc1 = (la1) * ((Math.PI / 180));
            double latgoc2 = (la2) * ((Math.PI / 180));
            var a = Math.Sin(lat / 2) * Math.Sin(lat / 2) + Math.Cos(latgoc1) * Math.Cos(latgoc2) * Math.Sin(lng / 2) * Math.Sin(lng / 2);
            // Atan2 of sqrt(a) and sqrt(1 - a) gives the central angle between the points. a stays
            // between 0 and 1 for real coordinates.
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            double d = 6360 * c;
            return Math.Abs(d);
        }

        /// <summary>
        /// Only rows whose id_tintuc_nguoidung is above 2 open the purchase grid. Rows with 2 or
        /// less, or a null item, do nothing.
        /// </summary>
        private void LstDanhSachTin_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                var nguoidung = ((DanhSachTinTuc_NguoiDungModel)e.Item).id_tintuc_nguoidung;
                if (nguoidung > 2)
                {
                    abs.Children.Add(grid_muahang);
                }
            }
        }

        private void btnNhapODO_Clicked(object sender, EventArgs e)
        {
            AnTieuDe();
            // Both arguments are null, and subscribers to NhapSoKm handle the rest.
            NhapSoKm.Invoke(null, null);
        }

        private async void btnTaoTinMoi_Clicked(object sender, EventArgs e)
        {
            await LoadComboboxAsync();
        }

        /// <summary>
        /// With no last known location, position is null and the exception is swallowed, so the map
        /// stays where it is. Otherwise the map centres on the device with a one-mile radius.
        /// </summary>
        private async void ViTriHienTai_Clicked(object sender, EventArgs e)
        {
            try
            {
                var position = await Geolocation.GetLastKnownLocationAsync();
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), Distance.FromMiles(1)));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Flips the sound setting and shows the icon for the new state.
        /// </summary>
        private void btnAmThanh_Clicked(object sender, EventArgs e)
        {
            if (!Settings.IsDocAmThanh)
            {
                Settings.IsDocAmThanh = true;
                btnAmThanh.Source = "ico_sound.png";
            }
            else
            {
                Settings.IsDocAmThanh = false;
                btnAmThanh.Source = "ico_mute.png";
            }
        }

        /// <summary>
        /// btnNen is added before absMenu so the menu is drawn above it and a tap outside the menu
        /// reaches btnNen, whose handler closes the menu. The menu then slides to x chieurongmenu
        /// over 300 ms.
        /// </summary>
        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            if (!abs.Children.Contains(btnNen))
            {
                abs.Children.Add(btnNen);
            }
            if (!abs.Children.Contains(absMenu))
            {
                abs.Children.Add(absMenu);
            }
            await absMenu.TranslateTo(chieurongmenu, 0, 300);
        }

        private async void btnMenu_Clicked(object sender, EventArgs e)
        {
            await LoadComboboxAsync();
        }

        private void btnDongY_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(absPopup);
            lbPopup.Text = "";
        }

        /// <summary>
        /// Sets the text and shows absPopup. btnDongY_Clicked removes it and clears the text.
        /// </summary>
        private void Load_Popup(string str)
        {
            lbPopup.Text = str;
            abs.Children.Add(absPopup);
        }

        public void HienThiThongBao_muasanpham()
        {
            if (!Settings.BoQuaQuangCao && !Settings.IsPro)
            {
                admob_banner.AdUnitId = Admob_id.id_banner;
                row_admob_banner.Height = 60;
            }
            row_admob_banner.Height = 10;
            admob_banner.IsVisible = false;
            // This closes the purchase grid opened from the list and reloads the items.
            abs.Children.Remove(grid_muahang);
            Load_DanhSachTin();
        }

        private void btnDongY_MuaHang_Clicked(object sender, EventArgs e)
        {
            TheInAppService.PurchaseProduct(clsProductID.proId);
        }

        private void btnClose_MuaHang_Clicked(object sender, EventArgs e)
        {
            abs.Children.Remove(grid_muahang);
        }

        #endregion

        #region ComboBox


        /// <summary>
        /// Clears the chosen type and fetches the type list with the same single retry used by
        /// Load_DanhSachTin. It then binds the list and slides gridCombobox to x 0 over 200 ms.
        /// </summary>
        private async Task LoadComboboxAsync()
        {
            id_loaitintuc = 0;
            var fonsize = Settings.fonsize;
            ThinItem item = await App.ThinManager.GetDataAsync("8❖0");
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var current = Connectivity.NetworkAccess;
                }
                item = await App.ThinManager.GetDataAsync("8❖0");
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable _dt = JsonConvert.DeserializeObject<DataTable>(item.name);
            // hauto chooses the column suffix. A language other than TiengViet or TiengAnh leaves
            // hauto empty, and the lookup then uses the column "ten_loaitintuc_".
            string hauto = "";
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                hauto = "vi";
                lbTitle_combobox.Text = "Chọn loại tin tức";
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                hauto = "en";
                lbTitle_combobox.Text = "Choose a news type";
            }
            // model is rebuilt on every call, so it always holds exactly the rows of the latest
            // fetch.
            model = new ObservableCollection<MyComboBoxViewModel>();
            for (int i = 0; i < _dt.Rows.Count; i++)
            {
                model.Add(new MyComboBoxViewModel
                {
                    id_noiDung = Convert.ToInt32(_dt.Rows[i]["id_loaitintuc"].ToString()),
                    noiDung = _dt.Rows[i]["ten_loaitintuc_" + hauto].ToString()
                });
            }
            lst_combobox.ItemsSource = model;
            if (!abs.Children.Contains(gridCombobox))
            {
                abs.Children.Add(gridCombobox);
            }
            await gridCombobox.TranslateTo(0, 0, 200, null);
        }

        /// <summary>
        /// A chosen type is stored in id_loaitintuc before ThemTinTuc runs, and the picker closes
        /// afterwards. The grid slides right by w over 200 ms and is then removed from abs.
        /// </summary>
        private async void Lst_combobox_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (MyComboBoxViewModel)e.Item;
            if(item!=null)
            {
                id_loaitintuc = item.id_noiDung;
                ThemTinTuc();
            }
            await gridCombobox.TranslateTo(this.w, 0, 200, null);
            if (abs.Children.Contains(gridCombobox))
            {
                abs.Children.Remove(gridCombobox);
            }
        }

        private async void BtnBack_combobox_Clicked(object sender, EventArgs e)
        {
            // Going back clears any chosen type, so a later step sees no selection.
            id_loaitintuc = 0;
            await gridCombobox.TranslateTo(this.w, 0, 200, null);
            if (abs.Children.Contains(gridCombobox))
            {
                abs.Children.Remove(gridCombobox);
            }
        }

        #endregion

        #region Menu

        /// <summary>
        /// The menu slides to x -5 over 200 ms, and only then are the overlay and the menu removed
        /// from abs.
        /// </summary>
        private async void btnNen_Clicked(object sender, EventArgs e)
        {
            await absMenu.TranslateTo(-5, 0, 200, Easing.SinIn);
            if (abs.Children.Contains(btnNen))
            {
                abs.Children.Remove(btnNen);
            }
            if (abs.Children.Contains(absMenu))
            {
                abs.Children.Remove(absMenu);
            }
        }

        private async void TraCuu_menu_Clicked(object sender, EventArgs e)
        {
            // This slide is not awaited, so the overlay and menu are removed as soon as it starts.
            // The other menu handlers below work the same way.
            absMenu.TranslateTo(-5, 0, 200, Easing.SinIn);
            AnTieuDe();
            if (abs.Children.Contains(btnNen))
            {
                abs.Children.Remove(btnNen);
            }
            if (abs.Children.Contains(absMenu))
            {
                abs.Children.Remove(absMenu);
            }
            try
            {
                // Opens a fixed page in the system's preferred browser. Any failure is ignored,
                // and the language is reloaded either way.
                await Browser.OpenAsync("http://www.csgt.vn/m/tra-cuu-phuong-tien-vi-pham.html", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {

            }
            Load_NgonNgu();
        }

        private async void PhuongTien_menu_Clicked(object sender, EventArgs e)
        {
            absMenu.TranslateTo(-5, 0, 200, Easing.SinIn);
            AnTieuDe();
            // Unlike the other menu handlers, this one raises its event before the overlay and
            // menu are removed.
            PhuongTien.Invoke(null, null);
            if (abs.Children.Contains(btnNen))
            {
                abs.Children.Remove(btnNen);
            }
            if (abs.Children.Contains(absMenu))
            {
                abs.Children.Remove(absMenu);
            }
        }

        private async void TinNhan_menu_Clicked(object sender, EventArgs e)
        {
            absMenu.TranslateTo(-5, 0, 200, Easing.SinIn);
            AnTieuDe();
            if (abs.Children.Contains(btnNen))
            {
                abs.Children.Remove(btnNen);
            }
            if (abs.Children.Contains(absMenu))
            {
                abs.Children.Remove(absMenu);
            }
            TinNhan.Invoke(null, null);
        }
        private async void DanhSachGara_menu_Clicked(object sender, EventArgs e)
        {
            absMenu.TranslateTo(-5, 0, 200, Easing.SinIn);
            AnTieuDe();
            if (abs.Children.Contains(btnNen))
            {
                abs.Children.Remove(btnNen);
            }
            if (abs.Children.Contains(absMenu))
            {
                abs.Children.Remove(absMenu);
            }
            DanhSachGara.Invoke(null, null);
        }
        private async void LanBanh_menu_Clicked(object sender, EventArgs e)
        {
            absMenu.TranslateTo(-5, 0, 200, Easing.SinIn);
            AnTieuDe();
            if (abs.Children.Contains(btnNen))
            {
                abs.Children.Remove(btnNen);
            }
            if (abs.Children.Contains(absMenu))
            {
                abs.Children.Remove(absMenu);
            }
            NhapSoKm.Invoke(null, null);
        }

        private async void LienHe_menu_Clicked(object sender, EventArgs e)
        {
            absMenu.TranslateTo(-5, 0, 200, Easing.SinIn);
            AnTieuDe();
            if (abs.Children.Contains(btnNen))
            {
                abs.Children.Remove(btnNen);
            }
            if (abs.Children.Contains(absMenu))
            {
                abs.Children.Remove(absMenu);
            }
            LienHe.Invoke(null, null);
        }
        private async void TinTuc_menu_Clicked(object sender, EventArgs e)
        {
            absMenu.TranslateTo(-5, 0, 200, Easing.SinIn);
            AnTieuDe();
            if (abs.Children.Contains(btnNen))
            {
                abs.Children.Remove(btnNen);
            }
            if (abs.Children.Contains(absMenu))
            {
                abs.Children.Remove(absMenu);
            }
            TinTuc.Invoke(null, null);
        }

        private async void KinhDoanh_menu_Clicked(object sender, EventArgs e)
        {
            absMenu.TranslateTo(-5, 0, 200, Easing.SinIn);
            AnTieuDe();
            if (abs.Children.Contains(btnNen))
            {
                abs.Children.Remove(btnNen);
            }
            if (abs.Children.Contains(absMenu))
            {
                abs.Children.Remove(absMenu);
            }
            QuanLyChiTieu.Invoke(null, null);
        }

        private async void Settings_menu_Clicked(object sender, EventArgs e)
        {
            absMenu.TranslateTo(-5, 0, 200, Easing.SinIn);
            AnTieuDe();
            if (abs.Children.Contains(btnNen))
            {
                abs.Children.Remove(btnNen);
            }
            if (abs.Children.Contains(absMenu))
            {
                abs.Children.Remove(absMenu);
            }
            CaiDat.Invoke(null, null);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
