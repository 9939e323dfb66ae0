/*
 * Builds the app's menu panel, which covers switching between the two languages, restoring
 * purchases, buying ad removal and opening a VIP subscription panel. The constructor gets the
 * in-app purchase service from DependencyService and subscribes to its restore and purchase
 * callbacks, which open the result popup or close the subscription panel. Load sets every caption
 * from Settings.NgonNgu, so it has to run before the captions match the saved language. The
 * isPro_SkipAds field records which purchase the user started: the click handlers set it, and Load
 * and the purchase callback reset it.
 */
using myvehicles.Services;
using myvehicles.StaticClasses;
using myvehicles.Views;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace myvehicles.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuView : ContentView
    {
        int isPro_SkipAds = 0;// 1:is Pro,2: skip ads,0: none
        ObservableCollection<Models.InAppProduct> _products=null;
        /// <summary>
        /// Resolved once in the constructor and used by the restore and purchase handlers, so a
        /// platform implementation must be registered before this view is created.
        /// </summary>
        public IInAppService TheInAppService
        {
            get; private set;
        }
        public MainMenuView()
        {
            InitializeComponent();

            // Every menu caption takes the shared font size, while the subscription panel below
            // uses its own fixed sizes.
            double f = Settings.fonsize;
            lbNgonNgu.FontSize = f;
            lbBoQuaQuangCao.FontSize = f;
            lbKhoiPhucMuaHang.FontSize = f;
            lbTiengViet.FontSize = f;
            lbTiengAnh.FontSize = f;
            lbPopup.FontSize = f;
            btnDongY.FontSize = f;
            lbPro.FontSize = f;

            TheInAppService = Xamarin.Forms.DependencyService.Get<myvehicles.Services.IInAppService>();

            // Both callbacks are forwarded to public methods, so the service's events are the only
            // place these popups are triggered from here.
            TheInAppService.OnRestoreProducts += () =>
            {
                HienThiThongBao_khoiphuc();
            };

            TheInAppService.OnPurchaseProduct += () =>
            {
                HienThiThongBao_muasanpham();
            };

            lbTieuDe_MuaHang.FontSize = 15;
            lbNoidung_muahang.FontSize = 12;
            lb_btnTren.FontSize = 17;
            lb_btnDuoi.FontSize = 11;


            // Top spacer height: iOS phones with h_myvehicles of at least 812 get 40, other phones
            // get 10 plus the notch height, non-iOS tablets get 10 or 20 plus the notch, and iOS
            // tablets keep 20. For example, a non-iOS phone with Height_Notch 24 gets 34.
            row_trencung.Height = 20;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform == Device.iOS)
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
            else
            {
                if (Device.RuntimePlatform != Device.iOS)
                {
                    if (Settings.Height_Notch > 0)
                    {
                        row_trencung.Height = 10 + myvehicles.StaticClasses.Settings.Height_Notch;
                    }
                    else
                    {
                        // This branch only runs when Height_Notch is not positive, so with a zero
                        // notch the row is 20.
                        row_trencung.Height = 20 + myvehicles.StaticClasses.Settings.Height_Notch;
                    }
                }
            }
        }

        /// <summary>
        /// Raised with a null sender and null arguments, so subscribers cannot rely on either.
        /// </summary>
        public event EventHandler Back;
        public event EventHandler BackRaDangNhap;
        /// <summary>
        /// Fills every caption, including the subscription panel text, in the saved language, and
        /// clears any pending purchase kind. If NgonNgu matches neither value, the captions are
        /// left untouched, and a null NgonNgu makes the first Equals call throw.
        /// </summary>
        public void Load()
        {
            isPro_SkipAds = 0;
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                btnDongY.Text = "Đồng ý";
                lbKhoiPhucMuaHang.Text = "Khôi phục mua hàng";
                lbNgonNgu.Text = "Ngôn ngữ";
                lbBoQuaQuangCao.Text = "Bỏ qua quảng cáo";
                lbPro.Text = "Nâng cấp V.I.P";
                // Changing IsToggled can raise swNgonNgu_Toggled, which writes the same language
                // back to Settings and sets the shared captions again, so the two code paths must
                // stay consistent.
                swNgonNgu.IsToggled = false;
                lbTieuDe_MuaHang.Text = "TRỞ THÀNH NGƯỜI DÙNG VIP";
                lbNoidung_muahang.Text = "Điều khoản đăng ký:\nTrở thành người dùng VIP bằng cách đăng ký và gia hạn mỗi tháng, bạn sẽ có thời gian dùng thử miễn phí là một tuần, sau khoảng thời gian này, bạn sẽ trả phí 22.000 vnđ mỗi tháng. Sau khi mua đăng ký này, bạn sẽ được mở khóa các tính năng sau: Hiển thị đầy đủ thông tin trong mục  LĂN BÁNH và không bị làm phiền bởi QUẢNG CÁO. Đây là tính năng tự động gia hạn đăng ký. Khoản thanh toán được tính vào tài khoản của bạn sau khi xác nhận. Đăng ký được gia hạn trừ khi bạn huỷ đăng ký trước thời hạn kết thúc 24 giờ. Tài khoản của bạn cũng sẽ được tính phí gia hạn.";
                lb_btnTren.Text = "BẮT ĐẦU MIỄN PHÍ";
                lb_btnDuoi.Text = "Miễn phí 1 tuần, sau đó 22.000vnđ mỗi tháng";
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                btnDongY.Text = "Yes";
                lbKhoiPhucMuaHang.Text = "Restore purchase";
                lbNgonNgu.Text = "Language";
                lbBoQuaQuangCao.Text = "Skip ADS";
                lbPro.Text = "Upgrade V.I.P";
                swNgonNgu.IsToggled = true;


                lbTieuDe_MuaHang.Text = "ELITE EQUIPMENT ACCESS LIKE VIP";
                lbNoidung_muahang.Text = "Subscription terms:\nElite equipment access offers a month subscription you will havea one week free trial period, after this period you will be charged 22.000 vnđ. After buying this subscription, you will unlock following features: Full information in LEAVING and NO ADS. This is an auto-renewablesubscription. The payment is charged to your account after confirmation. The subscription is renewed unless you it off 24 hours before the period ands. Your account will be charged for renewal as well.";
                lb_btnDuoi.Text = "1 week free trial, then 22.000 vnđ per month";
                lb_btnTren.Text = "START FOR FREE";
            }
        }
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Back?.Invoke(null, null);
        }
        private void KhoiPhucMuaHang_Clicked(object sender, EventArgs e)
        {
            // The service reports completion through OnRestoreProducts, which leads to
            // HienThiThongBao_khoiphuc.
            TheInAppService.RestoreProducts();
        }

        private void btnBoQuaQuangCao_Clicked(object sender, EventArgs e)
        {
            isPro_SkipAds = 2;//skip ads
            // Ad removal is bought directly, with no confirmation panel, unlike the VIP upgrade.
            TheInAppService.PurchaseProduct(clsProductID.skipAdsId);
        }

        private void Pro_Clicked(object sender, EventArgs e)
        {
            isPro_SkipAds = 1;//is pro
            // Only opens the subscription panel; the purchase itself starts from
            // btnDongY_MuaHang_Clicked.
            grid_muahang.IsVisible = true;
        }

        private void swNgonNgu_Toggled(object sender, ToggledEventArgs e)
        {
            // On means English and off means Vietnamese, matching how Load sets the switch. Only
            // the five menu captions are updated here, so the subscription panel text stays in the
            // old language until Load runs again.
            if (swNgonNgu.IsToggled)
            {
                Settings.NgonNgu = "TiengAnh";
                btnDongY.Text = "Yes";
                lbKhoiPhucMuaHang.Text = "Restore purchase";
                lbNgonNgu.Text = "Language";
                lbBoQuaQuangCao.Text = "Skip ADS";
                lbPro.Text = "Upgrade V.I.P";
            }
            else
            {
                Settings.NgonNgu = "TiengViet";
                btnDongY.Text = "Đồng ý";
                lbKhoiPhucMuaHang.Text = "Khôi phục mua hàng";
                lbNgonNgu.Text = "Ngôn ngữ";
                lbBoQuaQuangCao.Text = "Bỏ qua quảng cáo";
                lbPro.Text = "Nâng cấp V.I.P";
            }
        }

        private void btnDongY_Clicked(object sender, EventArgs e)
        {
            // Hides the result popup and clears its text so an old message cannot show the next
            // time it opens.
            absPopup.IsVisible = false;
            lbPopup.Text = "";
        }
        /// <summary>
        /// Runs on every purchase callback, for both products: it clears the pending kind and
        /// closes the subscription panel without showing a popup.
        /// </summary>
        public void HienThiThongBao_muasanpham()
        {
            isPro_SkipAds = 0;
            grid_muahang.IsVisible = false;
        }
        /// <summary>
        /// Builds the restore result from the Settings flags, which the service is expected to have
        /// updated before raising the callback. The flag c records whether anything was restored.
        /// For example, with IsPro and BoQuaQuangCao both true in English, the popup reads the
        /// success line followed by "- VIP account" and "- Skip ad".
        /// </summary>
        public void HienThiThongBao_khoiphuc()
        {
            string ThongBao = "";
            bool c = false;
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                ThongBao = "Bạn đã khôi phục mua hàng thành công:";
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                ThongBao = "You have successfully restored your purchase:";
            }

            if (Settings.IsPro)
            {
                c = true;
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao += "\n- Tài khoản VIP";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao += "\n- VIP account";
                }
            }
            if (Settings.BoQuaQuangCao)
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao += "\n- Bỏ qua quảng cáo";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao += "\n- Skip ad";
                }
                c = true;
            }
            // When neither product was restored, the success header is replaced entirely by a
            // prompt to buy one of the products.
            if (!c)
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao = "Bạn chưa mua sản phẩm nào!\nBạn vui lòng mua sản phẩm: Bỏ qua quảng cáo hoặc Tài khoản VIP";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    ThongBao = "You have not purchased any products!\nPlease purchase the product: Skip ads or VIP Account";
                }
            }
            // With an unrecognised language the message stays empty, but the popup is still shown.
            lbPopup.Text = ThongBao;
            absPopup.IsVisible = true;
        }
        private void btnDongY_MuaHang_Clicked(object sender, EventArgs e)
        {
            // The purchase result comes back through OnPurchaseProduct, which closes this panel.
            TheInAppService.PurchaseProduct(clsProductID.proId);
        }

        private void btnClose_MuaHang_Clicked(object sender, EventArgs e)
        {
            // Dismisses the panel without purchasing; isPro_SkipAds stays at 1 until Load or a
            // purchase callback resets it.
            grid_muahang.IsVisible = false;
        }
    }
}
