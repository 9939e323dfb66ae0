/*
 * Builds the view tree in code: a form, a full-screen selection list, an input pop-up, a notice
 * pop-up, a no-connection panel and a loading overlay. All of these fill one AbsoluteLayout at
 * bounds (0, 0, 1, 1), so each later child covers the earlier ones and the loading overlay sits on
 * top. Only grid_loading is hidden here.
 */
using FFImageLoading.Forms;
using myvehicles.Classes;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace myvehicles.CustomViews
{
    public partial class NhapSoKmView : ContentView
    {
        AbsoluteLayout abs;
        /// <summary>
        /// These rows get no height here. The fields keep a handle on them.
        /// </summary>
        RowDefinition row_trencung, row_admob_banner, row_gridCombobox;
        Label lbTitle, lbThongTinChung, lbThongTinChung_2, lbThoiGian, lbSoKmNhapMoi, lbTitle_combobox, lbPopup, lbPopup_thongbao;
        Image btnBack;
        AdMobView admob_banner;
        Frame btnChonXe, btnSoKmNhapMoi;
        /// <summary>
        /// These spans are joined, with the " - " spans between them, into a single FormattedString
        /// on lbThongTinChung_2.
        /// </summary>
        Span lbLoaiXe, lbGach1, lbTenXe, lbGach2, lbBienSo, lbGach3, lbSokm;
        DatePicker dteThoiGian;
        CustomEntry txtSoKmNhapMoi, txtSokmTB_popup;
        Button btnHuy, btnTraCuu, btnHuy_popup, btnDongY_popup, btnDongY_popup_thongbao;
        Grid gridCombobox, absPopup, absPopup_thongbao, grid_matketnoi, grid_loading;
        CachedImage btnBack_combobox;
        ListView lst_combobox;
        ActivityIndicator imgLoading;

        // Dòng của danh sách chọn xe: dùng mẫu LoadDataTemplate() của NhapSoKmView.Templates.cs
        private sealed class ComboboxTemplateLoader
        {
            internal NhapSoKmView root;
            internal object[] parentValues;
            /// <summary>
            /// Every call creates fresh content from root's template, so each list row gets its own
            /// views.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadDataTemplate().CreateContent();
        }

        public NhapSoKmView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            abs = new AbsoluteLayout();
            row_trencung = new RowDefinition();
            lbTitle = new Label();
            btnBack = new Image();
            row_admob_banner = new RowDefinition();
            admob_banner = new AdMobView();
            btnChonXe = new Frame();
            lbThongTinChung = new Label();
            lbThongTinChung_2 = new Label();
            lbLoaiXe = new Span();
            lbGach1 = new Span();
            lbTenXe = new Span();
            lbGach2 = new Span();
            lbBienSo = new Span();
            lbGach3 = new Span();
            lbSokm = new Span();
            lbThoiGian = new Label();
            dteThoiGian = new DatePicker();
            lbSoKmNhapMoi = new Label();
            btnSoKmNhapMoi = new Frame();
            txtSoKmNhapMoi = new CustomEntry();
            btnHuy = new Button();
            btnTraCuu = new Button();
            gridCombobox = new Grid();
            row_gridCombobox = new RowDefinition();
            lbTitle_combobox = new Label();
            btnBack_combobox = new CachedImage();
            lst_combobox = new ListView();
            absPopup = new Grid();
            lbPopup = new Label();
            txtSokmTB_popup = new CustomEntry();
            btnHuy_popup = new Button();
            btnDongY_popup = new Button();
            absPopup_thongbao = new Grid();
            lbPopup_thongbao = new Label();
            btnDongY_popup_thongbao = new Button();
            grid_matketnoi = new Grid();
            grid_loading = new Grid();
            imgLoading = new ActivityIndicator();

            // Main screen
            var mainGrid = new Grid
            {
                ColumnSpacing = 5,
                RowSpacing = 0,
                BackgroundColor = Color.Transparent
            };
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0, 0, 1, 1));
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new OnIdiom<GridLength> { Phone = 70, Tablet = 90 } });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new OnIdiom<GridLength> { Phone = 70, Tablet = 90 } });
            mainGrid.RowDefinitions.Add(row_trencung);
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new OnIdiom<GridLength> { Phone = 40, Tablet = 50 } });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            lbTitle.BackgroundColor = Color.Transparent;
            lbTitle.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetRow(lbTitle, 1);
            Grid.SetColumn(lbTitle, 0);
            Grid.SetColumnSpan(lbTitle, 3);
            lbTitle.TextColor = Color.White;
            lbTitle.FontAttributes = FontAttributes.Bold;
            lbTitle.Margin = new Thickness(0, 5, 0, 0);
            lbTitle.HorizontalTextAlignment = TextAlignment.Center;
            lbTitle.FontSize = new OnIdiom<double> { Phone = 17, Tablet = 19 };
            mainGrid.Children.Add(lbTitle);

            btnBack.Source = "back_muiten_trang.png";
            btnBack.BackgroundColor = Color.Transparent;
            Grid.SetRow(btnBack, 1);
            Grid.SetColumn(btnBack, 0);
            btnBack.Margin = new Thickness(10, 15, 30, 5);
            mainGrid.Children.Add(btnBack);

            var btnBackArea = new Button { BackgroundColor = Color.Transparent };
            btnBackArea.Clicked += btnBack_Clicked;
            Grid.SetColumn(btnBackArea, 0);
            Grid.SetRow(btnBackArea, 0);
            Grid.SetRowSpan(btnBackArea, 2);
            mainGrid.Children.Add(btnBackArea);

            var contentBackground = new Label { BackgroundColor = Color.FromRgb(238, 238, 238) };
            Grid.SetColumn(contentBackground, 0);
            Grid.SetColumnSpan(contentBackground, 3);
            Grid.SetRow(contentBackground, 2);
            mainGrid.Children.Add(contentBackground);

            var contentGrid = new Grid { Margin = new Thickness(5, 0, 5, 0) };
            Grid.SetColumn(contentGrid, 0);
            Grid.SetColumnSpan(contentGrid, 3);
            Grid.SetRow(contentGrid, 2);
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 200 });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
            contentGrid.RowDefinitions.Add(row_admob_banner);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            Grid.SetRow(admob_banner, 0);
            Grid.SetColumn(admob_banner, 0);
            Grid.SetColumnSpan(admob_banner, 5);
            admob_banner.BackgroundColor = Color.Transparent;
            contentGrid.Children.Add(admob_banner);

            var scrollView = new ScrollView();
            Grid.SetColumn(scrollView, 0);
            Grid.SetColumnSpan(scrollView, 5);
            Grid.SetRow(scrollView, 1);

            var formGrid = new Grid();
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            btnChonXe.CornerRadius = 5f;
            btnChonXe.BorderColor = Color.DarkGray;
            btnChonXe.BackgroundColor = Color.White;
            Grid.SetColumn(btnChonXe, 0);
            Grid.SetColumnSpan(btnChonXe, 3);
            Grid.SetRow(btnChonXe, 0);
            btnChonXe.HasShadow = false;
            var btnChonXeTap = new TapGestureRecognizer();
            btnChonXeTap.Tapped += btnChonXe_Clicked;
            btnChonXe.GestureRecognizers.Add(btnChonXeTap);
            formGrid.Children.Add(btnChonXe);

            var imgDown = new Image
            {
                Source = "down.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5, 25, 10, 25),
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(imgDown, 0);
            Grid.SetColumnSpan(imgDown, 3);
            Grid.SetRow(imgDown, 0);
            var imgDownTap = new TapGestureRecognizer();
            imgDownTap.Tapped += btnChonXe_Clicked;
            imgDown.GestureRecognizers.Add(imgDownTap);
            formGrid.Children.Add(imgDown);

            lbThongTinChung.HorizontalTextAlignment = TextAlignment.Center;
            lbThongTinChung.VerticalTextAlignment = TextAlignment.Center;
            lbThongTinChung.Margin = new Thickness(20, 0, 20, 0);
            Grid.SetColumn(lbThongTinChung, 0);
            Grid.SetColumnSpan(lbThongTinChung, 3);
            Grid.SetRow(lbThongTinChung, 0);
            lbThongTinChung.TextColor = Color.Gray;
            var lbThongTinChungTap = new TapGestureRecognizer();
            lbThongTinChungTap.Tapped += btnChonXe_Clicked;
            lbThongTinChung.GestureRecognizers.Add(lbThongTinChungTap);
            formGrid.Children.Add(lbThongTinChung);

            lbThongTinChung_2.HorizontalTextAlignment = TextAlignment.Center;
            lbThongTinChung_2.VerticalTextAlignment = TextAlignment.Center;
            lbThongTinChung_2.Margin = new Thickness(20, 0, 20, 0);
            Grid.SetColumn(lbThongTinChung_2, 0);
            Grid.SetColumnSpan(lbThongTinChung_2, 3);
            Grid.SetRow(lbThongTinChung_2, 0);
            var vehicleInfo = new FormattedString();
            lbLoaiXe.TextColor = Color.FromRgb(0, 95, 89);
            vehicleInfo.Spans.Add(lbLoaiXe);
            lbGach1.TextColor = Color.Black;
            lbGach1.Text = " - ";
            vehicleInfo.Spans.Add(lbGach1);
            lbTenXe.TextColor = Color.FromRgb(0, 164, 159);
            vehicleInfo.Spans.Add(lbTenXe);
            lbGach2.TextColor = Color.Black;
            lbGach2.Text = " - ";
            vehicleInfo.Spans.Add(lbGach2);
            lbBienSo.TextColor = Color.FromRgb(233, 73, 34);
            vehicleInfo.Spans.Add(lbBienSo);
            lbGach3.TextColor = Color.Black;
            lbGach3.Text = " - ";
            vehicleInfo.Spans.Add(lbGach3);
            lbSokm.TextColor = Color.FromRgb(91, 12, 12);
            vehicleInfo.Spans.Add(lbSokm);
            lbThongTinChung_2.FormattedText = vehicleInfo;
            var lbThongTinChung2Tap = new TapGestureRecognizer();
            lbThongTinChung2Tap.Tapped += btnChonXe_Clicked;
            lbThongTinChung_2.GestureRecognizers.Add(lbThongTinChung2Tap);
            formGrid.Children.Add(lbThongTinChung_2);

            Grid.SetColumn(lbThoiGian, 0);
            Grid.SetRow(lbThoiGian, 1);
            lbThoiGian.Text = "";
            lbThoiGian.TextColor = Color.Black;
            lbThoiGian.HorizontalTextAlignment = TextAlignment.End;
            lbThoiGian.VerticalTextAlignment = TextAlignment.Center;
            lbThoiGian.BackgroundColor = Color.Transparent;
            lbThoiGian.Margin = new Thickness(10, 0, 0, 0);
            formGrid.Children.Add(lbThoiGian);

            var frameThoiGian = new Frame
            {
                CornerRadius = 5f,
                BorderColor = Color.FromRgb(220, 220, 220),
                HasShadow = false,
                BackgroundColor = Color.White
            };
            Grid.SetRow(frameThoiGian, 1);
            Grid.SetColumn(frameThoiGian, 1);
            formGrid.Children.Add(frameThoiGian);

            dteThoiGian.VerticalOptions = LayoutOptions.FillAndExpand;
            dteThoiGian.TextColor = Color.Black;
            dteThoiGian.BackgroundColor = Color.Transparent;
            Grid.SetColumn(dteThoiGian, 1);
            Grid.SetRow(dteThoiGian, 1);
            dteThoiGian.HorizontalOptions = LayoutOptions.FillAndExpand;
            dteThoiGian.Format = "dd/MM/yyyy";
            formGrid.Children.Add(dteThoiGian);

            Grid.SetColumn(lbSoKmNhapMoi, 0);
            Grid.SetRow(lbSoKmNhapMoi, 2);
            lbSoKmNhapMoi.Text = "";
            lbSoKmNhapMoi.TextColor = Color.Black;
            lbSoKmNhapMoi.HorizontalTextAlignment = TextAlignment.End;
            lbSoKmNhapMoi.VerticalTextAlignment = TextAlignment.Center;
            lbSoKmNhapMoi.BackgroundColor = Color.Transparent;
            formGrid.Children.Add(lbSoKmNhapMoi);

            btnSoKmNhapMoi.CornerRadius = 5f;
            btnSoKmNhapMoi.BorderColor = Color.FromRgb(220, 220, 220);
            btnSoKmNhapMoi.HasShadow = false;
            btnSoKmNhapMoi.BackgroundColor = Color.White;
            Grid.SetRow(btnSoKmNhapMoi, 2);
            Grid.SetColumn(btnSoKmNhapMoi, 1);
            formGrid.Children.Add(btnSoKmNhapMoi);

            txtSoKmNhapMoi.SetValue(CustomEntry.CornerRadiusProperty, 5d);
            txtSoKmNhapMoi.MaxLength = 9;
            txtSoKmNhapMoi.VerticalOptions = LayoutOptions.FillAndExpand;
            txtSoKmNhapMoi.SetValue(CustomEntry.BorderColorProperty, Color.Transparent);
            txtSoKmNhapMoi.TextColor = Color.Black;
            txtSoKmNhapMoi.PlaceholderColor = Color.Gray;
            txtSoKmNhapMoi.BackgroundColor = Color.Transparent;
            txtSoKmNhapMoi.Keyboard = Keyboard.Numeric;
            Grid.SetRow(txtSoKmNhapMoi, 2);
            txtSoKmNhapMoi.Text = "";
            Grid.SetColumn(txtSoKmNhapMoi, 1);
            txtSoKmNhapMoi.TextChanged += txtSoKmNhapMoi_TextChanged;
            formGrid.Children.Add(txtSoKmNhapMoi);

            var buttonGrid = new Grid();
            Grid.SetColumn(buttonGrid, 0);
            Grid.SetColumnSpan(buttonGrid, 3);
            Grid.SetRow(buttonGrid, 4);
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 120 });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 120 });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            btnHuy.BackgroundColor = Color.DarkRed;
            btnHuy.CornerRadius = 5;
            btnHuy.BorderWidth = 1;
            btnHuy.BorderColor = Color.WhiteSmoke;
            btnHuy.Clicked += btnHuy_Clicked;
            Grid.SetColumn(btnHuy, 1);
            btnHuy.TextColor = Color.WhiteSmoke;
            btnHuy.Padding = new Thickness(0);
            buttonGrid.Children.Add(btnHuy);

            btnTraCuu.BackgroundColor = Color.DarkGreen;
            btnTraCuu.CornerRadius = 5;
            btnTraCuu.BorderWidth = 1;
            btnTraCuu.BorderColor = Color.WhiteSmoke;
            btnTraCuu.Clicked += btnDongY_Clicked;
            Grid.SetColumn(btnTraCuu, 3);
            btnTraCuu.TextColor = Color.WhiteSmoke;
            btnTraCuu.Padding = new Thickness(0);
            buttonGrid.Children.Add(btnTraCuu);

            formGrid.Children.Add(buttonGrid);
            scrollView.Content = formGrid;
            contentGrid.Children.Add(scrollView);
            mainGrid.Children.Add(contentGrid);
            abs.Children.Add(mainGrid);

            // Selection list
            gridCombobox.RowSpacing = 0;
            AbsoluteLayout.SetLayoutFlags(gridCombobox, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(gridCombobox, new Rectangle(0, 0, 1, 1));
            gridCombobox.ColumnDefinitions.Add(new ColumnDefinition { Width = new OnIdiom<GridLength> { Phone = 70, Tablet = 90 } });
            gridCombobox.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridCombobox.ColumnDefinitions.Add(new ColumnDefinition { Width = new OnIdiom<GridLength> { Phone = 70, Tablet = 90 } });
            gridCombobox.RowDefinitions.Add(row_gridCombobox);
            gridCombobox.RowDefinitions.Add(new RowDefinition { Height = 50 });
            gridCombobox.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var comboboxHeader = new Button
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                BorderWidth = 0,
                IsEnabled = false
            };
            Grid.SetColumn(comboboxHeader, 0);
            Grid.SetColumnSpan(comboboxHeader, 3);
            Grid.SetRow(comboboxHeader, 0);
            Grid.SetRowSpan(comboboxHeader, 2);
            gridCombobox.Children.Add(comboboxHeader);

            lbTitle_combobox.Text = "";
            lbTitle_combobox.BackgroundColor = Color.Transparent;
            lbTitle_combobox.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetRow(lbTitle_combobox, 1);
            Grid.SetColumn(lbTitle_combobox, 0);
            Grid.SetColumnSpan(lbTitle_combobox, 3);
            lbTitle_combobox.FontAttributes = FontAttributes.Bold;
            lbTitle_combobox.TextColor = Color.Black;
            lbTitle_combobox.HorizontalTextAlignment = TextAlignment.Center;
            lbTitle_combobox.FontSize = new OnIdiom<double> { Phone = 17, Tablet = 19 };
            gridCombobox.Children.Add(lbTitle_combobox);

            btnBack_combobox.DownsampleToViewSize = true;
            btnBack_combobox.Source = "back_muiten_den.png";
            btnBack_combobox.BackgroundColor = Color.Transparent;
            Grid.SetRow(btnBack_combobox, 1);
            Grid.SetColumn(btnBack_combobox, 0);
            btnBack_combobox.Margin = new Thickness(15, 15, 0, 15);
            btnBack_combobox.HorizontalOptions = LayoutOptions.Start;
            gridCombobox.Children.Add(btnBack_combobox);

            var btnBackComboboxArea = new Button();
            btnBackComboboxArea.Clicked += BtnBack_combobox_Clicked;
            btnBackComboboxArea.BackgroundColor = Color.Transparent;
            btnBackComboboxArea.BorderWidth = 0;
            Grid.SetColumn(btnBackComboboxArea, 0);
            Grid.SetRow(btnBackComboboxArea, 0);
            Grid.SetRowSpan(btnBackComboboxArea, 2);
            gridCombobox.Children.Add(btnBackComboboxArea);

            Grid.SetRow(lst_combobox, 2);
            Grid.SetColumn(lst_combobox, 0);
            Grid.SetColumnSpan(lst_combobox, 3);
            lst_combobox.BackgroundColor = Color.White;
            lst_combobox.SeparatorVisibility = SeparatorVisibility.None;
            lst_combobox.SelectionMode = ListViewSelectionMode.None;
            lst_combobox.ItemTapped += Lst_combobox_ItemTapped;
            lst_combobox.RowHeight = 50;
            var comboboxTemplateLoader = new ComboboxTemplateLoader { root = this };
            var comboboxTemplate = new DataTemplate(comboboxTemplateLoader.LoadDataTemplate);
            comboboxTemplateLoader.parentValues = new object[] { comboboxTemplate, lst_combobox, gridCombobox, abs, this };
            lst_combobox.ItemTemplate = comboboxTemplate;
            gridCombobox.Children.Add(lst_combobox);
            abs.Children.Add(gridCombobox);

            // Input pop-up
            AbsoluteLayout.SetLayoutFlags(absPopup, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(absPopup, new Rectangle(0, 0, 1, 1));
            absPopup.RowSpacing = 0;
            absPopup.ColumnSpacing = 0;
            absPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = 30 });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = 50 });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = 1 });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = 30 });

            var popupShade = new Label { BackgroundColor = Color.Black, Opacity = 0.7 };
            Grid.SetColumn(popupShade, 0);
            Grid.SetColumnSpan(popupShade, 5);
            Grid.SetRow(popupShade, 0);
            Grid.SetRowSpan(popupShade, 8);
            absPopup.Children.Add(popupShade);

            var popupBox = new Button { CornerRadius = 8, BackgroundColor = Color.White };
            Grid.SetColumn(popupBox, 2);
            Grid.SetRow(popupBox, 2);
            Grid.SetRowSpan(popupBox, 4);
            absPopup.Children.Add(popupBox);

            lbPopup.BackgroundColor = Color.Transparent;
            lbPopup.TextColor = Color.Black;
            lbPopup.FontSize = 15;
            Grid.SetColumn(lbPopup, 2);
            Grid.SetRow(lbPopup, 2);
            lbPopup.Margin = new Thickness(20);
            lbPopup.HorizontalTextAlignment = TextAlignment.Center;
            lbPopup.VerticalTextAlignment = TextAlignment.Center;
            absPopup.Children.Add(lbPopup);

            var popupEntryBorder = new Button
            {
                BorderColor = Color.DarkGray,
                BorderWidth = 1,
                CornerRadius = 3,
                IsEnabled = false,
                BackgroundColor = Color.White,
                Margin = new Thickness(10, 0, 10, 10)
            };
            Grid.SetColumn(popupEntryBorder, 2);
            Grid.SetRow(popupEntryBorder, 3);
            absPopup.Children.Add(popupEntryBorder);

            txtSokmTB_popup.VerticalOptions = LayoutOptions.FillAndExpand;
            txtSokmTB_popup.MaxLength = 13;
            txtSokmTB_popup.SetValue(CustomEntry.BorderColorProperty, Color.Transparent);
            txtSokmTB_popup.TextColor = Color.Black;
            txtSokmTB_popup.BackgroundColor = Color.Transparent;
            txtSokmTB_popup.Margin = new Thickness(10, 0, 10, 10);
            txtSokmTB_popup.Keyboard = Keyboard.Numeric;
            txtSokmTB_popup.SetValue(CustomEntry.BorderWitdhProperty, 0d);
            Grid.SetColumn(txtSokmTB_popup, 2);
            Grid.SetRow(txtSokmTB_popup, 3);
            txtSokmTB_popup.TextChanged += txtSokmTB_popup_TextChanged;
            txtSokmTB_popup.Unfocused += txtSokmTB_popup_Unfocused;
            txtSokmTB_popup.Text = "0";
            txtSokmTB_popup.HorizontalTextAlignment = TextAlignment.Center;
            absPopup.Children.Add(txtSokmTB_popup);

            var popupSeparator = new Label { BackgroundColor = Color.DarkGray };
            Grid.SetColumn(popupSeparator, 2);
            Grid.SetRow(popupSeparator, 4);
            absPopup.Children.Add(popupSeparator);

            var popupButtons = new Grid();
            Grid.SetColumn(popupButtons, 2);
            Grid.SetRow(popupButtons, 5);
            popupButtons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            popupButtons.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
            popupButtons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var popupButtonSeparator = new Label { BackgroundColor = Color.DarkGray };
            Grid.SetColumn(popupButtonSeparator, 1);
            popupButtons.Children.Add(popupButtonSeparator);

            btnHuy_popup.TextColor = Color.Red;
            btnHuy_popup.Clicked += btnHuy_popup_Clicked;
            Grid.SetColumn(btnHuy_popup, 0);
            btnHuy_popup.BackgroundColor = Color.Transparent;
            popupButtons.Children.Add(btnHuy_popup);

            btnDongY_popup.TextColor = Color.Blue;
            btnDongY_popup.Clicked += btnDongY_popup_Clicked;
            Grid.SetColumn(btnDongY_popup, 2);
            btnDongY_popup.BackgroundColor = Color.Transparent;
            popupButtons.Children.Add(btnDongY_popup);

            absPopup.Children.Add(popupButtons);
            abs.Children.Add(absPopup);

            // Notice pop-up
            AbsoluteLayout.SetLayoutFlags(absPopup_thongbao, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(absPopup_thongbao, new Rectangle(0, 0, 1, 1));
            absPopup_thongbao.RowSpacing = 0;
            absPopup_thongbao.ColumnSpacing = 0;
            absPopup_thongbao.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
            absPopup_thongbao.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            absPopup_thongbao.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            absPopup_thongbao.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            absPopup_thongbao.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
            absPopup_thongbao.RowDefinitions.Add(new RowDefinition { Height = 30 });
            absPopup_thongbao.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            absPopup_thongbao.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            absPopup_thongbao.RowDefinitions.Add(new RowDefinition { Height = 1 });
            absPopup_thongbao.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            absPopup_thongbao.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            absPopup_thongbao.RowDefinitions.Add(new RowDefinition { Height = 30 });

            var noticeShade = new Label { BackgroundColor = Color.Black, Opacity = 0.7 };
            Grid.SetColumn(noticeShade, 0);
            Grid.SetColumnSpan(noticeShade, 5);
            Grid.SetRow(noticeShade, 0);
            Grid.SetRowSpan(noticeShade, 7);
            absPopup_thongbao.Children.Add(noticeShade);

            var noticeBox = new Button { CornerRadius = 8, BackgroundColor = Color.White };
            Grid.SetColumn(noticeBox, 2);
            Grid.SetRow(noticeBox, 2);
            Grid.SetRowSpan(noticeBox, 3);
            absPopup_thongbao.Children.Add(noticeBox);

            lbPopup_thongbao.BackgroundColor = Color.Transparent;
            lbPopup_thongbao.TextColor = Color.Black;
            lbPopup_thongbao.FontSize = 15;
            Grid.SetColumn(lbPopup_thongbao, 2);
            Grid.SetRow(lbPopup_thongbao, 2);
            lbPopup_thongbao.Margin = new Thickness(20);
            lbPopup_thongbao.HorizontalTextAlignment = TextAlignment.Center;
            lbPopup_thongbao.VerticalTextAlignment = TextAlignment.Center;
            absPopup_thongbao.Children.Add(lbPopup_thongbao);

            var noticeSeparator = new Label { BackgroundColor = Color.DarkGray };
            Grid.SetColumn(noticeSeparator, 2);
            Grid.SetRow(noticeSeparator, 3);
            absPopup_thongbao.Children.Add(noticeSeparator);

            btnDongY_popup_thongbao.TextColor = Color.Blue;
            btnDongY_popup_thongbao.Clicked += btnDongY_popup_thongbao_Clicked;
            Grid.SetColumn(btnDongY_popup_thongbao, 2);
            Grid.SetRow(btnDongY_popup_thongbao, 4);
            btnDongY_popup_thongbao.BackgroundColor = Color.Transparent;
            absPopup_thongbao.Children.Add(btnDongY_popup_thongbao);

            abs.Children.Add(absPopup_thongbao);

            // No connection panel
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

            var noConnectionBackground = new Label { BackgroundColor = Color.White };
            Grid.SetColumn(noConnectionBackground, 0);
            Grid.SetColumnSpan(noConnectionBackground, 3);
            Grid.SetRow(noConnectionBackground, 0);
            Grid.SetRowSpan(noConnectionBackground, 6);
            grid_matketnoi.Children.Add(noConnectionBackground);

            var imgNoInternet = new CachedImage
            {
                DownsampleToViewSize = true,
                Source = "nointernet.png",
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(imgNoInternet, 1);
            Grid.SetRow(imgNoInternet, 1);
            grid_matketnoi.Children.Add(imgNoInternet);

            var lbNoConnection = new Label
            {
                Text = "Có lỗi xảy ra. Vui lòng kiểm tra kết nối mạng và thử lại!",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromRgb(51, 51, 51),
                FontSize = new OnIdiom<double> { Phone = 20, Tablet = 22 }
            };
            Grid.SetColumn(lbNoConnection, 1);
            Grid.SetRow(lbNoConnection, 2);
            grid_matketnoi.Children.Add(lbNoConnection);

            var btnThuLaiKetNoi = new Button
            {
                Padding = new Thickness(0),
                Text = "THỬ LẠI",
                BackgroundColor = Color.Red,
                TextColor = Color.White
            };
            Grid.SetColumn(btnThuLaiKetNoi, 1);
            Grid.SetRow(btnThuLaiKetNoi, 4);
            btnThuLaiKetNoi.Clicked += BtnThuLaiKetNoi_Clicked;
            btnThuLaiKetNoi.CornerRadius = 5;
            btnThuLaiKetNoi.FontSize = new OnIdiom<double> { Phone = 20, Tablet = 22 };
            grid_matketnoi.Children.Add(btnThuLaiKetNoi);

            abs.Children.Add(grid_matketnoi);

            // Loading overlay
            AbsoluteLayout.SetLayoutFlags(grid_loading, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(grid_loading, new Rectangle(0, 0, 1, 1));
            grid_loading.IsVisible = false;
            grid_loading.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid_loading.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            grid_loading.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid_loading.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid_loading.RowDefinitions.Add(new RowDefinition { Height = 50 });
            grid_loading.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var loadingShade = new Label { BackgroundColor = Color.Black, Opacity = 0.5 };
            Grid.SetColumn(loadingShade, 0);
            Grid.SetColumnSpan(loadingShade, 3);
            Grid.SetRow(loadingShade, 0);
            Grid.SetRowSpan(loadingShade, 3);
            grid_loading.Children.Add(loadingShade);

            imgLoading.Color = Color.Yellow;
            imgLoading.BackgroundColor = Color.Transparent;
            Grid.SetColumn(imgLoading, 1);
            Grid.SetRow(imgLoading, 1);
            grid_loading.Children.Add(imgLoading);

            abs.Children.Add(grid_loading);

            Content = abs;
        }
    }
}
