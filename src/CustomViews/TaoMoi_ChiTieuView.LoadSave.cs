/*
 * Builds and submits one expense or income entry for a vehicle in a reusable view. Load resets the
 * form, sets label text for the chosen language, and then fills in the vehicle details. It gets
 * those details by sending "❖"-separated keys to App.ThinManager and turning each JSON result into
 * a DataTable. Each request is retried once, and if it still fails the no-connection view is
 * shown. Button_Clicked relies on the fields Load sets, id_phuongtien and id_loaiChiTieu. It
 * checks them and the typed amount, then sends a single key starting with "47" that carries the
 * category, vehicle, amount and date.
 */
using FFImageLoading.Forms;
using myvehicles.Classes;
using myvehicles.Models;
using myvehicles.Service;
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
    public partial class TaoMoi_ChiTieuView : ContentView
    {
        /// <summary>
        /// Public entry point that hands back Load's task, so callers can await the whole reset and
        /// fetch sequence.
        /// </summary>
        public Task LoadAsync(SqlInt32 id, SqlInt32 id_user) => Load(id, id_user);

        private async Task Load(SqlInt32 id, SqlInt32 id_user)
        {
            // Detaches both combobox grids and the no-connection grid from abs, so each load
            // starts with only the base form visible.
            this.abs.Children.Remove(gridCombobox1);
            this.abs.Children.Remove(gridCombobox2);
            this.abs.Children.Remove(this.grid_matketnoi);

            // Resets the entry to the Chi side with no category chosen. An id_loaiChiTieu of 0 is
            // the value Button_Clicked rejects. The confirm button is disabled and grayed here.
            Chi_Thu = true;
            id_loaiChiTieu = 0;
            btnChi.TextColor = Color.White;
            btnChi.BackgroundColor = Color.FromHex("#3399ff");
            btnThu.TextColor = Color.FromHex("#3399ff");
            btnThu.BackgroundColor = Color.White;
            btnTraCuu.IsEnabled = false;
            btnTraCuu.BackgroundColor = Color.DarkGray;
            lbLoaiChiTieu.TextColor = Color.Gray;
            this.id_phuongtien = id;
            this.id_user = id_user;

            // Settings.NgonNgu is compared without regard to case. Any value other than the two
            // handled names leaves every label and ngonngu as they were.
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {

                lbTitle_combobox1.Text = "Chọn phương tiện";
                lbTitle_combobox2.Text = "Chọn loại chi thu";
                lbTitle.Text = "Tạo mới chi thu";
                lbLoaiChiTieu.Text = "Chọn loại chi thu";
                btnChi.Text = "Chi";
                btnThu.Text = "Thu";
                ngonngu = "_vi";
                lbSoTien.Text = "Số tiền:";
                lbThoiGian.Text = "Thời gian:";
                btnTraCuu.Text = "ĐỒNG Ý";
                btnHuy.Text = "HỦY";
                // With a nonzero id, the separators between the vehicle fields are shown and the
                // fields are filled in further down. With id 0, the header asks the user to choose
                // a vehicle and the fields are blanked. The lookup below still runs with "0".
                if (id != 0)
                {
                    this.lbThongTinChung.Text = "";
                    lbGach1.Text = " - ";
                    lbGach2.Text = " - ";
                    lbGach3.Text = " - ";

                }
                else
                {
                    this.lbThongTinChung.Text = "Chọn xe";
                    lbGach1.Text = "";
                    lbGach2.Text = "";
                    lbGach3.Text = "";

                    lbLoaiXe.Text = "";
                    lbTenXe.Text = "";
                    lbBienSo.Text = "";
                    lbSokm.Text = "";
                }
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle_combobox1.Text = "Choose a vehicles";
                lbTitle_combobox2.Text = "Income category";
                lbTitle.Text = "Create income";
                lbLoaiChiTieu.Text = "Expense category";
                btnChi.Text = "Pay";
                btnThu.Text = "Get";
                ngonngu = "_en";
                lbSoTien.Text = "Money:";
                lbThoiGian.Text = "Time:";
                btnTraCuu.Text = "OK";
                btnHuy.Text = "CANCEL";

                if (id != 0)
                {
                    this.lbThongTinChung.Text = "";
                    lbGach1.Text = " - ";
                    lbGach2.Text = " - ";
                    lbGach3.Text = " - ";

                }
                else
                {
                    this.lbThongTinChung.Text = "Choose a vehicle";
                    lbGach1.Text = "";
                    lbGach2.Text = "";
                    lbGach3.Text = "";

                    lbLoaiXe.Text = "";
                    lbTenXe.Text = "";
                    lbBienSo.Text = "";
                    lbSokm.Text = "";
                }
            }

            // 16❖id_phuongtien
            ThinItem o0 = await App.ThinManager.GetDataAsync("16❖" + id);
            // A null Id on the returned ThinItem counts as a failed request. The same key is sent
            // once more. If it fails again, Load_MatKetNoi takes over and Load returns early, so
            // isLoad is not set and the amount box keeps its old text.
            if(o0.Id == null)
            {


                if (Device.RuntimePlatform == Device.iOS)
                {

                    var current = Connectivity.NetworkAccess;
                }

                o0 = await App.ThinManager.GetDataAsync("16❖" + id);
                if(o0.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }

            }

            // The name field carries the JSON of a DataTable. An empty table means no vehicle
            // matched, and only the localized "choose a vehicle" header is set. Otherwise only row
            // 0 is used.
            DataTable dtb = JsonConvert.DeserializeObject<DataTable>(o0.name);
            if (dtb.Rows.Count > 0)
            {
                id_phuongtien = id;
                // Second lookup, for the same id, using the same retry-once-then-disconnect
                // pattern. Its row 0 supplies the odometer reading.
                ThinItem k = await App.ThinManager.GetDataAsync("10❖" + id);
                if(k.Id==null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {

                        var current = Connectivity.NetworkAccess;
                    }

                    k = await App.ThinManager.GetDataAsync("10❖" + id);
                    if(k.Id==null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }

                DataTable tmp = JsonConvert.DeserializeObject<DataTable>(k.name);
                // sokm is parsed as a whole number and then formatted with the current culture's
                // digit grouping. For example, "12345" shows as "12,345(km)" under an English
                // culture. A non-integer value makes Convert.ToInt32 throw, which ends Load with
                // an exception.
                lbSokm.Text = Convert.ToInt32(tmp.Rows[0]["sokm"].ToString()).ToString("N0") + "(km)";
                tmp.Dispose();

                lbBienSo.Text = dtb.Rows[0]["bienso"].ToString();
                // A type id of "1" takes the name from the vehicle row itself and uses a fixed
                // motorbike label. Any other type needs a third lookup, keyed by plate and by
                // sotemkiemdinh. That lookup supplies tenLoaiXe and nhanhieu.
                if (dtb.Rows[0]["id_loaiphuongtien"].ToString() == "1")
                {
                    lbTenXe.Text = dtb.Rows[0]["ten"].ToString();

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
                    ThinItem orl = await App.ThinManager.GetDataAsync("13❖" + dtb.Rows[0]["bienso"]?.ToString() +"❖"+ dtb.Rows[0]["sotemkiemdinh"]?.ToString());
                    if(orl.Id==null)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {

                            var current = Connectivity.NetworkAccess;
                        }

                        orl = await App.ThinManager.GetDataAsync("13❖" + dtb.Rows[0]["bienso"]?.ToString() + "❖" + dtb.Rows[0]["sotemkiemdinh"]?.ToString());
                        if(orl.Id==null)
                        {
                            Load_MatKetNoi();
                            return;
                        }

                    }
                    DataTable dtbl = JsonConvert.DeserializeObject<DataTable>(orl.name);
                    lbLoaiXe.Text = dtbl.Rows[0]["tenLoaiXe"].ToString();
                    lbTenXe.Text = dtbl.Rows[0]["nhanhieu"].ToString();
                    dtbl.Dispose();
                }

            }
            else
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    lbThongTinChung.Text = "Chọn xe";
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    lbThongTinChung.Text = "Choose a vehicle";
            }
            
            // These two lines run only when every request succeeded. isLoad becomes true only on
            // this path.
            txtSoTien.Text = "0";
            isLoad = true;
        }

        /// <summary>
        /// Shows the loading state first. Every early exit below calls Loading(false) before
        /// showing its message, so the indicator does not stay on after a rejected entry.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            Loading(true);
            int money = 0;
            
            // Trims the text, strips comma and period separators, and writes the result back into
            // the box. For example, " 1,500,000 " becomes "1500000".
            txtSoTien.Text = txtSoTien.Text.TrimEnd().TrimStart().Replace(",","").Replace(".", "");
            // Checks run in a fixed order: category, then vehicle, then empty amount, then numeric
            // value. Only the first failing check shows its message.
            if (id_loaiChiTieu==0)
            {
                Loading(false);
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    ThongBao("Chọn lại Chi-Thu!", null);
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    ThongBao("Pick Pay-Get money again!", null);
                return;
            }

            if (id_phuongtien==0)
            {
                Loading(false);
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    ThongBao("Chọn lại xe!", null);
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    ThongBao("Pick the car again!", null);
                return;
            }

            // Also ignores inner spaces when testing for emptiness. So "1 000" passes this check,
            // but it later fails to parse and lands in the catch below.
            if (txtSoTien.Text.Replace(" ","").Replace(",","").Replace(".","").Length==0)
            {
                Loading(false);
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    ThongBao("Nhập lại số tiền", null);
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    ThongBao("Invalid money", null);
                return;
            }

            try
            {
                // Convert.ToInt32 throws for non-digits and for values above 2,147,483,647, and
                // the bare catch handles both the same way. Only exactly zero is rejected after a
                // successful parse. A leading minus sign parses.
                money = Convert.ToInt32(txtSoTien.Text.Replace(",", "").Replace(".",""));
                if (money==0)
                {
                    Loading(false);
                    if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                        ThongBao("Nhập số tiền", null);
                    else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                        ThongBao("Invalid money", null);
                    return;
                }
            }
            catch
            {
                Loading(false);
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    ThongBao("Nhập lại số tiền", null);
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    ThongBao("Invalid money", null);
                return;
            }

            // 47❖id_loaichitieu❖id_phuongtien❖money❖y❖m❖d
            // xử lý thời gian
            string s47 = "47❖" + id_loaiChiTieu + "❖" + id_phuongtien + "❖" + money + "❖" + dteThoiGian.Date.Year + "❖" + dteThoiGian.Date.Month + "❖" + dteThoiGian.Date.Day;
            // Date parts come from dteThoiGian.Date without zero padding, so month 3 is sent as
            // "3". The request is retried once. Unlike Load, there is no platform check before the
            // retry.
            ThinItem o47 = await App.ThinManager.GetDataAsync(s47);
            if (o47.Id == null)
                o47 = await App.ThinManager.GetDataAsync(s47);
            if (o47.Id == null)
            {
                Load_MatKetNoi();
                return;
            }

            // A success message appears only after the request returns a non-null Id.
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                ThongBao("Thành công!", null);
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                ThongBao("Success!", null);

            // The interstitial ad runs only when both BoQuaQuangCao and IsPro are false.
            if (Settings.BoQuaQuangCao == false && Settings.IsPro ==false)
            {
                DependencyService.Get<IAdInterstitial>().ShowAd();
            }

            // Only the amount is cleared. The category, vehicle and date are kept, so another
            // submission reuses them.
            txtSoTien.Text = "0";


            Loading(false);
        }

    }
}
