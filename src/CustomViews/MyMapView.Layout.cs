/*
 * Builds the whole screen in code as one AbsoluteLayout whose children stack in order: toolbar,
 * map and banner grid, side list panel, popup, combobox, purchase dialog, dimming button, menu,
 * no-connection screen, then loading overlay, each covering the earlier ones.
 */
using FFImageLoading.Forms;
using myvehicles.Interface;
using myvehicles.Model;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace myvehicles.CustomViews
{
    public partial class MyMapView : ContentView
    {
        AbsoluteLayout abs, absDanhSachTin;
        ScrollView absMenu;
        Grid absPopup, gridCombobox, grid_muahang, grid_matketnoi, grid_loading;
        RowDefinition row_trencung, row_admob_banner, row_gridCombobox, row_tren_menu;
        ImageButton btn1, btn2, btn3, btn4, btnAmThanh, btnAnHienDanhSachTin;
        CustomMap map;
        AdMobView admob_banner;
        CachedImage btnBack_combobox;
        Button btnDongY, btnDongY_MuaHang, btnNen;
        Label lbNenDanhSachTin, lbPopup, lbTitle_combobox, lbTieuDe_MuaHang, lbNoidung_muahang, lb_btnTren, lb_btnDuoi;
        Label lbTraCuu_menu, lbPhuongTien_menu, lbLanBanh_menu, lbKinhDoanh_menu, lbDanhSachGara_menu, lbTintuc_menu, lbSettings_menu;
        ListView lstDanhSachTin, lst_combobox;
        ActivityIndicator imgLoading;
        double NoidungVetTrai;

        /// <summary>
        /// Assigns the control fields, so it must run before other members use them. Combobox cells
        /// take their width from this.Parent.Parent.Parent cast to AbsoluteLayout, so rows can only
        /// be built once the view sits at that depth.
        /// </summary>
        private void InitializeComponent()
        {
            abs = new AbsoluteLayout()
            {
                BackgroundColor = Color.Transparent
            };
            Grid baseView = new Grid();

            baseView.ColumnSpacing = 5;
            baseView.RowSpacing = 0;
            baseView.BackgroundColor = Color.Transparent;
            AbsoluteLayout.SetLayoutFlags(baseView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(baseView, new Rectangle(0f, 0f, 1f, 1f));
            baseView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            baseView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            baseView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            baseView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            baseView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            baseView.RowDefinitions.Add(row_trencung = new RowDefinition());
            baseView.RowDefinitions.Add(new RowDefinition() { Height = new OnIdiom<GridLength>() { Phone = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40"), Tablet = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") } });
            baseView.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            baseView.RowDefinitions.Add(row_admob_banner = new RowDefinition());

            btn1 = new ImageButton()
            {
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("menu.png"),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(10, 5, 5, 5)
            };
            btn1.Clicked += btnBack_Clicked;
            baseView.Children.Add(btn1, 0, 1);

            btnAmThanh = new ImageButton()
            {
                BackgroundColor = Color.Transparent,
                CornerRadius = 2,
                Padding = new Thickness(5, 5, 5, 5)
            };
            btnAmThanh.Clicked += btnAmThanh_Clicked;
            baseView.Children.Add(btnAmThanh, 1, 1);

            btn2 = new ImageButton()

            {
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("position.png"),
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(5, 5, 5, 5)
            };
            btn2.Clicked += ViTriHienTai_Clicked;
            baseView.Children.Add(btn2, 2, 1);

            btn3 = new ImageButton()
            {
                BackgroundColor = Color.Transparent,
                CornerRadius = 2,
                Padding = new Thickness(5, 5, 5, 5),
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("ico_odo.png")
            };
            btn3.Clicked += btnNhapODO_Clicked;
            baseView.Children.Add(btn3, 3, 1);

            btn4 = new ImageButton()
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("edit.png"),
                Padding = new Thickness(5, 5, 10, 5)

            };
            btn4.Clicked += btnTaoTinMoi_Clicked;
            baseView.Children.Add(btn4, 4, 1);

            map = new CustomMap()
            {
                IsShowingUser = true,
                MapType = Xamarin.Forms.Maps.MapType.Street
            };

            baseView.Children.Add(map, 0, 5, 2, 3);
            baseView.Children.Add(admob_banner = new AdMobView() { BackgroundColor = Color.Transparent}, 0, 5, 3, 4);
            abs.Children.Add(baseView);

            absDanhSachTin = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(absDanhSachTin, AbsoluteLayoutFlags.None);
            btnAnHienDanhSachTin = new ImageButton()
            {
                BackgroundColor = Color.White,
                BorderWidth = 1,
                BorderColor = Color.Black,
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("xanh_sangtrai.png"),

            };
            AbsoluteLayout.SetLayoutFlags(btnAnHienDanhSachTin, AbsoluteLayoutFlags.None);
            btnAnHienDanhSachTin.Clicked += btnAnHienDanhSachTin_Clicked;
            absDanhSachTin.Children.Add(btnAnHienDanhSachTin);
            lbNenDanhSachTin = new Label()
            {
                BackgroundColor = Color.DarkRed,
                Opacity = 0.8,
            };
            AbsoluteLayout.SetLayoutFlags(lbNenDanhSachTin, AbsoluteLayoutFlags.HeightProportional);
            absDanhSachTin.Children.Add(lbNenDanhSachTin);
            lstDanhSachTin = new ListView()
            {
                SelectionMode = ListViewSelectionMode.None,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
            };
            AbsoluteLayout.SetLayoutFlags(lstDanhSachTin, AbsoluteLayoutFlags.HeightProportional);

            DataTemplate template = new DataTemplate(() =>
            {
                AbsoluteLayout cell = new AbsoluteLayout();
                double width = (this.Parent.Parent.Parent as AbsoluteLayout).Width;
                double w = width / 3;

                #region  lb_TieuDe - Số lượng trưng bày
                Label lbtittle = new Label();
                lbtittle.VerticalOptions = LayoutOptions.Start;
                lbtittle.VerticalTextAlignment = TextAlignment.Center;

                lbtittle.FontAttributes = FontAttributes.Bold;
                cell.Children.Add(lbtittle);
                Label lb_sanpham = new Label() { VerticalTextAlignment = TextAlignment.Center, Text = "", TextColor = Color.Black, Opacity = 0.8 };
                cell.Children.Add(lb_sanpham, new Rectangle(0, 0, w, 30));

                ImageButton img_iconmenu = new ImageButton()
                {
                    Source = new FontImageSource()
                    {
                        Glyph = FontAwesome.WebFont.EllipsisV,
                        FontFamily = "FontAwesome5Solid",
                        Size = 20.0,
                        Color = Color.Black,
                    },
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent
                };

                cell.Children.Add(img_iconmenu, new Rectangle(w, 0, w, 30));
                #endregion

                #region Image_PhongChiNho
                Xamarin.Forms.Maps.Map map = new Xamarin.Forms.Maps.Map()
                {
                    IsShowingUser = true,
                    MapType =
                        Xamarin.Forms.Maps.MapType.Street,
                    IsEnabled = false,
                    InputTransparent = true
                };

                cell.Children.Add(map, new Rectangle(0, 30, width, w / 3 * 2));
                AbsoluteLayout ab = new AbsoluteLayout()
                {
                    BackgroundColor = Color.Black,
                    Opacity = 0.3,
                    IsEnabled = false,
                };
                cell.Children.Add(ab, new Rectangle(0, 30, width, w / 3 * 2));


                AbsoluteLayout Image_PhongChiNho = new AbsoluteLayout();
                AbsoluteLayout imgPhongChi = new AbsoluteLayout()
                {
                    WidthRequest = w - 20,
                    HeightRequest = w - 20,
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(5, 5, 5, 5),
                };

                CachedImage imgLoai2 = new CachedImage()
                {
                    DownsampleToViewSize = true,
                    BackgroundColor = Color.Transparent,
                    WidthRequest = w - 20,
                    HeightRequest = w - 20,
                    Margin = new Thickness(0, 0, (w - 10) / 2 - 5, (w - 10) / 2 - 5),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End
                };
                imgPhongChi.Children.Add(imgLoai2);

                CachedImage imgicon = new CachedImage()
                {
                    DownsampleToViewSize = true,
                    BackgroundColor = Color.Transparent,
                    WidthRequest = (w - 15) / 2,
                    HeightRequest = (w - 15) / 2,
                    Margin = new Thickness(0, 0, 5, 5),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End
                };
                imgPhongChi.Children.Add(imgicon);


                Label lbSoHieu = new Label()
                {
                    TextColor = Color.Black,
                    Text = "114.47"
                };
                lbSoHieu.FontAttributes = FontAttributes.Bold;
                lbSoHieu.VerticalTextAlignment = TextAlignment.Center;
                imgPhongChi.Children.Add(lbSoHieu);

                Image_PhongChiNho.Children.Add(imgPhongChi, new Rectangle(0, 0, w, w));

                cell.Children.Add(Image_PhongChiNho, new Rectangle(w, 30, w, w));


                #endregion

                #region VIetTIN
                AbsoluteLayout vso1 = new AbsoluteLayout() { Margin = new Thickness(0, 0, 4 * w / 3, 0) };
                Image img1 = new Image()
                {
                    BackgroundColor = Color.Transparent,
                    Source = new portableImageSourceHandler().LoadImage("ip_sign.png", 15, 15),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                };
                vso1.Children.Add(img1, new Rectangle(0, w / 3, w / 15, w / 2 - w / 3));
                Label lbtien = new Label()
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Text = "24h00 ",
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 15
                };
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += (s, e) =>
                {
                };
                lbtien.GestureRecognizers.Add(tapGesture);
                vso1.Children.Add(lbtien, new Rectangle(NoidungVetTrai, w / 3, width - NoidungVetTrai, w / 2 - w / 3));
                cell.Children.Add(vso1, new Rectangle(0, w / 3 * 2 + 30, 2 * w, 15));

                #endregion

                #region VIetTIN1
                AbsoluteLayout vso = new AbsoluteLayout() { Margin = new Thickness(0, 0, 4 * w / 3, 0) };
                Image img = new Image()
                {
                    BackgroundColor = Color.Transparent,
                    Source = new portableImageSourceHandler().LoadImage("oto_sign.png", 15, 15),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                };
                vso.Children.Add(img, new Rectangle(0, w / 3, w / 15, w / 2 - w / 3));
                Label lbtien2 = new Label()
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Text = "24h00 ",
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 15
                };
                var tapGesture2 = new TapGestureRecognizer();
                tapGesture2.Tapped += (s, e) =>
                {
                };
                lbtien2.GestureRecognizers.Add(tapGesture2);
                vso.Children.Add(lbtien2, new Rectangle(NoidungVetTrai, w / 3, width - NoidungVetTrai, w / 2 - w / 3));
                cell.Children.Add(vso, new Rectangle(0, 2 * w / 3 * 2, 2 * w, 15));

                #endregion


                StackLayout st = new StackLayout() { BackgroundColor = Color.Gray, Opacity = 0.2, Orientation = StackOrientation.Horizontal };

                cell.Children.Add(st, new Rectangle(0, 0, 0, 0));
                return new ViewCell() { View = cell };
            });
            lstDanhSachTin.ItemTemplate = new DataTemplate(LoadDataTemplate);


            absDanhSachTin.Children.Add(lstDanhSachTin);

            abs.Children.Add(absDanhSachTin);

            #region absPopup
            absPopup = new Grid();
            AbsoluteLayout.SetLayoutFlags(absPopup, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(absPopup, new Rectangle(0f, 0f, 1f, 1f));

            absPopup.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("20") });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("auto") });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            absPopup.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("20") });

            absPopup.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("auto") });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1") });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("auto") });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            absPopup.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });



            Label lbNendialog = new Label()
            {
                BackgroundColor = Color.Black,
                Opacity = 0.5
            };


            absPopup.Children.Add(lbNendialog, 0, 5, 0, 7);

            Button btnNendialog = new Button()
            {
                CornerRadius = 8,
                BackgroundColor = Color.White
            };
            absPopup.Children.Add(btnNendialog, 2, 3, 2, 5);

            lbPopup = new Label()
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.Black,
                FontSize = 15,
                Margin = new Thickness(10, 10, 10, 10),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            absPopup.Children.Add(lbPopup, 2, 2);

            Label lb_gachngang = new Label()
            {
                BackgroundColor = Color.DarkGray
            };

            absPopup.Children.Add(lb_gachngang, 2, 3);


            btnDongY = new Button()
            {
                BackgroundColor = Color.Transparent
            };
            btnDongY.Clicked += btnDongY_Clicked;
            absPopup.Children.Add(btnDongY, 2, 4);
            #endregion
            abs.Children.Add(absPopup);

            #region absCombobox
            gridCombobox = new Grid()
            {
                RowSpacing = 0
            };
            AbsoluteLayout.SetLayoutFlags(gridCombobox, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(gridCombobox, new Rectangle(0f, 0f, 1f, 1f));
            gridCombobox.ColumnDefinitions.Add(new ColumnDefinition() { Width = new OnIdiom<GridLength>() { Phone = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("70"), Tablet = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("90") } });
            gridCombobox.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            gridCombobox.ColumnDefinitions.Add(new ColumnDefinition() { Width = new OnIdiom<GridLength>() { Phone = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("70"), Tablet = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("90") } });
            gridCombobox.RowDefinitions.Add(row_gridCombobox = new RowDefinition());
            gridCombobox.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            gridCombobox.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

            Label lbNendiaglog_combobox = new Label()
            {
                BackgroundColor = Color.White,
            };

            gridCombobox.Children.Add(lbNendiaglog_combobox, 0, 3, 0, 2);
            lbTitle_combobox = new Label()
            {
                Text = "",
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double>() { Phone = 17, Tablet = 19 },
            };
            gridCombobox.Children.Add(lbTitle_combobox, 0, 3, 1, 2);

            btnBack_combobox = new CachedImage()
            {
                DownsampleToViewSize = true,
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("back_muiten_den.png"),
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(15, 15, 0, 15),
                HorizontalOptions = LayoutOptions.Start,

            };
            gridCombobox.Children.Add(btnBack_combobox, 0, 1);

            Button btnclick_combobox = new Button()
            {
                BackgroundColor = Color.Transparent,
                BorderWidth = 0
            };
            btnclick_combobox.Clicked += BtnBack_combobox_Clicked;
            gridCombobox.Children.Add(btnclick_combobox, 0, 1, 0, 2);


            lst_combobox = new ListView()
            {
                BackgroundColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None,
                RowHeight = 50
            };
            lst_combobox.ItemTapped += Lst_combobox_ItemTapped;
            DataTemplate template_combobox = new DataTemplate(() =>
            {
                Grid cell = new Grid()
                {
                    BackgroundColor = Color.Transparent
                };
                double width = (this.Parent.Parent.Parent as AbsoluteLayout).Width;
                cell.ColumnDefinitions.Add(new ColumnDefinition() { Width = width });

                cell.RowDefinitions.Add(new RowDefinition() { Height = 50 });
                cell.RowDefinitions.Add(new RowDefinition() { Height = 1 });
                StackLayout st1 = new StackLayout()
                {
                    BackgroundColor = Color.White
                };
                cell.Children.Add(st1, 0, 1, 0, 1);
                Image img1 = new Image()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 0, 0),
                    Source = new portableImageSourceHandler().LoadImage("gachchan_60x60.png", 15, 15),

                };
                cell.Children.Add(img1, 0, 0);

                Label lb_Ten1 = new Label { FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation, VerticalTextAlignment = TextAlignment.Center, Text = "", Margin = new Thickness(10, 0, 10, 0) };
                var cellBinding = new Binding("noiDung");
                lb_Ten1.SetBinding(Label.TextProperty, cellBinding);

                cell.Children.Add(lb_Ten1, 0, 0);
                StackLayout st = new StackLayout()
                {
                    BackgroundColor = Color.Gray,
                    Opacity = 0.5
                };
                cell.Children.Add(st, 0, 1, 1, 2);
                return new ViewCell() { View = cell };
            });
            lst_combobox.ItemTemplate = template_combobox;
            gridCombobox.Children.Add(lst_combobox, 0, 3, 2, 3);
            abs.Children.Add(gridCombobox);
            #endregion

            #region Mua hàng
            grid_muahang = new Grid();
            AbsoluteLayout.SetLayoutFlags(grid_muahang, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(grid_muahang, new Rectangle(0f, 0f, 1f, 1f));
            grid_muahang.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            grid_muahang.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("300") });
            grid_muahang.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

            grid_muahang.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            grid_muahang.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("400") });
            grid_muahang.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            Label lblmuahang = new Label()
            {
                BackgroundColor = Color.Black,
                Opacity = 0.8
            };
            grid_muahang.Children.Add(lblmuahang, 0, 3, 0, 3);
            Button btnNen_muahang = new Button()
            {
                Margin = new Thickness(15, 15, 15, 15),
                BackgroundColor = new Xamarin.Forms.Color(0.11372549086809158, 0.32156863808631897, 0.729411780834198),
                IsEnabled = false,
                CornerRadius = 10,
                BorderWidth = 0
            };

            grid_muahang.Children.Add(btnNen_muahang, 1, 1);

            Button btnMask_muahang = new Button()
            {
                Margin = new Thickness(17, 60, 17, 17),
                BackgroundColor = Color.Black,
                Opacity = 0.5,
                IsEnabled = false,
                CornerRadius = 10,
                BorderWidth = 0
            };
            grid_muahang.Children.Add(btnMask_muahang, 1, 1);

            Image imgVip_muahang = new Image()
            {
                Margin = new Thickness(125, 60, 125, 290),
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("vip.png"),
                BackgroundColor = Color.Transparent
            };
            grid_muahang.Children.Add(imgVip_muahang, 1, 1);
            grid_muahang.Children.Add(lbTieuDe_MuaHang = new Label()
            {
                Margin = new Thickness(20, 20, 20, 345),
                TextColor = new Xamarin.Forms.Color(0.9921568632125854, 0.7372549176216125, 0.0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }, 1, 1);
            grid_muahang.Children.Add(lbNoidung_muahang = new Label()
            {
                Margin = new Thickness(20, 100, 20, 65),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }, 1, 1);
            ImageButton btnClose_muahang = new ImageButton()
            {
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("close_muahang.png"),
                Margin = new Thickness(270, 0, 0, 370),
                BackgroundColor = Color.Transparent
            };
            btnClose_muahang.Clicked += btnClose_MuaHang_Clicked;
            grid_muahang.Children.Add(btnClose_muahang, 1, 1);
            btnDongY_MuaHang = new Button()
            {
                BackgroundColor = new Xamarin.Forms.Color(0, 0.572549045085907, 0, 1),
                CornerRadius = 10,
                Margin = new Thickness(30, 330, 30, 20),
                BorderColor = new Xamarin.Forms.Color(0.3294117748737335, 0.8901960849761963, 0.0, 1),
                BorderWidth = 3
            };
            btnDongY_MuaHang.Clicked += btnDongY_MuaHang_Clicked;
            grid_muahang.Children.Add(btnDongY_MuaHang, 1, 1);

            lb_btnTren = new Label()
            {
                Margin = new Thickness(35, 335, 35, 35),
                Text = "",
                TextColor = new Xamarin.Forms.Color(0.9607843160629272, 0.9764705896377563, 0.19607843458652496),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            TapGestureRecognizer tapGesture_btnTren = new TapGestureRecognizer();
            tapGesture_btnTren.Tapped += btnDongY_MuaHang_Clicked;
            lb_btnTren.GestureRecognizers.Add(tapGesture_btnTren);
            grid_muahang.Children.Add(lb_btnTren, 1, 1);
            lb_btnDuoi = new Label()
            {
                Margin = new Thickness(35, 360, 35, 25),
                Text = "",
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            TapGestureRecognizer tapGesture_btnDuoi = new TapGestureRecognizer();
            tapGesture_btnDuoi.Tapped += btnDongY_MuaHang_Clicked;
            lb_btnDuoi.GestureRecognizers.Add(tapGesture_btnDuoi);
            grid_muahang.Children.Add(lb_btnDuoi, 1, 1);
            abs.Children.Add(grid_muahang);
            #endregion

            btnNen = new Button
            {
                CornerRadius = 0,
                BackgroundColor = Color.Black,
                Opacity = 0.8,
            };
            AbsoluteLayout.SetLayoutFlags(btnNen, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(btnNen, new Rectangle(0f, 0f, 1f, 1f));
            btnNen.Clicked += btnNen_Clicked;
            abs.Children.Add(btnNen);

            absMenu = new ScrollView();
            AbsoluteLayout.SetLayoutFlags(absMenu, AbsoluteLayoutFlags.HeightProportional);
            absMenu.BackgroundColor = Color.White;

            Grid gridMenu = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            gridMenu.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("15") });
            gridMenu.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("30") });
            gridMenu.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

            gridMenu.RowDefinitions.Add(row_tren_menu = new RowDefinition());
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            gridMenu.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1") });

            Label lbKhoang1 = new Label()
            {
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 15, 0)

            };
            lbKhoang1.HorizontalTextAlignment = TextAlignment.End;
            lbKhoang1.VerticalTextAlignment = TextAlignment.Center;
            lbKhoang1.Text = "Đóng";
            lbKhoang1.TextColor = Color.Red;
            lbKhoang1.FontSize = 14;
            TapGestureRecognizer tapGesture_lbKhoang1 = new TapGestureRecognizer();
            tapGesture_lbKhoang1.Tapped += btnNen_Clicked;
            lbKhoang1.GestureRecognizers.Add(tapGesture_lbKhoang1);
            gridMenu.Children.Add(lbKhoang1, 2, 1);

            ImageButton img_tracuu_menu = new ImageButton()
            {
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("search.png"),
                BackgroundColor = Color.Transparent
            };
            img_tracuu_menu.Clicked += TraCuu_menu_Clicked;
            gridMenu.Children.Add(img_tracuu_menu, 1, 2);

            lbTraCuu_menu = new Label()
            {
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                Text = "",
                Margin = new Thickness(10, 0, 0, 0),
            };
            TapGestureRecognizer tapGesture_lbTraCuu_menu = new TapGestureRecognizer();
            tapGesture_lbTraCuu_menu.Tapped += TraCuu_menu_Clicked;
            lbTraCuu_menu.GestureRecognizers.Add(tapGesture_lbTraCuu_menu);
            gridMenu.Children.Add(lbTraCuu_menu, 2, 2);

            ImageButton img_phuongtien_menu = new ImageButton()
            {
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("phuongTien_logo_2.png"),
                BackgroundColor = Color.Transparent,

            };
            img_phuongtien_menu.Clicked += PhuongTien_menu_Clicked;
            gridMenu.Children.Add(img_phuongtien_menu, 1, 4);

            lbPhuongTien_menu = new Label()
            {
                Text = "",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0),

            };
            TapGestureRecognizer tapGesture_lbPhuongTien_menu = new TapGestureRecognizer();
            tapGesture_lbPhuongTien_menu.Tapped += PhuongTien_menu_Clicked;
            lbPhuongTien_menu.GestureRecognizers.Add(tapGesture_lbPhuongTien_menu);
            gridMenu.Children.Add(lbPhuongTien_menu, 2, 4);

            ImageButton img_lanbanh_menu = new ImageButton()
            {
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("lanbanh_logo_2.png"),
                BackgroundColor = Color.Transparent,
            };
            img_lanbanh_menu.Clicked += LanBanh_menu_Clicked;
            gridMenu.Children.Add(img_lanbanh_menu, 1, 6);

            lbLanBanh_menu = new Label()
            {
                Text = "",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0),
            };
            TapGestureRecognizer tapGesture_lbLanBanh_menu = new TapGestureRecognizer();
            tapGesture_lbLanBanh_menu.Tapped += LanBanh_menu_Clicked;
            lbLanBanh_menu.GestureRecognizers.Add(tapGesture_lbLanBanh_menu);
            gridMenu.Children.Add(lbLanBanh_menu, 2, 6);

            ImageButton img_kinhdoanh_menu = new ImageButton()
            {
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("kinhdoanh_logo_2.png"),
                BackgroundColor = Color.Transparent,
            };
            img_kinhdoanh_menu.Clicked += KinhDoanh_menu_Clicked;
            gridMenu.Children.Add(img_kinhdoanh_menu, 1, 8);

            lbKinhDoanh_menu = new Label()
            {
                Text = "",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)

            };

            TapGestureRecognizer tapGesture_lbKinhDoanh_menu = new TapGestureRecognizer();
            tapGesture_lbKinhDoanh_menu.Tapped += KinhDoanh_menu_Clicked;
            lbKinhDoanh_menu.GestureRecognizers.Add(tapGesture_lbKinhDoanh_menu);
            gridMenu.Children.Add(lbKinhDoanh_menu, 2, 8);

            ImageButton img_danhsachgara_menu = new ImageButton()
            {
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("gara_logo_2.png"),
                BackgroundColor = Color.Transparent,
            };
            img_danhsachgara_menu.Clicked += DanhSachGara_menu_Clicked;
            gridMenu.Children.Add(img_danhsachgara_menu, 1, 10);

            lbDanhSachGara_menu = new Label()
            {
                Text = "",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0),
            };
            TapGestureRecognizer tapGesture_lbDanhSachGara_menu = new TapGestureRecognizer();
            tapGesture_lbDanhSachGara_menu.Tapped += DanhSachGara_menu_Clicked;
            lbDanhSachGara_menu.GestureRecognizers.Add(tapGesture_lbDanhSachGara_menu);
            gridMenu.Children.Add(lbDanhSachGara_menu, 2, 10);

            ImageButton img_tintuc_menu = new ImageButton()
            {
                BackgroundColor = Color.Transparent,
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("ico_thongbao.png")
            };
            img_tintuc_menu.Clicked += TinTuc_menu_Clicked;
            gridMenu.Children.Add(img_tintuc_menu, 1, 12);

            lbTintuc_menu = new Label()
            {
                TextColor = Color.Black,
                Text = "",
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };
            TapGestureRecognizer tapGesture_lbTintuc_menu = new TapGestureRecognizer();
            tapGesture_lbTintuc_menu.Tapped += TinTuc_menu_Clicked;
            lbTintuc_menu.GestureRecognizers.Add(tapGesture_lbTintuc_menu);
            gridMenu.Children.Add(lbTintuc_menu, 2, 12);

            ImageButton img_settings_menu = new ImageButton()
            {
                BackgroundColor = Color.Transparent,
                Source = (ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("settings.png")
            };
            img_settings_menu.Clicked += Settings_menu_Clicked;
            gridMenu.Children.Add(img_settings_menu, 1, 14);

            lbSettings_menu = new Label()
            {
                TextColor = Color.Black,
                Text = "",
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };
            TapGestureRecognizer tapGesture_lbSettings_menu = new TapGestureRecognizer();
            tapGesture_lbSettings_menu.Tapped += Settings_menu_Clicked;
            lbSettings_menu.GestureRecognizers.Add(tapGesture_lbSettings_menu);
            gridMenu.Children.Add(lbSettings_menu, 2, 14);

            Label line1 = new Label()
            {
                BackgroundColor = new Xamarin.Forms.Color(0.8666666746139526, 0.8666666746139526, 0.8666666746139526),
                Margin = new Thickness(0, 49, 0, 0)
            };
            gridMenu.Children.Add(line1, 0, 3, 1, 2);
            Label line2 = new Label()
            {
                BackgroundColor = new Xamarin.Forms.Color(0.8666666746139526, 0.8666666746139526, 0.8666666746139526),
            };
            gridMenu.Children.Add(line2, 0, 3, 3, 4);
            Label line5 = new Label()
            {
                BackgroundColor = new Xamarin.Forms.Color(0.8666666746139526, 0.8666666746139526, 0.8666666746139526),
            };
            gridMenu.Children.Add(line5, 0, 3, 5, 6);
            Label line7 = new Label()
            {
                BackgroundColor = new Xamarin.Forms.Color(0.8666666746139526, 0.8666666746139526, 0.8666666746139526),
            };
            gridMenu.Children.Add(line7, 0, 3, 7, 8);
            Label line9 = new Label()
            {
                BackgroundColor = new Xamarin.Forms.Color(0.8666666746139526, 0.8666666746139526, 0.8666666746139526),
            };
            gridMenu.Children.Add(line9, 0, 3, 9, 10);
            Label line11 = new Label()
            {
                BackgroundColor = new Xamarin.Forms.Color(0.8666666746139526, 0.8666666746139526, 0.8666666746139526),
            };
            gridMenu.Children.Add(line11, 0, 3, 11, 12);
            Label line13 = new Label()
            {
                BackgroundColor = new Xamarin.Forms.Color(0.8666666746139526, 0.8666666746139526, 0.8666666746139526),
            };
            gridMenu.Children.Add(line13, 0, 3, 13, 14);
            Label line15 = new Label()
            {
                BackgroundColor = new Xamarin.Forms.Color(0.8666666746139526, 0.8666666746139526, 0.8666666746139526),
            };
            gridMenu.Children.Add(line15, 0, 3, 15, 16);

            absMenu.Content = gridMenu;
            abs.Children.Add(absMenu);
            #region grid_matketnoi
            grid_matketnoi = new Grid();
            AbsoluteLayout.SetLayoutBounds(grid_matketnoi, new Rectangle(0f, 0f, 1f, 1f));
            AbsoluteLayout.SetLayoutFlags(grid_matketnoi, AbsoluteLayoutFlags.All);
            grid_matketnoi.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            grid_matketnoi.ColumnDefinitions.Add(new ColumnDefinition() { Width = new OnIdiom<GridLength>() { Phone = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("250"), Tablet = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("325") } });
            grid_matketnoi.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition() { Height = new OnIdiom<GridLength>() { Phone = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("200"), Tablet = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("220") } });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("auto") });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition() { Height = new OnIdiom<GridLength>() { Phone = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50"), Tablet = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("60") } });
            grid_matketnoi.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            Label lb_matketnoi_1 = new Label()
            {
                BackgroundColor = Color.White
            };

            grid_matketnoi.Children.Add(lb_matketnoi_1, 0, 3, 0, 6);
            CachedImage img_matketnoi = new CachedImage()
            {
                DownsampleToViewSize = true,
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("nointernet.png"),
                BackgroundColor = Color.Transparent
            };
            grid_matketnoi.Children.Add(img_matketnoi, 1, 1);
            Label lb_matketnoi_2 = new Label()
            {
                Text = "Có lỗi xảy ra. Vui lòng kiểm tra kết nối mạng và thử lại!",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = new Xamarin.Forms.Color(0.20000000298023224, 0.20000000298023224, 0.20000000298023224),
                FontSize = new OnIdiom<double>() { Phone = 20, Tablet = 22 },
            };
            grid_matketnoi.Children.Add(lb_matketnoi_2, 1, 2);
            Button btn_matketnoi = new Button()
            {
                Padding = new Thickness(0, 0, 0, 0),
                Text = "THỬ LẠI",
                BackgroundColor = Color.Red,
                TextColor = Color.White,
                CornerRadius = 5,
                FontSize = new OnIdiom<double>() { Phone = 20, Tablet = 22 },
            };
            btn_matketnoi.Clicked += BtnThuLaiKetNoi_Clicked;  
            grid_matketnoi.Children.Add(btn_matketnoi, 1, 4);
            abs.Children.Add(grid_matketnoi);
            #endregion

            #region grid_loading
            grid_loading = new Grid()
            {
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(grid_loading, new Rectangle(0f, 0f, 1f, 1f));
            AbsoluteLayout.SetLayoutFlags(grid_loading, AbsoluteLayoutFlags.All);
            grid_loading.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            grid_loading.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            grid_loading.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            grid_loading.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            grid_loading.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });
            grid_loading.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            Label lb_loading = new Label()
            {
                BackgroundColor = Color.Black,
                Opacity = 0.5
            };

            grid_loading.Children.Add(lb_loading, 0, 3, 0, 3);
            imgLoading = new ActivityIndicator()
            {
                Color = Color.Yellow,
                BackgroundColor = Color.Transparent
            };

            grid_loading.Children.Add(imgLoading, 1, 1);
            abs.Children.Add(grid_loading);
            #endregion

            this.Content = abs;
        }
    }
}
