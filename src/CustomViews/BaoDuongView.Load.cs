/*
 * Fills a maintenance-record view from a chain of keyed requests to App.ThinManager, each
 * answering with a JSON table in the item's name. The chain runs as vehicle summary, then
 * odometer, then, for vehicle types other than 1, a lookup by plate and another field. After that
 * it builds either an empty form when the record id is 0 or a form filled from the stored record
 * and its maintenance type. Every request follows one pattern: a null Id counts as a failed fetch,
 * it is retried once, and a second failure shows the connection-lost view and stops the load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using myvehicles.Classes;
using myvehicles.Models;
using myvehicles.StaticClasses;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace myvehicles.CustomViews
{
    public partial class BaoDuongView : ContentView
    {
        /// <summary>
        /// Only reorders the arguments for ViewLoad.
        /// </summary>
        public Task LoadAsync(string str, SqlInt32 id_user) => ViewLoad(id_user, str);

		async Task ViewLoad(SqlInt32 id_user, string str)
		{
            // Taking the overlays out of abs means every load, including a repeated one, starts
            // with no popup or combobox showing.
            abs.Children.Remove(absPopup_thongbao);
            abs.Children.Remove(gridCombobox);
            abs.Children.Remove(grid_matketnoi);
            abs.Children.Remove(absPopup);

            imgBanTay.IsVisible = false;
			imgBanTay2.IsVisible = false;

            this.id_user = id_user;
			// Cleared for the whole load and set again only at its two normal ends, so any early
			// return through Load_MatKetNoi leaves it false.
			isLoaded = false;
			// str must hold two integers split by ';', for example "25;7" gives id_baoDuong 25 and
			// id_phuongtien 7. A missing second part throws IndexOutOfRangeException and a
			// non-number throws FormatException.
			id_baoDuong = Convert.ToInt32(str.Split(';')[0]);
			id_phuongtien = Convert.ToInt32(str.Split(';')[1]);

			// Resets borders and text colours that may have changed earlier, so a reload always
			// starts from the neutral look.
			vienThoiGianTruoc.BorderColor = Color.FromHex("#bbbbbb");
			vienThoiGianSau.BorderColor = Color.FromHex("#bbbbbb");
			dteThoiGianTruoc.TextColor = Color.Black;
			dteThoiGianSau.TextColor = Color.Black;

			vienSoKmTruoc.BorderColor = Color.FromHex("#bbbbbb");
			vienSoKmSau.BorderColor = Color.FromHex("#bbbbbb");
			txtSoKmTruoc.TextColor = Color.Black;
			txtSoKmSau.TextColor = Color.Black;
			
			lbLoaiTin.TextColor = Color.Gray;

			// Only "TiengViet" and "TiengAnh" are handled, ignoring case. Any other setting leaves
			// these labels and ngonNgu as they were.
			if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
			{
				lbPopup1.Text = "Bạn muốn hoàn thành: ";
                lbPopup2.Text = ". Thời gian (dự kiến) và số ODO(km) của lần tiếp theo sẽ là:";
                btnHoanThanh.Text = "KẾT THÚC";
                btnSuaDoi.Text = "CẬP NHẬT";
                btnTaoMoi.Text = "TẠO MỚI";
                btnHuy_popup.Text = "Hủy bỏ";
                btnDongY_popup.Text = "Đồng ý";
				btnDongY_popup_thongbao.Text = "Đồng ý";

                lbSoKmTB.Text = " Số km trung bình/1 tháng   ";

                lbLoaiTin.Text = "Loại bảo dưỡng";
                lbThoiGianTruoc.Text = "Thời gian:";
                lbTieuDeLanTruoc.Text = " Lần trước (đã thực hiện)  "; 
                lbTieuDeLanSau.Text = " Lần tiếp (dự kiến)  "; 

                lbSoKmTruoc.Text = "Chỉ số ODO(km):";
                lbThoiGianSau.Text = "Thời gian:";
                lbSoKmSau.Text = "Chỉ số ODO(km):";

				lbTitle_combobox.Text = "Chọn loại bảo dưỡng";
				ngonNgu = "_vi";

                lbGhiChu.Text = "Lưu ý: Thông số lần tiếp chỉ mang tính chất tham khảo của hãng đưa ra. Bạn có thể cập nhật tuỳ theo thực tế phương tiện của bạn!";
            }
			else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
			{
				lbPopup1.Text = "You want to complete: ";
                lbPopup2.Text = ". Time (expected) and ODO (km) of next will be:";
                btnHoanThanh.Text = "FINISH";
                btnSuaDoi.Text = "UPDATE";
                btnTaoMoi.Text = "CREATE";
                btnHuy_popup.Text = "Cancel";
                btnDongY_popup.Text = "Yes";
				btnDongY_popup_thongbao.Text = "Yes";

                lbSoKmTB.Text = " Average number of km/1 month   ";

                lbLoaiTin.Text = "Category";
                lbThoiGianTruoc.Text = "Date:";
                lbTieuDeLanTruoc.Text = " Previous   "; 
                lbSoKmTruoc.Text = "ODO(km):";

                lbTieuDeLanSau.Text = " Next   "; 
                lbThoiGianSau.Text = "Date:";
                lbSoKmSau.Text = "ODO(km):";

				lbTitle_combobox.Text = "Choose a the maintenance";
				ngonNgu = "_en";

                lbGhiChu.Text = "Note: The next parameter is for reference only. You can update it according to your actual vehicle!";
			}

			// Both values read from dt below come from Rows[0], so an empty table throws rather
			// than showing blanks.
			ThinItem thinitem = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);
			if (thinitem.Id == null)
			{
                if(Device.RuntimePlatform == Device.iOS)
		        {
			        var networkAccess = Connectivity.NetworkAccess;
		        }
                thinitem = await App.ThinManager.GetDataAsync("11❖" + id_phuongtien);

                if(thinitem.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
			}
			DataTable dt;
			dt = JsonConvert.DeserializeObject<DataTable>(thinitem.name);

			_sokmtb = Convert.ToInt32(dt.Rows[0]["sokmtrungbinh1thang"].ToString());

			if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
			{
				// N0 groups thousands in the current culture, so 1500 shows as "1,500(km/1 month)"
				// under an English culture.
				txtSoKmTB.Text = _sokmtb.ToString("N0") + "(km/1 tháng)";
			}
			else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
			{
				txtSoKmTB.Text = _sokmtb.ToString("N0") + "(km/1 month)";
			}

			thinitem = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);
			if (thinitem.Id == null)
			{
                if(Device.RuntimePlatform == Device.iOS)
		        {
			        var networkAccess = Connectivity.NetworkAccess;
		        }
                thinitem = await App.ThinManager.GetDataAsync("10❖" + id_phuongtien);

                if(thinitem.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
			}
			DataTable dt_phuongtien;
			dt_phuongtien = JsonConvert.DeserializeObject<DataTable>(thinitem.name);
			// _know comes from a separate request and holds the vehicle's current km, shown in
			// lbSokm.
			_know = Convert.ToInt32(dt_phuongtien.Rows[0]["sokm"].ToString());

			lbSokm.Text = _know.ToString("N0") + "(km)";

			lbBienSo.Text = dt.Rows[0]["bienso"].ToString();
			// Type 1 takes its name from the summary row. Other types ask for a second lookup
			// keyed by plate and sotemkiemdinh.
			if (Convert.ToInt32(dt.Rows[0]["id_loaiphuongtien"].ToString()) == 1)
			{
				lbTenXe.Text = dt.Rows[0]["ten"].ToString();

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
                thinitem = await App.ThinManager.GetDataAsync("13❖" + dt.Rows[0]["bienso"].ToString() + "❖" + dt.Rows[0]["sotemkiemdinh"].ToString());
		        if(thinitem.Id == null)
		        {
                    if(Device.RuntimePlatform == Device.iOS)
		            {
			            var networkAccess = Connectivity.NetworkAccess;
		            }
			        thinitem = await App.ThinManager.GetDataAsync("13❖" + dt.Rows[0]["bienso"].ToString() + "❖" + dt.Rows[0]["sotemkiemdinh"].ToString());
		            
			        if(thinitem.Id == null)
                    {
                        Load_MatKetNoi();
                        return;
                    }
		        }
                DataTable dt_sotemkiemdinh;
		        dt_sotemkiemdinh = JsonConvert.DeserializeObject<DataTable>(thinitem.name);

		        // An empty lookup result is not an error: it falls back to the summary row's name
		        // and a fixed car label.
		        if (dt_sotemkiemdinh.Rows.Count > 0)
				{
                    lbLoaiXe.Text = dt_sotemkiemdinh.Rows[0]["tenLoaiXe"].ToString();
			        lbTenXe.Text = dt_sotemkiemdinh.Rows[0]["nhanhieu"].ToString();
				}
				else
				{
					lbTenXe.Text = dt.Rows[0]["ten"].ToString();
					if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
					{
						lbLoaiXe.Text = "Ô tô";
					}
					else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
					{
						lbLoaiXe.Text = "Car";
					}
				}
			}

			// A record id of 0 means a new record: trangThai 1, only the create button, and no
			// type chosen yet.
			if (id_baoDuong == 0)
			{
				trangThai = 1;
				btnHoanThanh.IsVisible = false;
				btnSuaDoi.IsVisible = false;
				btnTaoMoi.IsVisible = true;

				if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
				{
					lbTitle.Text = "Tạo mới bảo trì, bảo dưỡng";
				}
				else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
				{
					lbTitle.Text = "Create new maintenance";
				}
				
				id_loaibaoduong = 0;
                isDcChonLoaiBaoDuong = true;

                // Thời gian bảo dưỡng lần trước thì lấy ngày 1 của tháng hiện tại đến ngày cuối cùng của tháng hiện tại
                DateTime now = DateTime.Now;
                // The default range covers the whole current month, for example the 1st to the
                // 30th in a 30-day month. DaysInMonth also handles leap-year February.
                var tgtruoc = new DateTime(now.Year, now.Month, 1);
				var tgsau = new DateTime(now.Year, now.Month, DateTime.DaysInMonth(now.Year, now.Month));

				dteThoiGianTruoc.Date = tgtruoc;
				dteThoiGianSau.Date = tgsau;

				txtSoKmTruoc.Text = "0";
				txtSoKmSau.Text = "0";

                // This path returns before the Dispose calls below, so those two tables are only
                // disposed on the edit path.
                isLoaded = true;

				return;
			}

			// Both tables are already fully read at this point, because the edit path needs only
			// the record and its type.
			dt_phuongtien.Dispose();
			dt.Dispose();

			// trangThai 2 marks edit mode for an existing record.
			trangThai = 2;
			btnSuaDoi.IsVisible = false;
			btnHoanThanh.IsVisible = true;
			isSuaChua_KetThuc = false;

			thinitem = await App.ThinManager.GetDataAsync("14❖" + id_baoDuong);
			if (thinitem.Id == null)
			{
                if(Device.RuntimePlatform == Device.iOS)
		        {
			        var networkAccess = Connectivity.NetworkAccess;
		        }
                thinitem = await App.ThinManager.GetDataAsync("14❖" + id_baoDuong);

                if(thinitem.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
			}
			DataTable dt_baoduong;
			dt_baoduong = JsonConvert.DeserializeObject<DataTable>(thinitem.name);
			// A failure anywhere in the block, such as an empty table or an unparsable date, lands
			// in the catch. The catch lets the user pick a type again, but fields already set
			// before the failure keep their values.
			try
			{
				id_loaibaoduong = Convert.ToInt32(dt_baoduong.Rows[0]["id_loaibaoduong"].ToString());
				dteThoiGianTruoc.Date = Convert.ToDateTime(dt_baoduong.Rows[0]["thoigianbatdau"].ToString());
				dteThoiGianSau.Date = Convert.ToDateTime(dt_baoduong.Rows[0]["thoigianketthuc"].ToString());
				// Stored km values are shown with group separators, so 12000 appears as "12,000"
				// under an English culture.
				txtSoKmTruoc.Text = Convert.ToInt32(dt_baoduong.Rows[0]["sokm_batdau"].ToString()).ToString("N0");
				txtSoKmSau.Text = Convert.ToInt32(dt_baoduong.Rows[0]["sokm_ketthuc"].ToString()).ToString("N0");

				if (isSuaChua_KetThuc)
				{
					btnSuaDoi.IsVisible = true;
				}
				else
				{
					btnHoanThanh.IsVisible = true;
				}
				btnTaoMoi.IsVisible = false;

				// The type id is passed as the record's raw column text. The reply then replaces
				// dt_baoduong, so the record's own columns can't be read after this.
				thinitem = await App.ThinManager.GetDataAsync("15❖" + dt_baoduong.Rows[0]["id_loaibaoduong"].ToString());
				if (thinitem.Id == null)
				{
                    if(Device.RuntimePlatform == Device.iOS)
		            {
			            var networkAccess = Connectivity.NetworkAccess;
		            }
                    thinitem = await App.ThinManager.GetDataAsync("15❖" + dt_baoduong.Rows[0]["id_loaibaoduong"].ToString());

                    if(thinitem.Id == null)
		            {
				        Load_MatKetNoi();
				        return;
			        }
                }
				dt_baoduong = JsonConvert.DeserializeObject<DataTable>(thinitem.name);
				lbLoaiTin.TextColor = Color.Black;

				// Only "_en" picks the English name; any other ngonNgu value uses ten_vi. For
				// example, sokm_kyhan 5000 gives "name(5,000km)".
				if (ngonNgu == "_en")
				{
					lbLoaiTin.Text = dt_baoduong.Rows[0]["ten_en"].ToString() + "(" + Convert.ToInt32(dt_baoduong.Rows[0]["sokm_kyhan"].ToString()).ToString("N0") + "km)";
				}
				else
				{
					lbLoaiTin.Text = dt_baoduong.Rows[0]["ten_vi"].ToString() + "(" + Convert.ToInt32(dt_baoduong.Rows[0]["sokm_kyhan"].ToString()).ToString("N0") + "km)";
				}

				if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
				{
					lbTitle.Text = "Cập nhật bảo trì, bảo dưỡng";
				}
				else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
				{
					lbTitle.Text = "Update new maintenance";
				}
				// A type loaded from the record is fixed, while the create and catch paths leave
				// the choice open.
				isDcChonLoaiBaoDuong = false;
			}
			catch
			{
				// Resetting to 0 here matches the create path, so the form behaves as if no type
				// was set.
				id_loaibaoduong = 0;
                isDcChonLoaiBaoDuong = true;
			}

            isLoaded = true;
		}

        /// <summary>
        /// Being async void, no caller can await it or see its exceptions; a parse failure surfaces
        /// on the synchronization context instead.
        /// </summary>
        async void DisableNotify()
        {
            ThinItem thinitem = await App.ThinManager.GetDataAsync("26❖" + 1);
            if(thinitem.Id == null)
            {
                if(Device.RuntimePlatform == Device.iOS)
                {
                    var networkAccess = Connectivity.NetworkAccess;
                }
				thinitem = await App.ThinManager.GetDataAsync("26❖" + 1);
				
                if(thinitem.Id == null)
                {
                    Load_MatKetNoi();
                    return;
                }
            }
            DataTable dt;
            dt = JsonConvert.DeserializeObject<DataTable>(thinitem.name);

            // The int converts to SqlInt32 and the comparison yields a SqlBoolean. If id_user is
            // Null, the result is Null and the branch is skipped.
            if(Convert.ToInt32(dt.Rows[0]["id_user"].ToString()) == id_user)
            {
                // Sent only when the returned row's id_user matches the current user, and its
                // reply is not read.
                thinitem = await App.ThinManager.GetDataAsync("27❖" + 1);    
            }

            dt.Dispose();
        }
    }
}
