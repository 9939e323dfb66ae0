/*
 * Builds and runs the vehicle picker of the km-entry view, and reformats the km typed into the
 * popup. LoadComboboxAsync shows a notice and stops when trangthai is 3 or 4. Otherwise it fetches
 * the user's vehicle table through App.ThinManager, makes one more request per vehicle to get its
 * current km, and binds the resulting Combobox_ChiTietPhuongTien items to lst_combobox before
 * sliding gridCombobox in. Tapping an item copies its fields into the header labels and
 * id_phuongtien. Both the tap and the back button slide the grid out to offset w and then remove
 * it from abs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using myvehicles.ViewModels;
using myvehicles.StaticClasses;
using myvehicles.Classes;
using Xamarin.Essentials;
using myvehicles.Models;
using FFImageLoading.Forms;

namespace myvehicles.CustomViews
{
    public partial class NhapSoKmView : ContentView
    {
        /// <summary>
        /// While the formatted text is written, isThayDoiSokmTB_popup is false, so any re-entry
        /// into this handler during that time returns at once. The flag is set back to true
        /// afterwards.
        /// </summary>
        private void txtSokmTB_popup_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isThayDoiSokmTB_popup)
                return;
            isThayDoiSokmTB_popup = false;
            try
            {
                // Commas, dots and "(km)" are stripped before parsing, so already formatted text
                // parses again. For example, "12,345(km)" becomes 12345, which is shown as
                // "12,345(km)" with the current culture's group separator.
                txtSokmTB_popup.Text = Convert.ToUInt32(txtSokmTB_popup.Text.Trim().Replace(",", "").Replace(".", "").Replace("(km)", "")).ToString("N0")+"(km)";
            }
            catch
            {
                // Empty, non-numeric, negative or out-of-range text makes Convert.ToUInt32 throw,
                // and the text falls back to "0" with no suffix.
                txtSokmTB_popup.Text = "0";
            }
            isThayDoiSokmTB_popup = true;
        }
        private async Task LoadComboboxAsync()
        {
            Loading(true);
            // In states 3 and 4 the vehicle is fixed, so the list is never loaded. The notice text
            // is only set for TiengViet or TiengAnh.
            if (trangthai == 3)//tạo bảo dưỡng
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "Bạn đang thực hiện thao tác cập nhập ODD trước khi tạo bảo dưỡng cho phương tiện này.\nNên bạn không thể chọn phương tiện khác";
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "You are performing an ODD update operation before creating maintenance for this media.\nSo you cannot choose another vehicle";
                abs.Children.Add(absPopup_thongbao);
                Loading(false);
                return;
            }
            else if (trangthai == 4)//cập nhật bảo dưỡng
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "Bạn đang thực hiện thao tác cập nhập ODD trước khi cập nhật bảo dưỡng cho phương tiện này.\nNên bạn không thể chọn phương tiện khác";
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    lbPopup_thongbao.Text = "You are performing an ODD update operation before updating maintenance for this media.\nSo you cannot choose another vehicle";
                abs.Children.Add(absPopup_thongbao);
                Loading(false);
                return;
            }
            double fonsize = Settings.fonsize * 0.8;
            txtSoKmNhapMoi.Text = "0";
            // A response whose Id is null counts as a failure and is retried once. A second
            // failure calls Load_MatKetNoi and ends the load.
            Models.ThinItem o = await App.ThinManager.GetDataAsync("21❖" + id_user.ToString());
            if (o.Id == null)
            {
                // On iOS, Connectivity.NetworkAccess is read and its value discarded before the
                // retry.
                if (Device.RuntimePlatform == Device.iOS)
                    _ = Connectivity.NetworkAccess;
                o = await App.ThinManager.GetDataAsync("21❖" + id_user.ToString());
                if (o.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            // o.name holds JSON for a table with one row per vehicle, read by the column names
            // used below.
            DataTable tb = JsonConvert.DeserializeObject<DataTable>(o.name);
            model = new ObservableCollection<Combobox_ChiTietPhuongTien>();
            foreach (DataRow dr in tb.Rows)
            {
                string sokm = "";
                // Each vehicle costs one extra request, with the same single retry. A failure on
                // any vehicle abandons the whole list, and ItemsSource is never assigned.
                o = await App.ThinManager.GetDataAsync("10❖" + Convert.ToInt32(dr["id_phuongtien"].ToString()));
                if (o.Id == null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                        _ = Connectivity.NetworkAccess;
                    o = await App.ThinManager.GetDataAsync("10❖" + Convert.ToInt32(dr["id_phuongtien"].ToString()));
                    if (o.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable tb_ptdb = JsonConvert.DeserializeObject<DataTable>(o.name);
                // Only the first row's sokm is used. For example, 15000 becomes "15,000(km)".
                sokm = Convert.ToInt32(tb_ptdb.Rows[0]["sokm"].ToString()).ToString("N0") + "(km)";
                // Type 1 takes its type name from the language-suffixed column and uses ten as the
                // name. Other types fall back to defaults below.
                if (Convert.ToInt32(dr["id_loaiphuongtien"].ToString()) == 1)
                {
                    model.Add(new Combobox_ChiTietPhuongTien
                    {
                        id_phuongtien = Convert.ToInt32(dr["id_phuongtien"].ToString()),
                        LoaiXe = dr["tenloaiphuongtien" + ngonngu].ToString(),
                        TenXe = dr["ten"].ToString(),
                        BienSo = dr["bienso"].ToString(),
                        Sokm = sokm,
                        fonsize = fonsize
                    });
                }
                else
                {
                    // Name fallback order is nhanhieu, then ten, then the localized "Car" text.
                    string ten = dr["nhanhieu"].ToString();
                    if (ten == "")
                    {
                        ten = dr["ten"].ToString();
                        if (ten == "")
                        {
                            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                                ten = "Ô tô";
                            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                                ten = "Car";
                        }
                    }
                    string loaixe = dr["tenLoaiXe"].ToString();
                    if (loaixe == "")
                    {
                        if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                            loaixe = "Ô tô";
                        else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                            loaixe = "Car";
                    }
                     
                    model.Add(new Combobox_ChiTietPhuongTien
                    {
                        id_phuongtien = Convert.ToInt32(dr["id_phuongtien"].ToString()),
                        LoaiXe = loaixe,
                        TenXe = ten,
                        BienSo = dr["bienso"].ToString(),
                        Sokm = sokm,
                        fonsize = fonsize
                    });
                }
                tb_ptdb.Dispose();
            }
            lst_combobox.ItemsSource = model;
            // The grid may still be in abs from an earlier opening, so it is added only when
            // missing.
            if (!abs.Children.Contains(gridCombobox))
            {
                abs.Children.Add(gridCombobox);
            }
            // Loading(false) runs only after the 200 ms slide to offset 0 finishes.
            await gridCombobox.TranslateTo(0, 0, 200);
            Loading(false);
        }
        /// <summary>
        /// Copies the tapped vehicle into the header and id_phuongtien and shows the dash
        /// separators. An interstitial ad is shown only when BoQuaQuangCao is false and IsPro is
        /// false.
        /// </summary>
        async void Lst_combobox_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Combobox_ChiTietPhuongTien pt = (Combobox_ChiTietPhuongTien)e.Item;
            if (pt != null)
            {
                lbThongTinChung.Text = "";
                id_phuongtien = pt.id_phuongtien;
                lbLoaiXe.Text = pt.LoaiXe;
                lbTenXe.Text = pt.TenXe;
                lbBienSo.Text = pt.BienSo;
                lbSokm.Text = pt.Sokm;

                lbGach1.Text = " - ";
                lbGach2.Text = " - ";
                lbGach3.Text = " - ";
                if(!Settings.BoQuaQuangCao&& Settings.IsPro==false)
                    DependencyService.Get<IAdInterstitial>().ShowAd();
            }
            else
            {
                // A null item clears the separators and leaves the other labels unchanged.
                lbGach1.Text = "";
                lbGach2.Text = "";
                lbGach3.Text = "";
            }
            // The grid is removed from abs only after the slide-out finishes.
            await this.gridCombobox.TranslateTo(w, 0, 200);
            if (abs.Children.Contains(gridCombobox))
            {
                abs.Children.Remove(gridCombobox);
            }

        }
        /// <summary>
        /// Closes the picker without changing the current selection.
        /// </summary>
        async void BtnBack_combobox_Clicked(object sender, EventArgs e)
        {
            await this.gridCombobox.TranslateTo(w, 0, 200);
            if (abs.Children.Contains(gridCombobox))
            {
                abs.Children.Remove(gridCombobox);
            }
        }
    }
}
