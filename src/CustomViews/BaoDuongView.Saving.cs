/*
 * Handles the odometer, date and button events of a vehicle maintenance form. It checks that the
 * earlier reading and date come before the later ones and estimates dates from odometer distance.
 * The estimate takes _know as the current reading and _sokmtb as the km driven per 30 days. It
 * sends requests through App.ThinManager.GetDataAsync, with each key made of "❖"-separated fields.
 * A request whose reply has a null Id is repeated once, and Load_MatKetNoi is called if it fails
 * again. The handlers share isLoaded, id_loaibaoduong, trangThai and id_phuongtien, and they show
 * messages by adding absPopup_thongbao to abs.
 */
using myvehicles.Models;
using myvehicles.StaticClasses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace myvehicles.CustomViews
{
    public partial class BaoDuongView : ContentView
    {
        /// <summary>
        /// Runs when the next-reading box loses focus. It checks the two readings against each
        /// other, resets or reddens both boxes, and then may re-estimate the next date from the
        /// next reading. It does nothing before isLoaded is set, and it stops with a message while
        /// no maintenance type is chosen.
        /// </summary>
        private async void txtSoKmSau_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isLoaded)
                return;
            if (id_loaibaoduong == 0)
            {
                // Only "TiengViet" and "TiengAnh" set the text; any other language setting leaves
                // the label showing whatever it held before.
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Chưa chọn loại bảo trì, bảo dưỡng.\nVui lòng lựa chọn để thực hiện thao tác";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "No maintenance type has been selected.\nPlease select to perform operation";
                }
                // The Contains check keeps the message popup from being added to abs a second time
                // when the handler runs again.
                if (!abs.Children.Contains(absPopup_thongbao))
                    abs.Children.Add(absPopup_thongbao);
                return;
            }

            try
            {
                // Spaces at the ends, commas and dots are removed, so "12,000" and "12.000" both
                // parse to 12000. Empty text, letters or a value above int range throw and land in
                // the catch below.
                int newodo = Convert.ToInt32(txtSoKmSau.Text.TrimEnd().TrimStart().Replace(",", "").Replace(".", ""));
                int oldodo = Convert.ToInt32(txtSoKmTruoc.Text.TrimEnd().TrimStart().Replace(",", "").Replace(".", ""));
                // Equal readings count as invalid too, so 12000 before and 12000 after is
                // rejected.
                if (newodo <= oldodo)
                {
                    if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    {
                        lbPopup_thongbao.Text = "Số ODO trước phải nhỏ hơn sau";
                    }
                    else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    {
                        lbPopup_thongbao.Text = "The previous ODO number must be smaller than the next";
                    }
                    absPopup_thongbao.IsVisible = true;
                    if (!abs.Children.Contains(absPopup_thongbao))
                        abs.Children.Add(absPopup_thongbao);
                    vienSoKmTruoc.BorderColor = Color.Red;
                    vienSoKmSau.BorderColor = Color.Red;
                    txtSoKmTruoc.TextColor = Color.Red;
                    txtSoKmSau.TextColor = Color.Red;
                    return;
                }
            }
            catch
            {
                // A reading that cannot be parsed only marks both boxes red; unlike the ordering
                // failure, it shows no message.
                vienSoKmTruoc.BorderColor = Color.Red;
                vienSoKmSau.BorderColor = Color.Red;
                txtSoKmTruoc.TextColor = Color.Red;
                txtSoKmSau.TextColor = Color.Red;
                return;
            }
            // Both readings are valid and in order here, so the red marking from an earlier
            // failure is cleared.
            vienSoKmTruoc.BorderColor = Color.FromHex("#bbbbbb");
            vienSoKmSau.BorderColor = Color.FromHex("#bbbbbb");
            txtSoKmTruoc.TextColor = Color.Black;
            txtSoKmSau.TextColor = Color.Black;
            // In state 2 the date is estimated only the first time; imgBanTay2 becomes visible
            // then and blocks later runs of this branch.
            if (trangThai == 2 && !imgBanTay2.IsVisible)
            {
                imgBanTay2.IsVisible = true;
                if (id_loaibaoduong != 0)
                {
                    DateTime today = DateTime.Now;
                    int newodo = Convert.ToInt32(txtSoKmSau.Text.Replace(",", "").Replace(".", ""));
                    // Estimates the days until the next odometer reading is reached, assuming
                    // _sokmtb km are driven per 30 days. For example, newodo 15000, _know 12000
                    // and _sokmtb 1000 give 30 * 3000 / 1000 = 90 days. Integer division truncates
                    // toward zero; a _sokmtb of 0 leaves the date as it is.
                    if (_sokmtb != 0)
                    {
                        int songay = 30 * (newodo - _know) / _sokmtb;
                        dteThoiGianSau.Date = today.AddDays(songay);
                    }
                }
            }
            else if (trangThai == 1)
            {
                // In state 1 there is no one-time guard, so every valid change of the next reading
                // moves the next date again.
                DateTime today = DateTime.Now;
                int newodo = Convert.ToInt32(txtSoKmSau.Text.Replace(",", "").Replace(".", ""));
                if (_sokmtb != 0)
                {
                    int songay = 30 * (newodo - _know) / _sokmtb;
                    dteThoiGianSau.Date = today.AddDays(songay);
                }
            }
        }
        /// <summary>
        /// Runs when the previous-reading box loses focus. It fetches the chosen type's km
        /// interval, writes previous reading plus interval into the next-reading box and estimates
        /// the next date from it. Both the state 2 and state 1 branches run only while imgBanTay is
        /// hidden and then show it, so the fill happens once.
        /// </summary>
        private async void txtSoKmTruoc_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isLoaded)
                return;
            if (id_loaibaoduong == 0)
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Chưa chọn loại bảo trì, bảo dưỡng.\nVui lòng lựa chọn để thực hiện thao tác";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "No maintenance type has been selected.\nPlease select to perform operation";
                }
                if (!abs.Children.Contains(absPopup_thongbao))
                    abs.Children.Add(absPopup_thongbao);
                return;
            }
            if (trangThai == 2 && !imgBanTay.IsVisible)
            {
                imgBanTay.IsVisible = true;
                if (id_loaibaoduong != 0)
                {
                    // The reply's name holds a JSON table; its first row's sokm_kyhan column is
                    // used as the km interval for the type.
                    ThinItem item = await App.ThinManager.GetDataAsync("15❖" + id_loaibaoduong.ToString());
                    if (item.Id == null)
                    {
                        // On iOS the network access state is read and discarded before the single
                        // repeat of the request.
                        if (Device.RuntimePlatform == Device.iOS) _ = Connectivity.NetworkAccess;
                        item = await App.ThinManager.GetDataAsync("15❖" + id_loaibaoduong.ToString());
                        if (item.Id == null)
                        {
                            // After two replies with a null Id the handler stops, and the readings
                            // and dates stay as they were.
                            Load_MatKetNoi();
                            return;
                        }
                    }

                    // Only row 0 is read; an empty table makes the row access throw, and this
                    // handler does not catch it.
                    DataTable dt = JsonConvert.DeserializeObject<DataTable>(item.name);
                    DateTime today = DateTime.Now;
                    int sokm_kyhan = Convert.ToInt32(dt.Rows[0]["sokm_kyhan"].ToString());
                    // The next due odometer is the previous reading plus the interval. For example,
                    // 12000 + 5000 = 17000, shown as "17,000" in the current culture's N0 format.
                    int newodo = Convert.ToInt32(txtSoKmTruoc.Text.Replace(",", "").Replace(".", "")) + sokm_kyhan;
                    txtSoKmSau.Text = newodo.ToString("N0");
                    // With 17000, _know 12000 and _sokmtb 1000, this gives 30 * 5000 / 1000 = 150
                    // days from today; a _sokmtb of 0 leaves the date as it is.
                    if (_sokmtb != 0)
                    {
                        int songay = 30 * (newodo - _know) / _sokmtb;
                        dteThoiGianSau.Date = today.AddDays(songay);
                    }
                    dt.Dispose();
                }
            }
            else if (trangThai == 1 && !imgBanTay.IsVisible)
            {
                imgBanTay.IsVisible = true;
                ThinItem item = await App.ThinManager.GetDataAsync("15❖" + id_loaibaoduong.ToString());
                if (item.Id == null)
                {
                    if (Device.RuntimePlatform == Device.iOS) _ = Connectivity.NetworkAccess;
                    item = await App.ThinManager.GetDataAsync("15❖" + id_loaibaoduong.ToString());
                    if (item.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }

                DataTable dt = JsonConvert.DeserializeObject<DataTable>(item.name);
                DateTime today = DateTime.Now;
                int sokm_kyhan = Convert.ToInt32(dt.Rows[0]["sokm_kyhan"].ToString());
                int oldodo = Convert.ToInt32(txtSoKmTruoc.Text.Replace(",", "").Replace(".", ""));
                // State 1 back-fills the previous date as well, from the distance between the
                // entered previous reading and _know. A reading below _know gives a negative day
                // count, which puts the date in the past. A _sokmtb of 0 leaves both dates as they
                // are.
                if (_sokmtb != 0)
                {
                    int songay = ((oldodo - _know) * 30) / _sokmtb;
                    dteThoiGianTruoc.Date = today.AddDays(songay);
                    // The next date uses the same reading plus interval that is written to the box
                    // below. For example, previous 12000, interval 5000, _know 12000 and _sokmtb
                    // 1000 give 0 days for the previous date and 150 for the next.
                    dteThoiGianSau.Date = today.AddDays(((oldodo + sokm_kyhan - _know) * 30) / _sokmtb);
                }
                txtSoKmSau.Text = (oldodo + sokm_kyhan).ToString("N0");
                dt.Dispose();
            }
        }

        /// <summary>
        /// Closes the expected-maintenance popup and empties its name and odometer fields, so the
        /// next opening starts blank.
        /// </summary>
        private void btnHuy_popup_Clicked(object sender, EventArgs e)
        {
            lbtenbaoduong_popup.Text = "";
            txtSoODODuKien_popup.Text = "";
            abs.Children.Remove(absPopup);
        }

        /// <summary>
        /// Saves the expected next maintenance from the popup. The key carries today's date as the
        /// start, the popup date as the end, _know as the start reading, the popup odometer, the
        /// vehicle and the type. Year, month and day are written as plain integers, so a month of 3
        /// appears as "3", not "03".
        /// </summary>
        private async void btnDongY_popup_Clicked(object sender, EventArgs e)
        {
            Loading(true);
            DateTime today = DateTime.Now;
            string key = "25❖" +
                                                        today.Date.Year.ToString() + "❖" +
                                                        today.Date.Month.ToString() + "❖" +
                                                        today.Date.Day.ToString() + "❖" +
                                                        dteThoiGianDuKien_popup.Date.Year.ToString() + "❖" +
                                                        dteThoiGianDuKien_popup.Date.Month.ToString() + "❖" +
                                                        dteThoiGianDuKien_popup.Date.Day.ToString() + "❖" +
                                                        _know.ToString() + "❖" +
                                                        Convert.ToInt32(txtSoODODuKien_popup.Text.TrimEnd().TrimStart().Replace(",", "").Replace(".", "").Replace("(km)", "")).ToString() + "❖" +
                                                        id_phuongtien.ToString() + "❖" +
                                                        id_loaibaoduong.ToString();
            ThinItem item = await App.ThinManager.GetDataAsync(key);
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == Device.iOS) _ = Connectivity.NetworkAccess;
                item = await App.ThinManager.GetDataAsync(key);
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            // The success text goes out through ThongBao only for the two known language settings.
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                ThongBao.Invoke("Thành công", null);
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                ThongBao.Invoke("Success", null);
            }
            // The popup is cleared and removed before Back is raised with the vehicle id, so the
            // caller receives control with the form already closed.
            lbtenbaoduong_popup.Text = "";
            txtSoODODuKien_popup.Text = "";
            abs.Children.Remove(absPopup);
            Back.Invoke(id_phuongtien, e);
            Loading(false);
        }
        /// <summary>
        /// Checks the form before a save and returns false if either check fails. The odometer
        /// check and the date check run independently, so both pairs can be marked red in one call.
        /// When both fail, the date message overwrites the odometer message in the shared label.
        /// </summary>
        private bool IsHopLe()
        {
            bool kq = true;
            try
            {
                // The same parsing as the unfocus handler: ends trimmed, commas and dots removed.
                // Failure is caught below and counts as invalid.
                int newodo = Convert.ToInt32(txtSoKmSau.Text.TrimEnd().TrimStart().Replace(",", "").Replace(".", ""));
                int oldodo = Convert.ToInt32(txtSoKmTruoc.Text.TrimEnd().TrimStart().Replace(",", "").Replace(".", ""));
                if (newodo <= oldodo)
                {
                    if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    {
                        lbPopup_thongbao.Text = "Số ODO trước phải nhỏ hơn ODO sau";
                    }
                    else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    {
                        lbPopup_thongbao.Text = "The previous ODO number must be smaller than the next";
                    }
                    if (!abs.Children.Contains(absPopup_thongbao))
                        abs.Children.Add(absPopup_thongbao);
                    vienSoKmTruoc.BorderColor = Color.Red;
                    vienSoKmSau.BorderColor = Color.Red;
                    txtSoKmTruoc.TextColor = Color.Red;
                    txtSoKmSau.TextColor = Color.Red;
                    kq = false;
                }
                else
                {
                    vienSoKmTruoc.BorderColor = Color.FromHex("#bbbbbb");
                    vienSoKmSau.BorderColor = Color.FromHex("#bbbbbb");
                    txtSoKmTruoc.TextColor = Color.Black;
                    txtSoKmSau.TextColor = Color.Black;
                }
            }
            catch
            {
                vienSoKmTruoc.BorderColor = Color.Red;
                vienSoKmSau.BorderColor = Color.Red;
                txtSoKmTruoc.TextColor = Color.Red;
                txtSoKmSau.TextColor = Color.Red;
                kq = false;
            }
            // The two pickers' dates are compared, and equal dates fail as well as a previous date
            // after the next.
            if (dteThoiGianTruoc.Date >= dteThoiGianSau.Date)
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Thời gian lần trước phải nhỏ hơn thời gian lần tiếp";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Previous date must be smaller than next date";
                }
                if (!abs.Children.Contains(absPopup_thongbao))
                    abs.Children.Add(absPopup_thongbao);
                vienThoiGianTruoc.BorderColor = Color.Red;
                vienThoiGianSau.BorderColor = Color.Red;
                dteThoiGianTruoc.TextColor = Color.Red;
                dteThoiGianSau.TextColor = Color.Red;
                kq = false;
            }
            else
            {
                vienThoiGianTruoc.BorderColor = Color.FromHex("#bbbbbb");
                vienThoiGianSau.BorderColor = Color.FromHex("#bbbbbb");
                dteThoiGianTruoc.TextColor = Color.Black;
                dteThoiGianSau.TextColor = Color.Black;
            }
            // kq starts true and is only ever set to false, so any failed check decides the
            // result.
            return kq;
        }

        /// <summary>
        /// Creates a new maintenance record from the four form values. The key has the previous and
        /// next dates, then both readings, then the vehicle and type ids. On success the view
        /// reloads with the reply's name joined to the vehicle id by ";", together with id_user.
        /// </summary>
        private async void btnTaoMoi_Clicked(object sender, EventArgs e)
        {
            Loading(true);
            // Validation runs before the type check, so with no type chosen an invalid form shows
            // the validation message first.
            if (!IsHopLe())
            {
                Loading(false);
                return;
            }
            if (id_loaibaoduong == 0)
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Chưa chọn loại bảo trì, bảo dưỡng.\nVui lòng lựa chọn để thực hiện thao tác";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "No maintenance type has been selected.\nPlease select to perform operation";
                }
                if (!abs.Children.Contains(absPopup_thongbao))
                    abs.Children.Add(absPopup_thongbao);
                Loading(false);
                return;
            }
            string key = "25❖" +
                                                        dteThoiGianTruoc.Date.Year.ToString() + "❖" +
                                                        dteThoiGianTruoc.Date.Month.ToString() + "❖" +
                                                        dteThoiGianTruoc.Date.Day.ToString() + "❖" +
                                                        dteThoiGianSau.Date.Year.ToString() + "❖" +
                                                        dteThoiGianSau.Date.Month.ToString() + "❖" +
                                                        dteThoiGianSau.Date.Day.ToString() + "❖" +
                                                        Convert.ToInt32(txtSoKmTruoc.Text.TrimEnd().TrimStart().Replace(",", "").Replace(".", "")).ToString() + "❖" +
                                                        Convert.ToInt32(txtSoKmSau.Text.TrimEnd().TrimStart().Replace(",", "").Replace(".", "")).ToString() + "❖" +
                                                        id_phuongtien.ToString() + "❖" +
                                                        id_loaibaoduong.ToString();
            ThinItem item = await App.ThinManager.GetDataAsync(key);
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == Device.iOS) _ = Connectivity.NetworkAccess;
                item = await App.ThinManager.GetDataAsync(key);
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                ThongBao.Invoke("Tạo mới thành công!", null);
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                ThongBao.Invoke("Create new success!", null);
            }
            // Loading(false) runs only after the reload has been awaited, so the busy state lasts
            // through the reload.
            await LoadAsync(item.name + ";" + id_phuongtien.ToString(), id_user);
            Loading(false);
        }

        /// <summary>
        /// Prepares the expected-maintenance popup for confirmation by btnDongY_popup_Clicked. It
        /// fetches the type row for its interval and name, fetches the vehicle by id_phuongtien,
        /// fills the expected odometer and date, and adds absPopup to abs. If the type reply holds
        /// no rows, no popup is shown.
        /// </summary>
        private async void btnHoanThanh_Clicked(object sender, EventArgs e)
        {
            Loading(true);
            if (!IsHopLe())
            {
                Loading(false);
                return;
            }
            if (id_loaibaoduong == 0)
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Chưa chọn loại bảo trì, bảo dưỡng";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "No maintenance type selected";
                }
                if (!abs.Children.Contains(absPopup_thongbao))
                    abs.Children.Add(absPopup_thongbao);
                Loading(false);
                return;
            }
            // This reply's first row gives the interval (sokm_kyhan) and the names in both
            // languages (ten_vi, ten_en).
            ThinItem item = await App.ThinManager.GetDataAsync("15❖" + id_loaibaoduong.ToString());
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == Device.iOS) _ = Connectivity.NetworkAccess;
                item = await App.ThinManager.GetDataAsync("15❖" + id_loaibaoduong.ToString());
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable dt = JsonConvert.DeserializeObject<DataTable>(item.name);
            // A null table or one with no rows skips the whole popup setup and only ends the busy
            // state.
            if (dt != null && dt.Rows.Count > 0)
            {
                int sokm_kyhan_ = Convert.ToInt32(dt.Rows[0]["sokm_kyhan"].ToString());
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbtenbaoduong_popup.Text = dt.Rows[0]["ten_vi"].ToString();
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbtenbaoduong_popup.Text = dt.Rows[0]["ten_en"].ToString();
                }

                int newodo = Convert.ToInt32(txtSoKmSau.Text.Replace(",", "").Replace(".", ""));

                txtSoODODuKien_popup.Text = (newodo + sokm_kyhan_).ToString("N0") + "(km)";

                // A second request for the vehicle follows. A null Id after the repeat stops here,
                // before the popup is added.
                item = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien.ToString());
                if (item.Id == null)
                {
                    if (Device.RuntimePlatform == Device.iOS) _ = Connectivity.NetworkAccess;
                    item = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien.ToString());
                    if (item.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
                }
                DataTable temp = JsonConvert.DeserializeObject<DataTable>(item.name);
                DateTime today = DateTime.Now;
                // The expected odometer is _know plus the interval. The day estimate therefore
                // reduces to 30 * interval / _sokmtb. For example, 30 * 5000 / 1000 = 150 days.
                // A _sokmtb of 0 leaves the expected date as it is.
                int newodo_ = _know + sokm_kyhan_;
                if (_sokmtb != 0)
                {
                    int songay = (30 * (newodo_ - _know)) / _sokmtb;
                    dteThoiGianDuKien_popup.Date = today.AddDays(songay);
                }
                // The expected odometer is _know plus the interval, shown with group separators
                // and no suffix. For example, 12000 + 5000 gives "17,000".
                txtSoODODuKien_popup.Text = newodo_.ToString("N0");
                abs.Children.Add(absPopup);
                temp.Dispose();
                dt.Dispose();
            }
            Loading(false);
        }

        /// <summary>
        /// Updates an existing maintenance record of this vehicle and type. It fetches the stored
        /// record, stops with a message if no value changed, and otherwise sends an update keyed by
        /// the record's id_baoduong. A reply Id of "-1" ends the handler with no message.
        /// </summary>
        private async void btnSuaDoi_Clicked(object sender, EventArgs e)
        {
            Loading(true);
            if (!IsHopLe())
            {
                Loading(false);
                return;
            }
            if (id_loaibaoduong == 0)
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Chưa chọn loại bảo trì, bảo dưỡng";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "No maintenance type selected";
                }
                if (!abs.Children.Contains(absPopup_thongbao))
                    abs.Children.Add(absPopup_thongbao);
                Loading(false);
                return;
            }
            // The key joins the vehicle id and the type id, and the reply's first row holds the
            // stored readings, dates and id_baoduong.
            ThinItem item = await App.ThinManager.GetDataAsync("22❖" + id_phuongtien.ToString() + "❖" + id_loaibaoduong.ToString());
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == Device.iOS) _ = Connectivity.NetworkAccess;
                item = await App.ThinManager.GetDataAsync("22❖" + id_phuongtien.ToString() + "❖" + id_loaibaoduong.ToString());
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable dttemp = JsonConvert.DeserializeObject<DataTable>(item.name);
            if (item.Id == "-1")
            {
                Loading(false);
                return;
            }
            int newodo = Convert.ToInt32(txtSoKmSau.Text.TrimEnd().TrimStart().Replace(",", "").Replace(".", ""));
            int oldodo = Convert.ToInt32(txtSoKmTruoc.Text.TrimEnd().TrimStart().Replace(",", "").Replace(".", ""));

            // All four stored values must equal the form for the change to be refused. A
            // difference in just one reading or one date lets the update go ahead.
            if (Convert.ToInt32(dttemp.Rows[0]["sokm_batdau"].ToString()) == oldodo &&
                Convert.ToInt32(dttemp.Rows[0]["sokm_ketthuc"].ToString()) == newodo &&
                Convert.ToDateTime(dttemp.Rows[0]["thoigianketthuc"].ToString()) == dteThoiGianSau.Date &&
                Convert.ToDateTime(dttemp.Rows[0]["thoigianbatdau"].ToString()) == dteThoiGianTruoc.Date)
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Bạn chưa thay đổi thông số nào.\nBảo dưỡng này đã tồn tại!";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "You have not changed any parameters.\nThis maintenance already exists!";
                }
                if (!abs.Children.Contains(absPopup_thongbao))
                    abs.Children.Add(absPopup_thongbao);
                Loading(false);
                return;
            }
            // The update key has both dates, both readings and the stored record id; the vehicle
            // and type are not part of it.
            string key = "24❖" +
                                                         dteThoiGianTruoc.Date.Year.ToString() + "❖" +
                                                         dteThoiGianTruoc.Date.Month.ToString() + "❖" +
                                                         dteThoiGianTruoc.Date.Day.ToString() + "❖" +
                                                         dteThoiGianSau.Date.Year.ToString() + "❖" +
                                                         dteThoiGianSau.Date.Month.ToString() + "❖" +
                                                         dteThoiGianSau.Date.Day.ToString() + "❖" +
                                                         oldodo.ToString() + "❖" +
                                                         newodo.ToString() + "❖" +
                                                         Convert.ToInt32(dttemp.Rows[0]["id_baoduong"].ToString()).ToString();
            item = await App.ThinManager.GetDataAsync(key);
            if (item.Id == null)
            {
                if (Device.RuntimePlatform == Device.iOS) _ = Connectivity.NetworkAccess;
                item = await App.ThinManager.GetDataAsync(key);
                if (item.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                ThongBao.Invoke("Cập nhật thành công!", null);
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                ThongBao.Invoke("Update success!", null);
            }
            // Unlike create and complete, a successful update neither reloads the view nor closes
            // anything; it only reports success.
            dttemp.Dispose();
            Loading(false);
        }

        /// <summary>
        /// Runs when the popup's expected-odometer box loses focus. The expected reading must be
        /// strictly greater than the form's next reading, otherwise the confirm button is disabled.
        /// For example, next 17000 and expected 17000 disables it, while 17001 enables it.
        /// </summary>
        private void txtSoODODuKien_popup_Unfocused(object sender, FocusEventArgs e)
        {
            if (!isLoaded)
                return;
            Loading(true);
            int newodo = Convert.ToInt32(txtSoKmSau.Text.TrimEnd().TrimStart().Replace(",", "").Replace(".", ""));

            // The "(km)" suffix and separators are removed before parsing. A value that cannot be
            // parsed throws, since this handler has no catch.
            if (Convert.ToInt32(txtSoODODuKien_popup.Text.Trim().Replace(",", "").Replace(".", "").Replace("(km)", "")) <= newodo)
            {
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "Số ODO dự kiến trước phải lớn hơn số ODO lần tiếp";
                }
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                {
                    lbPopup_thongbao.Text = "The expected ODO number must be greater than the next ODO number";
                }
                if (!abs.Children.Contains(absPopup_thongbao))
                    abs.Children.Add(absPopup_thongbao);
                btnDongY_popup.IsEnabled = false;
                Loading(false);
                return;
            }
            btnDongY_popup.IsEnabled = true;
            Loading(false);
        }

        /// <summary>
        /// Reformats the expected-odometer text with group separators on each change. Setting Text
        /// calls this handler again, but that pass formats "12,345" to the same string, and an
        /// unchanged value raises no further change, so the cycle ends. Any text that fails to
        /// parse, including an empty box, becomes "0". The "(km)" suffix is dropped in the
        /// reformatting.
        /// </summary>
        private void txtSoODODuKien_popup_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isLoaded)
                return;
            try
            {
                txtSoODODuKien_popup.Text = Convert.ToInt32(txtSoODODuKien_popup.Text.Trim().Replace(",", "").Replace(".", "").Replace("(km)", "")).ToString("N0");
            }
            catch
            {
                txtSoODODuKien_popup.Text = "0";
            }
        }

        /// <summary>
        /// Closes the message popup and clears its label, so the next message starts from an empty
        /// label.
        /// </summary>
        private void btnDongY_popup_thongbao_Clicked(object sender, EventArgs e)
        {
            if (abs.Children.Contains(absPopup_thongbao))
                abs.Children.Remove(absPopup_thongbao);
            lbPopup_thongbao.Text = "";
        }

        /// <summary>
        /// Keeps the next date as it was when the picker gained focus in date_chuathaydoi. The
        /// previous-date picker writes to the same field, so only the picker focused last is
        /// remembered.
        /// </summary>
        private void dteThoiGianSau_Focused(object sender, FocusEventArgs e)
        {
            if (!isLoaded)
                return;
            date_chuathaydoi = dteThoiGianSau.Date;
        }

        /// <summary>
        /// Keeps the previous date as it was on focus in the same date_chuathaydoi field, replacing
        /// any value saved from the other picker.
        /// </summary>
        private void dteThoiGianTruoc_Focused(object sender, FocusEventArgs e)
        {
            if (!isLoaded)
                return;
            date_chuathaydoi = dteThoiGianTruoc.Date;
        }
    }
}
