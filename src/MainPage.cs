/*
 * Builds the whole UI once, on the first size allocation with positive width and height, because
 * the screens' constructors take the page height and width. It also seeds the Settings that
 * screens read: screen height, a notch of 0 and the base font size. Each screen is created on
 * first use by a factory method that wires its events once and caches it in a field. A screen
 * sends ids back as the event sender, and Id turns them into SqlInt32. Each handler shows the
 * target screen with Show, then calls its Load or LoadAsync.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using myvehicles.CustomViews;
using myvehicles.StaticClasses;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace myvehicles
{
    // Trang chính: giữ MyMapView (home) ba tầng dưới AbsoluteLayout gốc, như các template của nó cần,
    // và hiện từng màn hình khác theo sự kiện mà màn hình trước phát ra.
    public class MainPage : ContentPage
    {
        /// <summary>
        /// This is set to the allocated width so other code can read it without a page reference.
        /// </summary>
        public static double width_screen;
        double w, h;
        AbsoluteLayout abs;
        Grid khung;
        ContentView vungHome, vungManHinh;
        /// <summary>
        /// User is read from Settings each time, so every navigation uses the current user id.
        /// </summary>
        SqlInt32 User => Settings.id_user_myvehicles;

        MyMapView home;
        MainMenuView caiDat;
        DanhSachPhuongTienView dsPhuongTien;
        ThemPhuongTienView themXeMay;
        ThemOto_ThuCongView themOto;
        XeMayView xe;
        NhapSoKmView nhapKm;
        BaoDuongView baoDuong;
        SuaThongTinXeMayView suaXeMay;
        SuaThongTinOtoView suaOto;
        ChiTietPhuongTienView dangKiem;
        ChiTieuView chiTieu;
        TaoMoi_ChiTieuView taoChiTieu;
        DanhSachGaraView gara;
        ThongBaoCuaAdminView tinTuc;
        ChiTietTinTucView chiTietTin;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Because home is set below, later size changes such as rotation neither rebuild the
            // UI nor update w and h.
            if (home != null || width <= 0 || height <= 0) return;
            w = width_screen = width;
            h = height;
            Settings.h_myvehicles = height;
            Settings.Height_Notch = 0;
            // For example, a width of 360 gives 360 / 27 = 13.33, truncated to 13.
            Settings.fonsize = (int)(width / 27);

            // Both areas share one Grid cell, and Show keeps exactly one of them visible.
            vungHome = new ContentView();
            vungManHinh = new ContentView { IsVisible = false };
            khung = new Grid();
            khung.Children.Add(vungHome);
            khung.Children.Add(vungManHinh);
            abs = new AbsoluteLayout();
            // The proportional flags make khung fill abs at any size.
            AbsoluteLayout.SetLayoutBounds(khung, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(khung, AbsoluteLayoutFlags.All);
            abs.Children.Add(khung);

            home = new MyMapView(h, w);
            home.PhuongTien += async (s, e) => { Show(DanhSachPhuongTien()); dsPhuongTien.Load(User); };
            // The third argument is a mode number. The screen's Back event later sends 2 to return
            // to a vehicle, and any other value to return home.
            home.NhapSoKm += async (s, e) => { Show(NhapSoKm()); await nhapKm.LoadAsync(0, User, 1, 0); };
            home.QuanLyChiTieu += async (s, e) => { Show(ChiTieu()); await chiTieu.LoadAsync(0, User); };
            home.DanhSachGara += async (s, e) => { Show(Gara()); await gara.LoadAsync(); };
            home.TinTuc += async (s, e) => { Show(TinTuc()); await tinTuc.LoadAsync(w); };
            home.CaiDat += (s, e) => { Show(CaiDat()); caiDat.Load(); };
            home.ThongBao += ThongBao;
            home.ThongBao_ThanhCong += ThongBao;
            vungHome.Content = home;
            Content = abs;
            home.Loading(true);
            home.Load(User);
        }

        void Show(View view)
        {
            // Showing home sets Content to null, which detaches the last screen; its instance
            // stays cached in its field, so its state remains for the next visit.
            vungManHinh.Content = view == home ? null : view;
            vungManHinh.IsVisible = view != home;
            vungHome.IsVisible = view == home;
        }

        void ShowHome()
        {
            Show(home);
            // The language texts are applied again, so a language change made in another screen
            // shows on return.
            home.Load_NgonNgu();
        }

        async void ThongBao(object sender, EventArgs e)
        {
            // The sender carries the message text; a null sender gives an alert with no message.
            await DisplayAlert(Settings.NgonNgu.ToLower() == "tienganh" ? "Notice" : "Thông báo", sender?.ToString(), "OK");
        }

        /// <summary>
        /// A boxed SqlInt32 is unboxed; anything else is parsed from its text. For example, an int
        /// 7 becomes "7" and then 7.
        /// </summary>
        static SqlInt32 Id(object o) => o is SqlInt32 id ? id : SqlInt32.Parse(o.ToString());

        // Dòng phương tiện (mã 11), thử lại một lần như mọi màn hình.
        static async Task<DataRow> PhuongTien(SqlInt32 id)
        {
            // There is one retry. A failure or an empty table gives null, and callers then do
            // nothing; no lost-connection panel is shown here.
            var x = await App.ThinManager.GetDataAsync("11❖" + id);
            if (x.Id == null) x = await App.ThinManager.GetDataAsync("11❖" + id);
            if (x.Id == null) return null;
            var table = JsonConvert.DeserializeObject<DataTable>(x.name);
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        async void ShowXe(SqlInt32 id)
        {
            Show(Xe());
            await xe.LoadAsync(id);
        }

        void ShowDanhSachPhuongTien()
        {
            Show(DanhSachPhuongTien());
            dsPhuongTien.Load(User);
        }

        MainMenuView CaiDat()
        {
            if (caiDat != null) return caiDat;
            caiDat = new MainMenuView();
            caiDat.Back += (s, e) => ShowHome();
            return caiDat;
        }

        DanhSachPhuongTienView DanhSachPhuongTien()
        {
            if (dsPhuongTien != null) return dsPhuongTien;
            dsPhuongTien = new DanhSachPhuongTienView();
            dsPhuongTien.Back += (s, e) => ShowHome();
            // The list's SelectedItem sends the vehicle id.
            dsPhuongTien.SelectedItem += (s, e) => ShowXe(Id(s));
            dsPhuongTien.TaoMoi += (s, e) => { Show(ThemXeMay()); themXeMay.Load(User); };
            dsPhuongTien.TaoMoi_Thucong += (s, e) => { Show(ThemOto()); themOto.Load(User); };
            return dsPhuongTien;
        }

        ThemPhuongTienView ThemXeMay()
        {
            if (themXeMay != null) return themXeMay;
            themXeMay = new ThemPhuongTienView(h);
            themXeMay.Back += (s, e) => ShowDanhSachPhuongTien();
            themXeMay.ThongBao += ThongBao;
            return themXeMay;
        }

        ThemOto_ThuCongView ThemOto()
        {
            if (themOto != null) return themOto;
            themOto = new ThemOto_ThuCongView(h);
            themOto.Back += (s, e) => ShowDanhSachPhuongTien();
            themOto.ThongBao += ThongBao;
            return themOto;
        }

        XeMayView Xe()
        {
            if (xe != null) return xe;
            xe = new XeMayView(w, h);
            xe.Back += (s, e) => ShowDanhSachPhuongTien();
            xe.ThongBao += ThongBao;
            xe.SelectedItem += async (s, e) =>
            {
                // The sender text is "a;b". For example, "12;7" calls LoadAsync(7, User, 4, 12):
                // the second part is the vehicle and the first goes in as the last argument.
                var ids = s.ToString().Split(';');
                Show(NhapSoKm());
                await nhapKm.LoadAsync(SqlInt32.Parse(ids[1]), User, 4, SqlInt32.Parse(ids[0]));
            };
            xe.TaoMoi += async (s, e) => { Show(NhapSoKm()); await nhapKm.LoadAsync(Id(s), User, 3, 0); };
            xe.CapNhatODO += async (s, e) => { Show(NhapSoKm()); await nhapKm.LoadAsync(Id(s), User, 2, 0); };
            xe.ThongTinChiTiet += async (s, e) =>
            {
                var id = Id(s);
                var row = await PhuongTien(id);
                if (row == null) return;
                // Type "1" opens the motorbike editor; any other type opens the car editor.
                if (row["id_loaiphuongtien"].ToString() == "1") { Show(SuaXeMay()); await suaXeMay.LoadAsync(id); }
                else { Show(SuaOto()); await suaOto.LoadAsync(id); }
            };
            xe.XemThongTinDangKiem += async (s, e) =>
            {
                var id = Id(s);
                var row = await PhuongTien(id);
                if (row == null) return;
                Show(DangKiem());
                // The DangKiem screen's Back goes home when it sends 1, and otherwise returns to
                // the vehicle it remembers.
                await dangKiem.LoadAsync(row["bienso"].ToString(), row["sotemkiemdinh"].ToString(), 0, id);
            };
            return xe;
        }

        NhapSoKmView NhapSoKm()
        {
            if (nhapKm != null) return nhapKm;
            nhapKm = new NhapSoKmView(h, w);
            nhapKm.Back += (s, e) => { if (Convert.ToInt32(s) == 2) ShowXe(nhapKm.id_phuongtien); else ShowHome(); };
            nhapKm.ThongBao_ThanhCong += ThongBao;
            // A new maintenance passes "0;id" (e.g. "0;7"); an update passes the NhapSoKm screen's
            // id_baoduong followed by ";id".
            nhapKm.NhapXong_truockhitaobaoduong += async (s, e) => { Show(BaoDuong()); await baoDuong.LoadAsync("0;" + Id(s), User); };
            nhapKm.NhapXong_truockhicapnhatbaoduong += async (s, e) => { Show(BaoDuong()); await baoDuong.LoadAsync(nhapKm.id_baoduong + ";" + Id(s), User); };
            return nhapKm;
        }

        BaoDuongView BaoDuong()
        {
            if (baoDuong != null) return baoDuong;
            baoDuong = new BaoDuongView(h, w);
            baoDuong.Back += (s, e) => ShowXe(Id(s));
            baoDuong.ThongBao += ThongBao;
            return baoDuong;
        }

        SuaThongTinXeMayView SuaXeMay()
        {
            if (suaXeMay != null) return suaXeMay;
            suaXeMay = new SuaThongTinXeMayView();
            suaXeMay.Back += (s, e) => ShowXe(Id(s));
            // Back2 uses the view's own id_phuongtien instead of the sender.
            suaXeMay.Back2 += (s, e) => ShowXe(suaXeMay.id_phuongtien);
            suaXeMay.ThongBao += ThongBao;
            return suaXeMay;
        }

        SuaThongTinOtoView SuaOto()
        {
            if (suaOto != null) return suaOto;
            suaOto = new SuaThongTinOtoView();
            suaOto.Back += (s, e) => ShowXe(Id(s));
            suaOto.Back2 += (s, e) => ShowXe(suaOto.id_phuongtien);
            suaOto.ThongBao += ThongBao;
            return suaOto;
        }

        ChiTietPhuongTienView DangKiem()
        {
            if (dangKiem != null) return dangKiem;
            dangKiem = new ChiTietPhuongTienView();
            dangKiem.Back += (s, e) => { if (Convert.ToInt32(s) == 1) ShowHome(); else ShowXe(dangKiem.id_phuongtien); };
            return dangKiem;
        }

        ChiTieuView ChiTieu()
        {
            if (chiTieu != null) return chiTieu;
            chiTieu = new ChiTieuView(h, w);
            chiTieu.Back += (s, e) => ShowHome();
            // The sender is the ChiTieu screen's current vehicle id, which may be 0 when no
            // vehicle is chosen.
            chiTieu.TaoMoi += async (s, e) => { Show(TaoChiTieu()); await taoChiTieu.LoadAsync(Id(s), User); };
            return chiTieu;
        }

        TaoMoi_ChiTieuView TaoChiTieu()
        {
            if (taoChiTieu != null) return taoChiTieu;
            taoChiTieu = new TaoMoi_ChiTieuView(h, w);
            // Returning from the new-entry screen reloads the expenses for the vehicle id it sends
            // back.
            taoChiTieu.Back += async (s, e) => { Show(ChiTieu()); await chiTieu.LoadAsync(Id(s), User); };
            taoChiTieu.ThongBao += ThongBao;
            return taoChiTieu;
        }

        DanhSachGaraView Gara()
        {
            if (gara != null) return gara;
            gara = new DanhSachGaraView(h, w);
            gara.Back += (s, e) => ShowHome();
            gara.ThongBao += ThongBao;
            return gara;
        }

        ThongBaoCuaAdminView TinTuc()
        {
            if (tinTuc != null) return tinTuc;
            tinTuc = new ThongBaoCuaAdminView();
            tinTuc.Back += (s, e) => ShowHome();
            tinTuc.ThongBao += ThongBao;
            tinTuc.SelectedItem += async (s, e) => { Show(ChiTietTin()); await chiTietTin.LoadAsync(Id(s), User); };
            return tinTuc;
        }

        ChiTietTinTucView ChiTietTin()
        {
            if (chiTietTin != null) return chiTietTin;
            chiTietTin = new ChiTietTinTucView();
            // Returning shows the cached news list without reloading it, so it keeps its state.
            chiTietTin.Back += (s, e) => Show(tinTuc);
            return chiTietTin;
        }
    }
}
