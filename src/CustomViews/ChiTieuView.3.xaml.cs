using System;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace myvehicles.CustomViews
{
    public partial class ChiTieuView : ContentView
    {
        public event EventHandler Back, TaoMoi, ThongBao;
        SqlInt32 id_phuongtien = 0, id_user = 0;
        double h, w;

        public ChiTieuView(double h, double w)
        {
            InitializeComponent();
            this.h = h;
            this.w = w;
        }

        public async Task LoadAsync(SqlInt32 id, SqlInt32 id_user)
        {
            id_phuongtien = id;
            this.id_user = id_user;
        }

        public void Loading(bool _tt)
        {
        }

        private void btnBack_Clicked(object sender, EventArgs e) { Back(id_phuongtien, null); }
        private void btnMoi_Clicked(object sender, EventArgs e) { TaoMoi(id_phuongtien, null); }
        private void dteTuNgay_DateSelected(object sender, DateChangedEventArgs e) { }
        private void dteTuNgay_Unfocused(object sender, FocusEventArgs e) { }
        private void dteDenNgay_DateSelected(object sender, DateChangedEventArgs e) { }
        private void dteDenNgay_Unfocused(object sender, FocusEventArgs e) { }
        private void btnChonXe_Clicked(object sender, EventArgs e) { }
        private void lst_ItemTapped(object sender, ItemTappedEventArgs e) { }
        private void BtnBack_combobox_Clicked(object sender, EventArgs e) { }
        private void Lst_combobox_ItemTapped(object sender, ItemTappedEventArgs e) { }
        private void btnHuy_Popup_Clicked(object sender, EventArgs e) { }
        private void btnDongY_Popup_Clicked(object sender, EventArgs e) { }
        private void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e) { }
    }
}
