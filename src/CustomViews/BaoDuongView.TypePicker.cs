/*
 * Drives the maintenance-type picker of BaoDuongView. LoadComboboxAsync fills a list of
 * maintenance types for the current vehicle and slides the picker panel in, or shows a notice when
 * trangThai is not 1. Tapping an item records the chosen type and loads its kilometre interval. It
 * then asks whether a record already exists for this vehicle and type, and either fills the form
 * for update or seeds defaults for a new entry. Every ThinManager request is tried twice; a null
 * Id after the second attempt hands off to Load_MatKetNoi and abandons the flow. The tap handler
 * clears isDcChonLoaiBaoDuong once an existing record loads, so later LoadComboboxAsync calls keep
 * id_baoDuong.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using myvehicles.Classes;
using myvehicles.Models;
using myvehicles.Service;
using myvehicles.ViewModels;
using myvehicles.StaticClasses;

namespace myvehicles.CustomViews
{
    public partial class BaoDuongView : ContentView
    {
        private async Task LoadComboboxAsync()
        {
            if (isDcChonLoaiBaoDuong)
            {
                // While a type choice is still allowed, the previous record id is dropped so a
                // new pick does not carry it over; a locked type keeps its record id.
                id_baoDuong = 0;
            }
            // Only trangThai 1 opens the picker; any other value shows the notice that the type
            // cannot be changed.
            if (trangThai == 1)
            {
                Loading(true);
                int fonsize = Settings.fonsize;
                // Request 11 with the vehicle id returns a JSON table in ti.name; its first row
                // supplies id_loaiphuongtien for the next request. A null Id means no result, so
                // the same request is repeated once before giving up.
                ThinItem ti = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
                if (ti.Id == null)
                {
                    if (
                        Device.RuntimePlatform == Device.iOS &&
                        Connectivity.NetworkAccess != NetworkAccess.Internet
                        )
                    { }
                    ti = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
                    if (ti.Id == null)
                    {
                        // Load_MatKetNoi handles the failure; returning here leaves the picker
                        // unopened.
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable dttemp = JsonConvert.DeserializeObject<DataTable>(ti.name);
                // Request 23 takes the vehicle type and vehicle id and returns one row per
                // maintenance type, read for id_loaibaoduong, the localised name column and
                // sokm_kyhan.
                ti = await App.ThinManager.GetDataAsync("23❖" + Int32.Parse(dttemp.Rows[0]["id_loaiphuongtien"].ToString()) + "❖" + id_phuongtien);
                if (ti.Id == null)
                {
                    if (
                        Device.RuntimePlatform == Device.iOS &&
                        Connectivity.NetworkAccess != NetworkAccess.Internet
                        )
                    { }
                    ti = await App.ThinManager.GetDataAsync("23❖" + Int32.Parse(dttemp.Rows[0]["id_loaiphuongtien"].ToString()) + "❖" + id_phuongtien);
                    if (ti.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable dt = JsonConvert.DeserializeObject<DataTable>(ti.name);
                // Unit suffix and connector default to Vietnamese; only TiengAnh switches them, so
                // any other language setting keeps the Vietnamese text.
                string lb = "km/1 lần";
                string moc = ", khoảng ";
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    moc = ", khoảng ";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lb = "km/1 times";
                    moc = ", approximately ";
                }

                // A fresh collection replaces the old one on every load, so items never accumulate
                // across openings.
                model = new ObservableCollection<MyComboBoxViewModel>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Each label is name, then connector, then interval with group separators,
                    // then unit; e.g. sokm_kyhan 5000 in English gives the name followed by ",
                    // approximately 5,000km/1 times" under a culture that groups with commas.
                    model.Add(new MyComboBoxViewModel()
                    {
                        id_noiDung = Int32.Parse(dr["id_loaibaoduong"].ToString()),
                        noiDung = dr["ten" + ngonNgu].ToString() + moc + Int32.Parse(dr["sokm_kyhan"].ToString()).ToString("N0") + lb
                    });
                }
                lst_combobox.ItemsSource = model;
                dttemp.Dispose();
                dt.Dispose();

                Loading(false);
                // The panel is added to abs only if missing, so repeated opens don't insert it
                // twice; it then slides to offset 0 over 200 ms to come into view.
                if (!abs.Children.Contains(gridCombobox))
                {
                    abs.Children.Add(gridCombobox);
                }
                await gridCombobox.TranslateTo(0, 0, 200);
            }
            else
            {
                // With neither TiengViet nor TiengAnh set, the notice label keeps its previous
                // text.
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Bạn đang thực hiện thao tác cập nhật cho hình thức bảo trì, bảo dưỡng này.\nBạn không thể chọn hình thức khác";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "You are performing an up-to-date operation of this type of maintenance.\nYou cannot choose another form";
                }
                if (!abs.Children.Contains(absPopup_thongbao))
                {
                    abs.Children.Add(absPopup_thongbao);
                }
            }
        }

        /// <summary>
        /// Handles a tap on a type: shows its text in lbLoaiTin and stores its id. It then loads
        /// the type's interval and checks for an existing record of this vehicle and type before
        /// sliding the picker away.
        /// </summary>
        private async void Lst_combobox_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var dataPoint = (MyComboBoxViewModel)e.Item;
            if (dataPoint != null)
            {
                lbLoaiTin.TextColor = Color.Black;
                lbLoaiTin.Text = dataPoint.noiDung;
                id_loaibaoduong = dataPoint.id_noiDung;

                // Request 15 with the type id returns the type's row; its sokm_kyhan becomes the
                // default end kilometre for a new record.
                ThinItem ti = await App.ThinManager.GetDataAsync("15❖" + id_loaibaoduong);
                if (ti.Id == null)
                {
                    if (
                        Device.RuntimePlatform == Device.iOS &&
                        Connectivity.NetworkAccess != NetworkAccess.Internet
                        )
                    { }
                    ti = await App.ThinManager.GetDataAsync("15❖" + id_loaibaoduong);
                    if (ti.Id == null)
                    {
                        Load_MatKetNoi();
                        // Returns on a failed request skip the slide-out at the end, so the picker
                        // stays on screen.
                        return;
                    }
                }

                DataTable dtbd = JsonConvert.DeserializeObject<DataTable>(ti.name);
                // Any exception in the lookups or parsing below is swallowed by the empty catch,
                // after which dtbd is disposed and the picker still closes.
                try
                {
                    sokm_kyhan = Convert.ToInt32(dtbd.Rows[0]["sokm_kyhan"].ToString());

                    // Request 22 pairs vehicle and type; an Id of "1" takes the update branch, "0"
                    // the create branch, and any other non-null Id fills nothing further.
                    ti = await App.ThinManager.GetDataAsync("22❖" + id_phuongtien + "❖" + id_loaibaoduong);
                    if (ti.Id == null)
                    {
                        if (
                            Device.RuntimePlatform == Device.iOS &&
                            Connectivity.NetworkAccess != NetworkAccess.Internet
                            )
                        { }
                        ti = await App.ThinManager.GetDataAsync("22❖" + id_phuongtien + "❖" + id_loaibaoduong);
                        if (ti.Id == null)
                        {
                            Load_MatKetNoi();
                            return;
                        }
                    }
                    DataTable dt_ = JsonConvert.DeserializeObject<DataTable>(ti.name);
                    if (ti.Id == "1")
                    {
                        // Cập nhật
                        id_baoDuong = Convert.ToInt32(dt_.Rows[0]["id_baoduong"].ToString());
                        try
                        {
                            // Loading the stored record locks the type choice. If any field fails
                            // to convert, the type id is cleared and choice stays open, while
                            // id_baoDuong keeps the value just read.
                            dteThoiGianTruoc.Date = Convert.ToDateTime(dt_.Rows[0]["thoigianbatdau"].ToString());
                            dteThoiGianSau.Date = Convert.ToDateTime(dt_.Rows[0]["thoigianketthuc"].ToString());
                            txtSoKmTruoc.Text = Convert.ToInt32(dt_.Rows[0]["sokm_batdau"].ToString()).ToString("N0");
                            txtSoKmSau.Text = Convert.ToInt32(dt_.Rows[0]["sokm_ketthuc"].ToString()).ToString("N0");
                            isDcChonLoaiBaoDuong = false;
                        }
                        catch
                        {
                            id_loaibaoduong = 0;
                            isDcChonLoaiBaoDuong = true;
                        }
                        if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                        {
                            lbTitle.Text = "Cập nhật bảo trì, bảo dưỡng";
                        }
                        else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                        {
                            lbTitle.Text = "Update new maintenance";
                        }
                    }
                    else if (ti.Id == "0")
                    {
                        // lbSokm is stripped of separators and the "(km)" unit before parsing, so
                        // "12.345(km)" becomes 12345; a label that still isn't a number throws and
                        // ends the branch through the outer catch.
                        int sokm = Convert.ToInt32(lbSokm.Text.Replace(",", "").Replace(".", "").Replace("(km)", ""));
                        // A new record starts at 0 km and ends after one interval of the chosen
                        // type.
                        txtSoKmTruoc.Text = "0";
                        txtSoKmSau.Text = sokm_kyhan.ToString("N0");
                        // Request 11 is fetched again here to read sokmtrungbinh1thang into
                        // _sokmtb.
                        ti = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
                        if (ti.Id == null)
                        {
                            if (
                                Device.RuntimePlatform == Device.iOS &&
                                Connectivity.NetworkAccess != NetworkAccess.Internet
                                )
                            { }
                            ti = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
                            if (ti.Id == null)
                            {
                                Load_MatKetNoi();
                                return;
                            }
                        }
                        DataTable dttemp = JsonConvert.DeserializeObject<DataTable>(ti.name);
                        _sokmtb = Convert.ToInt32(dttemp.Rows[0]["sokmtrungbinh1thang"].ToString());
                        DateTime timenow = DateTime.Now;

                        // The default period is the current calendar month: in a 30-day month it
                        // runs from the 1st to the 30th, and DaysInMonth handles February and leap
                        // years.
                        dteThoiGianTruoc.Date = new DateTime(timenow.Year, timenow.Month, 1);
                        dteThoiGianSau.Date = new DateTime(timenow.Year, timenow.Month, DateTime.DaysInMonth(timenow.Year, timenow.Month));
                        if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                        {
                            lbTitle.Text = "Tạo mới bảo trì, bảo dưỡng";
                        }
                        else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                        {
                            lbTitle.Text = "Create new maintenance";
                        }
                        dttemp.Dispose();
                    }
                    dt_.Dispose();
                }
                catch { }
                dtbd.Dispose();
            }
            // The panel slides right by w over 200 ms and is only then removed, so the animation
            // is visible before it leaves the layout.
            await gridCombobox.TranslateTo(w, 0, 200);
            if (abs.Children.Contains(gridCombobox))
            {
                abs.Children.Remove(gridCombobox);
            }
        }

        /// <summary>
        /// Closes the picker without a selection, using the same slide-out and removal as a tap and
        /// leaving the chosen type untouched.
        /// </summary>
        private async void BtnBack_combobox_Clicked(object sender, EventArgs e)
        {
            await gridCombobox.TranslateTo(w, 0, 200);
            if (abs.Children.Contains(gridCombobox))
            {
                abs.Children.Remove(gridCombobox);
            }
        }
    }
}
