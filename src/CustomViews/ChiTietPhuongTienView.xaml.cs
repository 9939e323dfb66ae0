/*
 * A Xamarin.Forms view that shows one vehicle's registration, inspection and road-fee details. The
 * constructor sizes the top row for the device, and LoadAsync fills the view. LoadAsync sets the
 * field captions for the chosen language, clears old values, and fetches the record as JSON
 * through App.ThinManager. It then fills the value labels from the first row of the resulting
 * table, or shows a not-found message or a disconnection overlay instead. The back button raises
 * Back, passing the tuhome value from the latest LoadAsync call as the sender.
 */
using myvehicles.Models;
using myvehicles.StaticClasses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace myvehicles.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChiTietPhuongTienView : ContentView
    {
        /// <summary>
        /// Raised by btnBack_Clicked with the boxed trangthai value as sender, so a handler can
        /// tell which caller state to return to.
        /// </summary>
        public event EventHandler Back;
        public event EventHandler BackRaDangNhap;
        public event EventHandler ThongBao;
        /// <summary>
        /// Holds the tuhome argument of the most recent LoadAsync call; it stays 0 until LoadAsync
        /// runs.
        /// </summary>
        private int trangthai;
        /// <summary>
        /// Set to the id_pt argument on each LoadAsync call.
        /// </summary>
        public SqlInt32 id_phuongtien = 0;
        public ChiTietPhuongTienView()
        {
            InitializeComponent();
            // The disconnection overlay is declared in XAML inside abs; it is removed here so it
            // stays hidden until Load_MatKetNoi adds it back.
            abs.Children.Remove(grid_matketnoi);
            double fonsize = Settings.fonsize;


            // Base top padding of 10. Below, an iOS phone whose Settings.h_myvehicles is at least
            // 812 gets 40, and an Android phone gets 10 plus the notch height, so a notch of 24
            // gives 34.
            row_trencung.Height = 10;
            if (Device.Idiom == TargetIdiom.Phone)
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
                // iOS tablets keep the base height of 10.
                if (Device.RuntimePlatform == "iOS")
                {

                }
                else
                {
                    // Non-iOS tablets with no notch value get 20 (a notch of 0 gives 20, a notch
                    // of -5 gives 15); with a positive notch they get 10 plus the notch height.
                    if (Settings.Height_Notch <= 0)
                    {
                        row_trencung.Height = 20 + Settings.Height_Notch;
                    }
                    else
                        row_trencung.Height = 10 + Settings.Height_Notch;
                }
            }


        }

        public async Task LoadAsync(string bienso, string sotem, int tuhome, SqlInt32 id_pt)
        {
            // Hides any overlay left from an earlier failed load before this one starts.
            abs.Children.Remove(grid_matketnoi);
            id_phuongtien = id_pt;
            trangthai = tuhome;

            lbThongBao.Text = "";
            // If the language setting is neither TiengViet nor TiengAnh, the caption labels keep
            // whatever text they already had.
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Thông tin đăng kiểm";

                lbNhanHieu.Text = "Nhãn hiệu:";
                lbLoaiPhuongTien.Text = "Loại phương tiện:";
                lbSoKhung.Text = "Số khung:";
                lbSoMay.Text = "Số máy:";
                lbKichThuocBao.Text = "Kích thước bao:";
                lbKhoiLuong.Text = "Khối lượng:";
                lbSoNguoi.Text = "Số người:";

                lbSoTruc_chieuDai.Text = "Số trục/ Chiều dài cơ sở:";
                lbThungHang.Text = "Thùng hàng:";
                lbHangHoa.Text = "Khối lượng hàng hóa chuyển chở:";
                lbKhoiLuong_toanBo.Text = "Khối lượng toàn bộ:";
                lbKhoiLuongKeo.Text = "Khối lượng kéo theo:";

                lbNgayKiemDinh.Text = "Ngày kiểm định:";
                lbSoTemKiemDinh.Text = "Số tem GCN:";
                lbDonViKiemDinh.Text = "Đơn vị kiểm định:";
                lbHanKiemDinh.Text = "Hạn hiệu lực GCN:";

                lbNgayNopPhiDuongBo.Text = "Ngày nộp phí:";
                lbSoBienLai.Text = "Số biên lai:";
                lbDonViThuPhi.Text = "Đơn vị thu phí:";
                lbHanNopPhi.Text = "Phí nộp đến hết ngày:";

                lbThongBaoCuaCoQuanChucNang.Text = "THÔNG BÁO CỦA CƠ QUAN CHỨC NĂNG LIÊN QUAN ĐẾN PHƯƠNG TIỆN:";





            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Registry information";

                lbNhanHieu.Text = "Brand:";
                lbLoaiPhuongTien.Text = "Transportation:";
                lbSoKhung.Text = "Number of frames:";
                lbSoMay.Text = "Number of machines:";
                lbKichThuocBao.Text = "Size surrounded:";
                lbKhoiLuong.Text = "Mass:";
                lbSoNguoi.Text = "Amount of people:";

                lbSoTruc_chieuDai.Text = "Number of axles / Wheelbase:";
                lbThungHang.Text = "Container:";
                lbHangHoa.Text = "Mass of freight:";
                lbKhoiLuong_toanBo.Text = "The whole mass:";
                lbKhoiLuongKeo.Text = "Towed mass:";

                lbNgayKiemDinh.Text = "Date of verification:";
                lbSoTemKiemDinh.Text = "GCN stamp number:";
                lbDonViKiemDinh.Text = "Testing unit:";
                lbHanKiemDinh.Text = "GCN validity:";

                lbNgayNopPhiDuongBo.Text = "Date of payment:";
                lbSoBienLai.Text = "Receipt number:";
                lbDonViThuPhi.Text = "Unit of charge:";
                lbHanNopPhi.Text = "Fee paid until the end of the day:";


                lbThongBaoCuaCoQuanChucNang.Text = "NOTICE OF FUNCTIONS RELATED TO THIS VEHICLE:";



            }

            // Values are cleared before the fetch, so a failed or empty lookup never leaves the
            // previous vehicle's data on screen.
            lbNhanHieu_giatri.Text = "";
            lbLoaiPhuongTien_giatri.Text = "";
            lbSoKhung_giatri.Text = "";
            lbSoMay_giatri.Text = "";
            lbKichThuocBao_giatri.Text = "";
            lbThungHang_giatri.Text = "";
            lbKhoiLuong_giatri.Text = "";
            lbHangHoa_giatri.Text = "";
            lbSoNguoi_giatri.Text = "";
            lbKhoiLuong_toanBo_giatri.Text = "";
            lbSoTruc_chieuDai_giatri.Text = "";
            lbKhoiLuongKeo_giatri.Text = "";
            lbNgayKiemDinh_giatri.Text = "";
            lbDonViKiemDinh_giatri.Text = "";
            lbSoTemKiemDinh_giatri.Text = "";
            lbHanKiemDinh_giatri.Text = "";
            lbNgayNopPhiDuongBo_giatri.Text = "";
            lbDonViThuPhi_giatri.Text = "";
            lbSoBienLai_giatri.Text = "";
            lbHanNopPhi_giatri.Text = "";
            lbThongBaoCuaCoQuanChucNang_giatri.Text = "";

            // The request key joins a fixed prefix, the plate number and the stamp number with the
            // '❖' separator. A result whose Id is null is treated as a failed fetch.
            ThinItem data = await App.ThinManager.GetDataAsync("13❖" + bienso + "❖" + sotem);
            if (data.Id == null)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var current = Connectivity.NetworkAccess;
                }

                // One retry with the same key. If it also returns a null Id, the overlay is shown
                // and the method returns with all value labels still empty.
                data = await App.ThinManager.GetDataAsync("13❖" + bienso + "❖" + sotem);
                if (data.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            // The name field of the result carries the record as JSON, which Newtonsoft.Json
            // converts into a DataTable.
            DataTable dt = (DataTable)JsonConvert.DeserializeObject(data.name, (typeof(DataTable)));
            // An empty table means the lookup worked but matched no vehicle. The message is drawn
            // in red and the value labels stay empty.
            if (dt.Rows.Count == 0)
            {
                lbThongBao.TextColor = Color.Red;
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbThongBao.Text = "Không tồn tại phương tiện này!";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbThongBao.Text = "This vehicles not exists!";
                }


                return;
            }
            // Only the first row is read. Every column named below must be present, or DataRow's
            // indexer throws. A DBNull value prints as an empty string, so missing data shows as a
            // blank label.
            lbNhanHieu_giatri.Text = dt.Rows[0]["nhanhieu"].ToString();
            lbLoaiPhuongTien_giatri.Text = dt.Rows[0]["tenLoaiXe"].ToString();
            lbSoKhung_giatri.Text = dt.Rows[0]["sokhung"].ToString();
            lbSoMay_giatri.Text = dt.Rows[0]["somay"].ToString();
            lbKichThuocBao_giatri.Text = dt.Rows[0]["kichthuocbao"].ToString();
            lbThungHang_giatri.Text = dt.Rows[0]["kichthuocthunghang"].ToString();
            lbKhoiLuong_giatri.Text = dt.Rows[0]["khoiluongbanthan"].ToString();
            lbHangHoa_giatri.Text = dt.Rows[0]["khoiluonghanghoachuyencho"].ToString();
            lbSoNguoi_giatri.Text = dt.Rows[0]["songuoingoi"].ToString();
            lbKhoiLuong_toanBo_giatri.Text = dt.Rows[0]["khoiluongtoanbo"].ToString();
            lbSoTruc_chieuDai_giatri.Text = dt.Rows[0]["sotruc_chieudaicoso"].ToString();
            lbKhoiLuongKeo_giatri.Text = dt.Rows[0]["khoiluongkeotheo"].ToString();
            // Date columns are parsed from their string form with the current culture and shown as
            // dd/MM/yyyy. An empty or DBNull value leaves its label empty.
            lbNgayKiemDinh_giatri.Text = dt.Rows[0]["ngaykiemdinh"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["ngaykiemdinh"].ToString()).ToString("dd/MM/yyyy");
            lbDonViKiemDinh_giatri.Text = dt.Rows[0]["donvikiemdinh"].ToString();
            lbSoTemKiemDinh_giatri.Text = dt.Rows[0]["sotemkiemdinh"].ToString();
            lbHanKiemDinh_giatri.Text = dt.Rows[0]["hankiemdinh"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["hankiemdinh"].ToString()).ToString("dd/MM/yyyy");
            lbNgayNopPhiDuongBo_giatri.Text = dt.Rows[0]["ngaynopphi"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["ngaynopphi"].ToString()).ToString("dd/MM/yyyy");
            lbDonViThuPhi_giatri.Text = dt.Rows[0]["donvithuphi"].ToString();
            lbSoBienLai_giatri.Text = dt.Rows[0]["sobienlai"].ToString();
            lbHanNopPhi_giatri.Text = dt.Rows[0]["hannopphi"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["hannopphi"].ToString()).ToString("dd/MM/yyyy");
            lbThongBaoCuaCoQuanChucNang_giatri.Text = dt.Rows[0]["thongbaocoquanchucnang"].ToString();
        }
        /// <summary>
        /// Shows the disconnection overlay. The Contains check stops the same view from being added
        /// twice after repeated failures, and RaiseChild moves it to the top of abs so it covers
        /// the details.
        /// </summary>
        void Load_MatKetNoi()
        {
            if (!abs.Children.Contains(grid_matketnoi))
            {
                abs.Children.Add(grid_matketnoi);
            }
            abs.RaiseChild(grid_matketnoi);
        }
        private async void BtnThuLaiKetNoi_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// trangthai is passed as the sender object rather than this view, so handlers of Back
        /// receive the tuhome value from the last LoadAsync call.
        /// </summary>
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Back(trangthai, e);
        }

        private void btnSua_Clicked(object sender, EventArgs e)
        {

        }
    }
}
