/*
 * A map screen control that lays out its overlays from the screen height, the font size and the
 * platform, shows or hides ads by subscription state, and reads spoken road alerts on a timer. The
 * constructor sizes the list panel and header rows and takes the optional overlays out of the
 * `abs` layout. `Load` resets those overlays, applies the language, centres the map on the last
 * known location, restarts the timer and reloads the list. The timer and `Load_NgonNgu` share
 * `ngonngu`, `_index` and `dsTinHienThi`: each tick plays the clip for the current entry, then
 * advances. `Load_NgonNgu` must run before the timer so that clip names carry the right language
 * suffix.
 */
using FFImageLoading.Forms;
using myvehicles.Interface;
using myvehicles.Models;
using myvehicles.Services;
using myvehicles.StaticClasses;
using myvehicles.Structs;
using myvehicles.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Grid;

namespace myvehicles.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyMapView : ContentView
    {
        /// <summary>
        /// Sizes passed to the constructor; `h` sets the vertical position of the list panel.
        /// </summary>
        double h = 0;
        double w = 0;
        /// <summary>
        /// Sizes derived from the font size in the constructor. For example, with a font size of 14
        /// a row is 74.2, the panel is 222.6 wide and 371 tall, and the menu is a fixed 230 wide.
        /// </summary>
        double chieurongdanhsachbangtin = 0, chieudaidanhsachbangtin = 0, chieucao1hang = 0, chieurongmenu;
        SqlInt32 id_loaitintuc = 0;
        SqlInt32 id_user;
        public event EventHandler Back;
        public event EventHandler TaoTinTuc;
        public event EventHandler DanhSachTinTuc;
        public event EventHandler DungLai;
        public event EventHandler SelectedItem;
        /// <summary>
        /// Stored by `Load` from its argument.
        /// </summary>
        public event EventHandler ThongBao;
        public event EventHandler ThongBao_ThanhCong;
        public event EventHandler TraCuu;
        public event EventHandler PhuongTien;
        public event EventHandler TinTuc;
        public event EventHandler TinNhan;
        public event EventHandler DanhSachGara;
        public event EventHandler CaiDat;
        public event EventHandler NhapSoKm;
        public event EventHandler QuanLyChiTieu;
        public event EventHandler TraPhatNguoi;
        public event EventHandler LienHe;
        /// <summary>
        /// Reset to true on every `Load`.
        /// </summary>
        bool anHien_DsTin = true;
        /// <summary>
        /// Suffix added to audio file names; `Load_NgonNgu` replaces it with "_vi" or "_en", giving
        /// for example "tacduong_vi.mp3".
        /// </summary>
        string ngonngu = "vi";
        IAudioPlayerService _audioPlayer;
        /// <summary>
        /// The token source of the running timer; `StopDemThoiGianGGS` swaps in a fresh one and
        /// cancels the old one.
        /// </summary>
        private CancellationTokenSource cancellation = new CancellationTokenSource();
        private ObservableCollection<ViewModels.DanhSachTinTuc_NguoiDungModel> _DanhSachTinTuc_NguoiDungModel { get; set; }
        ObservableCollection<MyComboBoxViewModel> model;
        /// <summary>
        /// Position in `dsTinHienThi` of the next alert to speak; it wraps back to 0 after the last
        /// entry.
        /// </summary>
        int _index;
        /// <summary>
        /// Alert codes read by the timer: 1 to 8 each pick a clip, and any other value plays the
        /// traffic-jam clip.
        /// </summary>
        List<int> dsTinHienThi = new List<int>();
        int vitridangdoc = 0;
        int lanTai_DanhSachTin = 0;
        /// <summary>
        /// Builds the layout from the font size and the given height, then removes every optional
        /// overlay until it is needed.
        /// </summary>
        public MyMapView(double h, double w)
        {
            InitializeComponent();
            var fonsize = Settings.fonsize;
            // All menu labels share the user's font size.
            lbTraCuu_menu.FontSize = lbPhuongTien_menu.FontSize = lbLanBanh_menu.FontSize = lbKinhDoanh_menu.FontSize = lbDanhSachGara_menu.FontSize = lbSettings_menu.FontSize = lbTintuc_menu.FontSize = fonsize;
            chieurongmenu = 230;
            // Puts the menu's x at minus its own width, so it starts fully left of the visible
            // area.
            AbsoluteLayout.SetLayoutBounds(absMenu, new Rectangle(-chieurongmenu, 0, chieurongmenu, 1));
            abs.Children.Remove(grid_muahang);
            abs.Children.Remove(absPopup);
            abs.Children.Remove(absDanhSachTin);
            abs.Children.Remove(absDanhSachTin);
            abs.Children.Remove(absMenu);
            abs.Children.Remove(btnNen);

            this.h = h;
            this.w = w;
            _audioPlayer = DependencyService.Get<IAudioPlayerService>();

            // The row height scales with the font (5.3 times); the list panel is three rows wide
            // and five rows tall.
            chieucao1hang = fonsize * 5.3;
            lstDanhSachTin.RowHeight = (int)chieucao1hang;

            chieurongdanhsachbangtin = chieucao1hang * 3;
            chieudaidanhsachbangtin = chieucao1hang * 5;

            // The panel sits 20 from the left edge, at y = 60 plus 5% of `h`. For example, with
            // `h` = 800, y is 100.
            AbsoluteLayout.SetLayoutBounds(absDanhSachTin, new Rectangle(20, 40 + (h * 0.05) + 20, chieurongdanhsachbangtin, chieudaidanhsachbangtin));
            // The background and the list stop 20 short of the panel width, leaving a 20-wide,
            // 50-tall strip on the right for the show/hide button.
            AbsoluteLayout.SetLayoutBounds(lbNenDanhSachTin, new Rectangle(0, 0, chieurongdanhsachbangtin - 20, 1));
            AbsoluteLayout.SetLayoutBounds(lstDanhSachTin, new Rectangle(0, 0, chieurongdanhsachbangtin - 20, 1));
            AbsoluteLayout.SetLayoutBounds(btnAnHienDanhSachTin, new Rectangle(chieurongdanhsachbangtin - 20, 0, 20, 50));
            // Default 20 for both header rows; the platform branches below may change it.
            row_trencung.Height = 20;
            row_tren_menu.Height = 20;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Tall iPhones (stored height 812 or more) get 40-high header and combobox
                    // rows.
                    if (Settings.h_myvehicles >= 812)
                    {
                        row_trencung.Height = 40;
                        row_tren_menu.Height = 40;
                        row_gridCombobox.Height = 40;
                    }
                    else
                    {
                        row_gridCombobox.Height = 20;
                    }
                }
                else
                {
                    // On Android phones the notch height is added to every header row.
                    row_trencung.Height = 25 + Settings.Height_Notch;
                    row_tren_menu.Height = 20 + Settings.Height_Notch;
                    row_gridCombobox.Height = 20 + Settings.Height_Notch;
                }
            }
            else
            {

                // On iOS tablets only the combobox row changes; the top rows keep 20.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    row_gridCombobox.Height = 20;
                }
                else
                {
                    // On other tablets every header row is 20 plus `Settings.Height_Notch`,
                    // whichever branch runs.
                    if (Settings.Height_Notch <= 0)
                    {
                        row_trencung.Height = 20 + Settings.Height_Notch;
                        row_tren_menu.Height = 20 + Settings.Height_Notch;
                        row_gridCombobox.Height = 20 + Settings.Height_Notch;
                    }
                    else
                    {
                        row_trencung.Height = 20 + Settings.Height_Notch;
                        row_tren_menu.Height = 20 + Settings.Height_Notch;
                        row_gridCombobox.Height = 20 + Settings.Height_Notch;
                    }

                }
            }
            lbTieuDe_MuaHang.FontSize = 15;
            lbNoidung_muahang.FontSize = 12;
            lb_btnTren.FontSize = 17;
            lb_btnDuoi.FontSize = 11;
            // Gets the purchase service; after a completed purchase it shows the purchase notice.
            TheInAppService = DependencyService.Get<IInAppService>();
            TheInAppService.OnPurchaseProduct += () =>
            {
                HienThiThongBao_muasanpham();
            };

            // Ad-free or Pro users get no banner, a 10-high row and a disabled list. Everyone else
            // gets the banner with its unit id and a 60-high row.
            if (Settings.BoQuaQuangCao || Settings.IsPro)
            {
                row_admob_banner.Height = 10;
                admob_banner.IsVisible = false;
                lstDanhSachTin.IsEnabled = false;
            }
            else
            {
                admob_banner.AdUnitId = Admob_id.id_banner;
                row_admob_banner.Height = 60;
            }
            // The combobox overlay and the connection-lost overlay also start detached; the
            // `Contains` check avoids removing one that is absent.
            abs.Children.Remove(gridCombobox);
            if (abs.Children.Contains(grid_matketnoi))
            {
                abs.Children.Remove(grid_matketnoi);
            }
        }
        /// <summary>
        /// Hides the header buttons; `Load_NgonNgu` makes them visible again.
        /// </summary>
        private void AnTieuDe()
        {
            btn1.IsVisible = btn2.IsVisible = btn3.IsVisible = btn4.IsVisible = btnAmThanh.IsVisible = false;
        }
        /// <summary>
        /// Sets the menu, purchase and button text for the two supported language values. Any other
        /// value leaves the earlier text and suffix in place.
        /// </summary>
        public void Load_NgonNgu()
        {
            btn1.IsVisible = btn2.IsVisible = btn3.IsVisible = btn4.IsVisible = btnAmThanh.IsVisible = true;
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                lbTintuc_menu.Text = "Tin tức";
                lbTraCuu_menu.Text = "Tra phạt nguội";
                lbLanBanh_menu.Text = "Nhập ODO";
                lbPhuongTien_menu.Text = "Phương tiện";
                lbDanhSachGara_menu.Text = "Danh sách gara";
                lbKinhDoanh_menu.Text = "Thu nhập";
                lbSettings_menu.Text = "Cài đặt";
                ngonngu = "_vi";

                btnDongY.Text = "Đồng ý";
                lbTieuDe_MuaHang.Text = "TRỞ THÀNH NGƯỜI DÙNG VIP";
                lbNoidung_muahang.Text = "Điều khoản đăng ký:\nTrở thành người dùng VIP bằng cách đăng ký và gia hạn mỗi tháng, bạn sẽ có thời gian dùng thử miễn phí là một tuần, sau khoảng thời gian này, bạn sẽ trả phí 22.000 vnđ mỗi tháng. Sau khi mua đăng ký này, bạn sẽ được mở khóa các tính năng sau: Hiển thị đầy đủ thông tin trong mục  LĂN BÁNH và không bị làm phiền bởi QUẢNG CÁO. Đây là tính năng tự động gia hạn đăng ký. Khoản thanh toán được tính vào tài khoản của bạn sau khi xác nhận. Đăng ký được gia hạn trừ khi bạn huỷ đăng ký trước thời hạn kết thúc 24 giờ. Tài khoản của bạn cũng sẽ được tính phí gia hạn.";
                lb_btnTren.Text = "BẮT ĐẦU MIỄN PHÍ";
                lb_btnDuoi.Text = "Miễn phí 1 tuần, sau đó 22.000vnđ mỗi tháng";
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbTintuc_menu.Text = "News";
                lbTraCuu_menu.Text = "Search (Only VN)";
                lbLanBanh_menu.Text = "Update ODO";
                lbPhuongTien_menu.Text = "Vehicles";
                lbDanhSachGara_menu.Text = "Garages";
                lbKinhDoanh_menu.Text = "Income";
                lbSettings_menu.Text = "Settings";
                ngonngu = "_en";

                btnDongY.Text = "Yes";
                lbTieuDe_MuaHang.Text = "ELITE EQUIPMENT ACCESS LIKE VIP";
                lbNoidung_muahang.Text = "Subscription terms:\nElite equipment access offers a month subscription you will havea one week free trial period, after this period you will be charged 22.000 vnđ. After buying this subscription, you will unlock following features: Full information in LEAVING and NO ADS. This is an auto-renewablesubscription. The payment is charged to your account after confirmation. The subscription is renewed unless you it off 24 hours before the period ands. Your account will be charged for renewal as well.";
                lb_btnDuoi.Text = "1 week free trial, then 22.000 vnđ per month";
                lb_btnTren.Text = "START FOR FREE";
            }

            // The sound button icon follows the spoken-alert setting.
            if (Settings.IsDocAmThanh)
            {
                btnAmThanh.Source = "ico_sound.png";
            }
            else
            {
                btnAmThanh.Source = "ico_mute.png";
            }
        }

        public IInAppService TheInAppService { get; private set; }

        /// <summary>
        /// Resets the screen for a user. Because it is async void, callers cannot await it, and
        /// exceptions outside the try block are not returned to them.
        /// </summary>
        public async void Load(SqlInt32 id_)
        {
            abs.Children.Remove(gridCombobox);
            abs.Children.Remove(absPopup);
            abs.Children.Remove(grid_muahang);
            abs.Children.Remove(btnNen);
            abs.Children.Remove(absMenu);
            abs.Children.Remove(grid_matketnoi);
            Load_NgonNgu();

            // The ad check is repeated because the subscription state may have changed since
            // construction; this path never turns the banner back on.
            if (Settings.BoQuaQuangCao || Settings.IsPro)
            {
                row_admob_banner.Height = 10;
                admob_banner.IsVisible = false;
                lstDanhSachTin.IsEnabled = false;
            }
            if (abs.Children.Contains(absDanhSachTin))
            {
                abs.Children.Remove(absDanhSachTin);
            }
            anHien_DsTin = true;
            id_user = id_;

            try
            {
                // If no location is known, `location` is null and reading it throws. The empty
                // catch then keeps the map on its previous region.
                var location = await Geolocation.GetLastKnownLocationAsync();
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(location.Latitude, location.Longitude), Distance.FromMiles(1)));
            }
            catch { }
            // Restarts the 15-second timer and loads the list once right away instead of waiting
            // for the first tick.
            StartDemThoiGianGGS();
            Load_DanhSachTin();
            if (abs.Children.Contains(grid_matketnoi))
            {
                abs.Children.Remove(grid_matketnoi);
            }
            // Clears any loading overlay left by an earlier call.
            Loading(false);
        }
        /// <summary>
        /// Starts a timer that repeats every 15 seconds. Stopping first ends any earlier timer, and
        /// capturing the current token source lets a later stop end this one.
        /// </summary>
        private void StartDemThoiGianGGS()
        {
            StopDemThoiGianGGS();

            var cts = cancellation;
            // Bắt đầu thời gian thực hiện 
            Device.StartTimer(TimeSpan.FromSeconds(15), () =>
            {
                // Returning false ends a `Device.StartTimer` loop, so a cancelled timer stops on
                // its next tick.
                if (cts.IsCancellationRequested) return false;
                if (Settings.IsDocAmThanh)
                {
                    // Skips playback when the list is empty or has shrunk below `_index`.
                    if (_index < dsTinHienThi.Count)
                    {
                        switch (dsTinHienThi[_index])
                        {
                            case 1:
                                _audioPlayer.Play("tacduong" + ngonngu + ".mp3");
                                break;
                            case 2:
                                _audioPlayer.Play("tainangiaothong" + ngonngu + ".mp3");
                                break;
                            case 3:
                                _audioPlayer.Play("camera" + ngonngu + ".mp3");
                                break;
                            case 4:
                                _audioPlayer.Play("bantocdo" + ngonngu + ".mp3");
                                break;
                            case 5:
                                _audioPlayer.Play("thoinongdocon" + ngonngu + ".mp3");
                                break;
                            case 6:
                                _audioPlayer.Play("chuyxehong" + ngonngu + ".mp3");
                                break;
                            case 7:
                                _audioPlayer.Play("duongngap" + ngonngu + ".mp3");
                                break;
                            case 8:
                                _audioPlayer.Play("duongxau" + ngonngu + ".mp3");
                                break;
                            default:
                                _audioPlayer.Play("tacduong" + ngonngu + ".mp3");
                                break;
                        }
                    }
                    // Advances and wraps. With three entries the index goes 0, 1, 2, 0; with none,
                    // `Count - 1` is -1, so `_index` is set to 0.
                    if (_index < dsTinHienThi.Count - 1) { _index++; } else { _index = 0; }
                    Load_DanhSachTin();
                }
                else
                {
                    // When sound is off, the tick only reloads the list.
                    Load_DanhSachTin();
                }
                return true; // True = Repeat again, False = Stop the timer
            });
        }

        /// <summary>
        /// Swaps in a new token source atomically and cancels the old one, which ends the timer
        /// that captured it.
        /// </summary>
        private void StopDemThoiGianGGS()
        {
            var cts = Interlocked.Exchange(ref cancellation, new CancellationTokenSource());
            cts.Cancel();
        }
        /// <summary>
        /// Shows or hides the loading spinner; when shown it is raised above every other overlay.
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
        /// Hides the spinner, then attaches the connection-lost overlay if it is absent and brings
        /// it to the front.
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
        /// Retry reloads the screen for the user id stored in settings.
        /// </summary>
        private void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
            Load(Settings.id_user_myvehicles);
        }
    }
}
