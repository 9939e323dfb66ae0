/*
 * Prepares the ODO entry view each time it is loaded. It removes the overlay children from abs,
 * resets the popup and vehicle-summary labels, sets captions from Settings.NgonNgu, and then fills
 * the summary from keyed App.ThinManager lookups. Each lookup is retried once when the returned
 * item has a null Id; a second failure shows the lost-connection layout through Load_MatKetNoi and
 * ends the load. The arguments are kept in fields, and trangthai values 3 or 4 finish the load by
 * adding the notice popup.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Data;
using System.Data.SqlTypes;
using myvehicles.Models;
using myvehicles.Service;
using myvehicles.Classes;
using myvehicles.StaticClasses;

namespace myvehicles.CustomViews
{
    public partial class NhapSoKmView : ContentView
    {
        /// <summary>
        /// The lookups run in sequence: vehicle row, then ODO row, then for vehicles not of type 1
        /// a third lookup. An early return leaves the remaining labels at their reset values.
        /// </summary>
        async Task LoadData(SqlInt32 id_baoduong, int tt, SqlInt32 id, SqlInt32 id_user)
        {
            // Removing the overlays first means a repeated call starts from the base layout. The
            // notice popup added at the end is then present at most once, and Remove on a child
            // that is absent just returns false.
            abs.Children.Remove(gridCombobox);
            abs.Children.Remove(absPopup);
            abs.Children.Remove(absPopup_thongbao);
            abs.Children.Remove(grid_matketnoi);

            this.id_baoduong = id_baoduong;
            lbPopup.Text = "";
            txtSokmTB_popup.Text = "";
            absPopup.IsVisible = false;
            // With either flag set, the banner row shrinks to a height of 10 and the banner is
            // hidden rather than removed.
            if (Settings.BoQuaQuangCao == true || Settings.IsPro == true)
            {
                row_admob_banner.Height = 10;
                admob_banner.IsVisible = false;
            }



            trangthai = tt;
            id_phuongtien = id;
            this.id_user = id_user;

            // Captions change only for these two values. Any other Settings.NgonNgu value leaves
            // the existing texts and the previous ngonngu suffix.
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                btnHuy_popup.Text = "Hủy bỏ";
                btnDongY_popup.Text = "Đồng ý";
                btnDongY_popup_thongbao.Text = "Đồng ý";

                lbTitle_combobox.Text = "Chọn phương tiện";
                lbTitle.Text = "Cập nhật ODO";
                ngonngu = "_vi";
                lbSoKmNhapMoi.Text = "Km/ODO:";
                lbThoiGian.Text = "Thời gian:";
                btnTraCuu.Text = "ĐỒNG Ý";
                btnHuy.Text = "HỦY";
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                btnHuy_popup.Text = "Cancel";
                btnDongY_popup.Text = "Yes";
                btnDongY_popup_thongbao.Text = "Yes";

                lbTitle_combobox.Text = "Choose a vehicles";
                lbTitle.Text = "Update ODO";
                ngonngu = "_en";
                lbSoKmNhapMoi.Text = "Km/ODO:";
                lbThoiGian.Text = "Time:";
                btnTraCuu.Text = "OK";
                btnHuy.Text = "CANCEL";
            }

            // Hiển thị thông tin xe
            if (id != 0)
            {
                lbThongTinChung.Text = "";
                lbGach1.Text = " - ";
                lbGach2.Text = " - ";
                lbGach3.Text = " - ";
                lbLoaiXe.Text = "";
                lbTenXe.Text = "";
                lbBienSo.Text = "";
                lbSokm.Text = "";
            }
            else
            {
                lbThongTinChung.Text = "Choose a vehicle";
                lbGach1.Text = "";
                lbGach2.Text = "";
                lbGach3.Text = "";
                lbLoaiXe.Text = "";
                lbTenXe.Text = "";
                lbBienSo.Text = "";
                lbSokm.Text = "";
            }

            //lấy thông tin xe được chọn
            var item = await App.ThinManager.GetDataAsync("16❖" + id.ToString());
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var hasInternet = Connectivity.NetworkAccess;
                }
                // There is only one retry. A second null Id switches to the lost-connection layout
                // and skips the rest of the method, so no notice popup is added.
                item = await App.ThinManager.GetDataAsync("16❖" + id.ToString());
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            // item.name holds the JSON table. An empty table sends control to the else branch,
            // which shows the choose-vehicle prompt.
            DataTable dt_thongtinxe = JsonConvert.DeserializeObject<DataTable>(item.name);
            // hiển thị km ODO
            if (dt_thongtinxe.Rows.Count > 0)
            {
                id_phuongtien = id;
                // Uses the same one-retry pattern, keyed by the vehicle id.
                item = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien.ToString());
                if (item.Id == null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        var hasInternet = Connectivity.NetworkAccess;
                    }
                    item = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien.ToString());
                    if (item.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable dt = JsonConvert.DeserializeObject<DataTable>(item.name);
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        // Only the first row is read. The value goes through Convert.ToInt32 and
                        // the N0 format, so "12345" shows as "12,345(km)" where the current
                        // culture groups digits with commas.
                        lbSokm.Text = Convert.ToInt32(dt.Rows[0]["sokm"].ToString()).ToString("N0") + "(km)";
                        lbBienSo.Text = dt_thongtinxe.Rows[0]["bienso"].ToString();
                        // Type 1 takes its name from the vehicle row and a fixed localized type
                        // label. Every other type needs a further lookup keyed by two fields of
                        // the vehicle row.
                        if (Convert.ToInt32(dt_thongtinxe.Rows[0]["id_loaiphuongtien"].ToString()) == 1)
                        {
                            lbTenXe.Text = dt_thongtinxe.Rows[0]["ten"].ToString();
                            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                            {
                                lbLoaiXe.Text = "Xe máy";
                            }
                            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                            {
                                lbLoaiXe.Text = "Motorbike";
                            }
                        }
                        else
                        {
                            // The key joins three parts with ❖, and a null field value adds an
                            // empty part to the string.
                            item = await App.ThinManager.GetDataAsync("13❖" + dt_thongtinxe.Rows[0]["bienso"]?.ToString() + "❖" + dt_thongtinxe.Rows[0]["sotemkiemdinh"]?.ToString());
                            if (item.Id == null)
                            {
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    var hasInternet = Connectivity.NetworkAccess;
                                }
                                item = await App.ThinManager.GetDataAsync("13❖" + dt_thongtinxe.Rows[0]["bienso"]?.ToString() + "❖" + dt_thongtinxe.Rows[0]["sotemkiemdinh"]?.ToString());
                                if (item.Id == null)
                                {
                                    Load_MatKetNoi();
                                    return;
                                }
                            }
                            DataTable dt_thanh = JsonConvert.DeserializeObject<DataTable>(item.name);
                            // When this lookup returns no rows, the name falls back to the vehicle
                            // row and the type label is a fixed Vietnamese text in either
                            // language.
                            if (dt_thanh.Rows.Count > 0)
                            {
                                lbLoaiXe.Text = dt_thanh.Rows[0]["tenLoaiXe"].ToString();
                                lbTenXe.Text = dt_thanh.Rows[0]["nhanhieu"].ToString() ;
                            }
                            else
                            {
                                lbTenXe.Text = dt_thongtinxe.Rows[0]["ten"].ToString();
                                lbLoaiXe.Text = "Ô tô";
                            }
                        }
                    }
                    // dt is disposed only when deserialization produced a table; dt_thongtinxe is
                    // disposed after both branches.
                    dt.Dispose();
                    dt = null;
                }
            }
            else
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbThongTinChung.Text = "Chọn xe";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbThongTinChung.Text = "Choose a vehicle";
                }
            }
            dt_thongtinxe.Dispose();

            // The new-km entry is reset to "0" only after the lookups succeed, so an early return
            // keeps its previous text.
            txtSoKmNhapMoi.Text = "0";
            // trangthai 3 and 4 differ only in the notice text. Both add absPopup_thongbao back to
            // abs so the message appears over the form; any other value adds no popup.
            if (trangthai == 3)//them moi bao duong
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Để tạo mới bảo trì, bảo dưỡng. Vui lòng cập nhập ODO trước";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "To create new maintenance and maintenance. Please update ODO first";
                }

                abs.Children.Add(absPopup_thongbao);

            }
            else if (trangthai == 4)//update bao duong
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Để cập nhật bảo trì, bảo dưỡng. Vui lòng cập nhập ODO trước";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "To update new maintenance and maintenance. Please update ODO first";
                }
                abs.Children.Add(absPopup_thongbao);
            }
        }
    }
}
