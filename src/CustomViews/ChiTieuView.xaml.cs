/*
 * Builds the expense screen's view tree in code: full-size layers stacked in one AbsoluteLayout,
 * with a date range, a vehicle picker, a total and an expense list, plus overlays for vehicle
 * selection, confirmation, loading and lost connection.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using myvehicles.Classes;


namespace myvehicles.CustomViews
{
    public partial class ChiTieuView : ContentView
    {
        AbsoluteLayout abs;
        /// <summary>
        /// Created with default sizes and kept as fields so the rows and columns can be resized
        /// after construction.
        /// </summary>
        RowDefinition row_trencung, cot_tieude, row_gridCombobox;
        ColumnDefinition cot_ngaytruoc, cot_ngaysau;
        Label lbTitle, lbTuNgay, lbDenNgay, lbThongTinChung, lbThongTinChung_2, lbLoaiChiTieu_TieuDe, lbThoiGian_TieuDe, lbSoTien_TieuDe, lbTitle_combobox, lbPopup;
        Image btnBack;
        DatePicker dteTuNgay, dteDenNgay;
        Frame btnChonXe;
        Span lbLoaiXe, lbGach1, lbTenXe, lbGach2, lbBienSo, lbGach3, lbSokm, lbTongTien_Ten, lbTongTien_Giatri;
        Grid grid_tieude, gridCombobox, absPopup, grid_loading, grid_matketnoi;
        ListView lst, lst_combobox;
        FFImageLoading.Forms.CachedImage btnBack_combobox;
        Button btnHuy_popup, btnDongY_popup;
        ActivityIndicator imgLoading;

        /// <summary>
        /// Each later layer added to abs draws over the earlier ones; absPopup and grid_matketnoi
        /// start visible.
        /// </summary>
        private void InitializeComponent()
        {
            abs = new AbsoluteLayout();

            // main screen
            var gridChinh = new Grid { ColumnSpacing = 5, RowSpacing = 0, BackgroundColor = Color.Transparent };
            AbsoluteLayout.SetLayoutFlags(gridChinh, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(gridChinh, new Rectangle(0, 0, 1, 1));
            gridChinh.ColumnDefinitions.Add(new ColumnDefinition { Width = new OnIdiom<GridLength> { Phone = 70, Tablet = 90 } });
            gridChinh.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridChinh.ColumnDefinitions.Add(new ColumnDefinition { Width = new OnIdiom<GridLength> { Phone = 70, Tablet = 90 } });
            row_trencung = new RowDefinition();
            gridChinh.RowDefinitions.Add(row_trencung);
            gridChinh.RowDefinitions.Add(new RowDefinition { Height = new OnIdiom<GridLength> { Phone = 40, Tablet = 50 } });
            gridChinh.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            lbTitle = Place(new Label
            {
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Phone = 17, Tablet = 19 }
            }, 0, 1, 3);
            gridChinh.Children.Add(lbTitle);

            btnBack = Place(new Image
            {
                Source = "back_muiten_trang.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 15, 30, 5)
            }, 0, 1);
            gridChinh.Children.Add(btnBack);

            var imgThem = Place(new Image
            {
                Source = "add.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(30, 15, 10, 5)
            }, 2, 1);
            gridChinh.Children.Add(imgThem);

            var btnBackVung = new Button { BackgroundColor = Color.Transparent };
            btnBackVung.Clicked += btnBack_Clicked;
            gridChinh.Children.Add(Place(btnBackVung, 0, 0, 1, 2));

            var btnMoiVung = new Button { BackgroundColor = Color.Transparent };
            btnMoiVung.Clicked += btnMoi_Clicked;
            gridChinh.Children.Add(Place(btnMoiVung, 2, 0, 1, 2));

            gridChinh.Children.Add(Place(new Label { BackgroundColor = Color.FromRgb(238, 238, 238) }, 0, 2, 3));

            var gridKhung = Place(new Grid { Margin = new Thickness(5, 0, 5, 0) }, 0, 2, 3);
            gridKhung.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
            gridKhung.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridKhung.ColumnDefinitions.Add(new ColumnDefinition { Width = 200 });
            gridKhung.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridKhung.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
            gridKhung.RowDefinitions.Add(new RowDefinition { Height = 10 });
            gridKhung.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var gridNoiDung = Place(new Grid { RowSpacing = 0 }, 0, 1, 5);
            gridNoiDung.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridNoiDung.ColumnDefinitions.Add(new ColumnDefinition { Width = 200 });
            gridNoiDung.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridNoiDung.RowDefinitions.Add(new RowDefinition { Height = 40 });
            gridNoiDung.RowDefinitions.Add(new RowDefinition { Height = 10 });
            gridNoiDung.RowDefinitions.Add(new RowDefinition { Height = 60 });
            gridNoiDung.RowDefinitions.Add(new RowDefinition { Height = 10 });
            gridNoiDung.RowDefinitions.Add(new RowDefinition { Height = 0 });
            gridNoiDung.RowDefinitions.Add(new RowDefinition { Height = 0 });
            gridNoiDung.RowDefinitions.Add(new RowDefinition { Height = 40 });
            gridNoiDung.RowDefinitions.Add(new RowDefinition { Height = 10 });
            cot_tieude = new RowDefinition();
            gridNoiDung.RowDefinitions.Add(cot_tieude);
            gridNoiDung.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // date range
            var gridNgay = Place(new Grid(), 0, 0, 3);
            gridNgay.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            cot_ngaytruoc = new ColumnDefinition();
            gridNgay.ColumnDefinitions.Add(cot_ngaytruoc);
            gridNgay.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            cot_ngaysau = new ColumnDefinition();
            gridNgay.ColumnDefinitions.Add(cot_ngaysau);

            lbTuNgay = Place(new Label
            {
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            }, 0, 0);
            gridNgay.Children.Add(lbTuNgay);

            dteTuNgay = Place(new DatePicker
            {
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            }, 1, 0);
            dteTuNgay.DateSelected += dteTuNgay_DateSelected;
            dteTuNgay.Unfocused += dteTuNgay_Unfocused;
            dteTuNgay.Format = "dd/MM/yyyy";
            gridNgay.Children.Add(dteTuNgay);

            lbDenNgay = Place(new Label
            {
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            }, 2, 0);
            gridNgay.Children.Add(lbDenNgay);

            dteDenNgay = Place(new DatePicker
            {
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            }, 3, 0);
            dteDenNgay.DateSelected += dteDenNgay_DateSelected;
            dteDenNgay.Unfocused += dteDenNgay_Unfocused;
            dteDenNgay.Format = "dd/MM/yyyy";
            gridNgay.Children.Add(dteDenNgay);

            gridNoiDung.Children.Add(gridNgay);

            // vehicle picker
            btnChonXe = Place(new Frame
            {
                CornerRadius = 5,
                BorderColor = Color.DarkGray,
                HasShadow = false,
                BackgroundColor = Color.White,
                WidthRequest = 150
            }, 0, 2, 3);
            var tapKhung = new TapGestureRecognizer();
            tapKhung.Tapped += btnChonXe_Clicked;
            btnChonXe.GestureRecognizers.Add(tapKhung);
            gridNoiDung.Children.Add(btnChonXe);

            var imgXuong = Place(new Image
            {
                Source = "down.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5, 25, 10, 25),
                HorizontalOptions = LayoutOptions.End
            }, 0, 2, 3);
            var tapMuiTen = new TapGestureRecognizer();
            tapMuiTen.Tapped += btnChonXe_Clicked;
            imgXuong.GestureRecognizers.Add(tapMuiTen);
            gridNoiDung.Children.Add(imgXuong);

            lbThongTinChung = Place(new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Gray
            }, 0, 2, 3);
            var tapThongTin = new TapGestureRecognizer();
            tapThongTin.Tapped += btnChonXe_Clicked;
            lbThongTinChung.GestureRecognizers.Add(tapThongTin);
            gridNoiDung.Children.Add(lbThongTinChung);

            lbThongTinChung_2 = Place(new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(25, 0, 25, 0)
            }, 0, 2, 3);
            lbLoaiXe = new Span { TextColor = Color.FromRgb(0, 95, 89) };
            lbGach1 = new Span { TextColor = Color.Black, Text = " - " };
            lbTenXe = new Span { TextColor = Color.FromRgb(0, 164, 159) };
            lbGach2 = new Span { TextColor = Color.Black, Text = " - " };
            lbBienSo = new Span { TextColor = Color.FromRgb(233, 73, 34) };
            lbGach3 = new Span { TextColor = Color.Black, Text = " - " };
            lbSokm = new Span { TextColor = Color.FromRgb(91, 12, 12) };
            var thongTinXe = new FormattedString();
            thongTinXe.Spans.Add(lbLoaiXe);
            thongTinXe.Spans.Add(lbGach1);
            thongTinXe.Spans.Add(lbTenXe);
            thongTinXe.Spans.Add(lbGach2);
            thongTinXe.Spans.Add(lbBienSo);
            thongTinXe.Spans.Add(lbGach3);
            thongTinXe.Spans.Add(lbSokm);
            lbThongTinChung_2.FormattedText = thongTinXe;
            var tapThongTin2 = new TapGestureRecognizer();
            tapThongTin2.Tapped += btnChonXe_Clicked;
            lbThongTinChung_2.GestureRecognizers.Add(tapThongTin2);
            gridNoiDung.Children.Add(lbThongTinChung_2);

            // total
            var lbTongTien = Place(new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 10, 0, 0)
            }, 0, 6, 3);
            lbTongTien_Ten = new Span { TextColor = Color.FromRgb(0, 95, 89) };
            lbTongTien_Giatri = new Span { TextColor = Color.FromRgb(0, 164, 159) };
            var tongTien = new FormattedString();
            tongTien.Spans.Add(lbTongTien_Ten);
            tongTien.Spans.Add(lbTongTien_Giatri);
            lbTongTien.FormattedText = tongTien;
            gridNoiDung.Children.Add(lbTongTien);

            // list header
            grid_tieude = Place(new Grid
            {
                IsVisible = false,
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.Green
            }, 0, 8, 3);
            grid_tieude.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
            grid_tieude.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.8, GridUnitType.Star) });
            grid_tieude.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
            grid_tieude.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid_tieude.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
            grid_tieude.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
            grid_tieude.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
            grid_tieude.RowDefinitions.Add(new RowDefinition { Height = 1 });
            grid_tieude.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid_tieude.RowDefinitions.Add(new RowDefinition { Height = 1 });

            lbLoaiChiTieu_TieuDe = Place(new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                Margin = new Thickness(5, 0, 0, 0),
                FontAttributes = FontAttributes.Bold
            }, 1, 1);
            grid_tieude.Children.Add(lbLoaiChiTieu_TieuDe);
            grid_tieude.Children.Add(Place(new Label { BackgroundColor = Color.DarkGray }, 2, 1));

            lbThoiGian_TieuDe = Place(new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            }, 3, 1);
            grid_tieude.Children.Add(lbThoiGian_TieuDe);
            grid_tieude.Children.Add(Place(new Label { BackgroundColor = Color.DarkGray }, 4, 1));

            lbSoTien_TieuDe = Place(new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            }, 5, 1);
            grid_tieude.Children.Add(lbSoTien_TieuDe);
            grid_tieude.Children.Add(Place(new Label { BackgroundColor = Color.Black }, 6, 0, 1, 3));
            grid_tieude.Children.Add(Place(new Label { BackgroundColor = Color.Black }, 0, 0, 1, 3));
            grid_tieude.Children.Add(Place(new Label { BackgroundColor = Color.Black }, 0, 0, 7));
            grid_tieude.Children.Add(Place(new Label { BackgroundColor = Color.Black }, 0, 2, 7));
            gridNoiDung.Children.Add(grid_tieude);

            // expense list
            lst = Place(new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.White,
                SelectionMode = ListViewSelectionMode.None
            }, 0, 9, 3);
            lst.ItemTapped += lst_ItemTapped;
            var lstLoader = new ListTemplateLoader { root = this };
            var lstTemplate = new DataTemplate(lstLoader.LoadDataTemplate);
            lstLoader.parentValues = new object[] { lstTemplate, lst, gridNoiDung, gridKhung, gridChinh, abs, this };
            lst.ItemTemplate = lstTemplate;
            gridNoiDung.Children.Add(lst);

            gridKhung.Children.Add(gridNoiDung);
            gridChinh.Children.Add(gridKhung);
            abs.Children.Add(gridChinh);

            // vehicle selection list
            gridCombobox = new Grid { RowSpacing = 0 };
            AbsoluteLayout.SetLayoutFlags(gridCombobox, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(gridCombobox, new Rectangle(0, 0, 1, 1));
            gridCombobox.ColumnDefinitions.Add(new ColumnDefinition { Width = new OnIdiom<GridLength> { Phone = 70, Tablet = 90 } });
            gridCombobox.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridCombobox.ColumnDefinitions.Add(new ColumnDefinition { Width = new OnIdiom<GridLength> { Phone = 70, Tablet = 90 } });
            row_gridCombobox = new RowDefinition();
            gridCombobox.RowDefinitions.Add(row_gridCombobox);
            gridCombobox.RowDefinitions.Add(new RowDefinition { Height = 50 });
            gridCombobox.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            gridCombobox.Children.Add(Place(new Button
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                BorderWidth = 0,
                IsEnabled = false
            }, 0, 0, 3, 2));

            lbTitle_combobox = Place(new Label
            {
                Text = "",
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Phone = 17, Tablet = 19 }
            }, 0, 1, 3);
            gridCombobox.Children.Add(lbTitle_combobox);

            btnBack_combobox = Place(new FFImageLoading.Forms.CachedImage
            {
                DownsampleToViewSize = true,
                Source = "back_muiten_den.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(15, 15, 0, 15),
                HorizontalOptions = LayoutOptions.Start
            }, 0, 1);
            gridCombobox.Children.Add(btnBack_combobox);

            var btnBackComboboxVung = new Button();
            btnBackComboboxVung.Clicked += BtnBack_combobox_Clicked;
            btnBackComboboxVung.BackgroundColor = Color.Transparent;
            btnBackComboboxVung.BorderWidth = 0;
            gridCombobox.Children.Add(Place(btnBackComboboxVung, 0, 0, 1, 2));

            lst_combobox = Place(new ListView
            {
                BackgroundColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None
            }, 0, 2, 3);
            lst_combobox.ItemTapped += Lst_combobox_ItemTapped;
            lst_combobox.RowHeight = 50;
            var comboboxLoader = new ComboboxTemplateLoader { root = this };
            var comboboxTemplate = new DataTemplate(comboboxLoader.LoadDataTemplate);
            comboboxLoader.parentValues = new object[] { comboboxTemplate, lst_combobox, gridCombobox, abs, this };
            lst_combobox.ItemTemplate = comboboxTemplate;
            gridCombobox.Children.Add(lst_combobox);
            abs.Children.Add(gridCombobox);

            // confirmation popup
            absPopup = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            AbsoluteLayout.SetLayoutFlags(absPopup, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(absPopup, new Rectangle(0, 0, 1, 1));
            absPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = 30 });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = 1 });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = 30 });

            absPopup.Children.Add(Place(new Label { BackgroundColor = Color.Black, Opacity = 0.7 }, 0, 0, 5, 7));
            absPopup.Children.Add(Place(new Button { CornerRadius = 8, BackgroundColor = Color.White }, 2, 2, 1, 3));

            lbPopup = Place(new Label
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.Black,
                FontSize = 15,
                Margin = new Thickness(20),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }, 2, 2);
            absPopup.Children.Add(lbPopup);
            absPopup.Children.Add(Place(new Label { BackgroundColor = Color.DarkGray }, 2, 3));

            var gridNutPopup = Place(new Grid(), 2, 4);
            gridNutPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridNutPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
            gridNutPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridNutPopup.Children.Add(Place(new Label { BackgroundColor = Color.DarkGray }, 1, 0));

            btnHuy_popup = new Button { TextColor = Color.Red };
            btnHuy_popup.Clicked += btnHuy_Popup_Clicked;
            btnHuy_popup.BackgroundColor = Color.Transparent;
            gridNutPopup.Children.Add(Place(btnHuy_popup, 0, 0));

            btnDongY_popup = new Button { TextColor = Color.Blue };
            btnDongY_popup.Clicked += btnDongY_Popup_Clicked;
            btnDongY_popup.BackgroundColor = Color.Transparent;
            gridNutPopup.Children.Add(Place(btnDongY_popup, 2, 0));

            absPopup.Children.Add(gridNutPopup);
            abs.Children.Add(absPopup);

            // loading overlay
            grid_loading = new Grid { IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(grid_loading, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(grid_loading, new Rectangle(0, 0, 1, 1));
            grid_loading.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid_loading.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            grid_loading.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid_loading.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid_loading.RowDefinitions.Add(new RowDefinition { Height = 50 });
            grid_loading.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid_loading.Children.Add(Place(new Label { BackgroundColor = Color.Black, Opacity = 0.5 }, 0, 0, 3, 3));
            imgLoading = Place(new ActivityIndicator { Color = Color.Yellow, BackgroundColor = Color.Transparent }, 1, 1);
            grid_loading.Children.Add(imgLoading);
            abs.Children.Add(grid_loading);

            // connection lost screen
            grid_matketnoi = new Grid();
            AbsoluteLayout.SetLayoutBounds(grid_matketnoi, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(grid_matketnoi, AbsoluteLayoutFlags.All);
            grid_matketnoi.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid_matketnoi.ColumnDefinitions.Add(new ColumnDefinition { Width = new OnIdiom<GridLength> { Phone = 250, Tablet = 325 } });
            grid_matketnoi.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition { Height = new OnIdiom<GridLength> { Phone = 200, Tablet = 220 } });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition { Height = new OnIdiom<GridLength> { Phone = 50, Tablet = 60 } });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            grid_matketnoi.Children.Add(Place(new Label { BackgroundColor = Color.White }, 0, 0, 3, 6));
            grid_matketnoi.Children.Add(Place(new FFImageLoading.Forms.CachedImage
            {
                DownsampleToViewSize = true,
                Source = "nointernet.png",
                BackgroundColor = Color.Transparent
            }, 1, 1));
            grid_matketnoi.Children.Add(Place(new Label
            {
                Text = "Có lỗi xảy ra. Vui lòng kiểm tra kết nối mạng và thử lại!",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromRgb(51, 51, 51),
                FontSize = new OnIdiom<double> { Phone = 20, Tablet = 22 }
            }, 1, 2));

            var btnThuLai = new Button
            {
                Padding = new Thickness(0),
                Text = "THỬ LẠI",
                BackgroundColor = Color.Red,
                TextColor = Color.White
            };
            btnThuLai.Clicked += BtnThuLaiKetNoi_Clicked;
            btnThuLai.CornerRadius = 5;
            btnThuLai.FontSize = new OnIdiom<double> { Phone = 20, Tablet = 22 };
            grid_matketnoi.Children.Add(Place(btnThuLai, 1, 4));
            abs.Children.Add(grid_matketnoi);

            Content = abs;
        }

        /// <summary>
        /// Sets all four Grid attached properties and returns the same view, so a control can be
        /// created, placed and assigned in one expression.
        /// </summary>
        private static T Place<T>(T view, int column, int row, int columnSpan = 1, int rowSpan = 1) where T : BindableObject
        {
            Grid.SetColumn(view, column);
            Grid.SetRow(view, row);
            Grid.SetColumnSpan(view, columnSpan);
            Grid.SetRowSpan(view, rowSpan);
            return view;
        }
    }
}
