/*
 * Drives a manual add-car form and its automatic mode, which reads vehicle data through an OBD-II
 * ELM327 adapter. Auto mode runs layData_OBDII and then file_ketnoi_xe_auto: it checks the network
 * and the server's device check, then runs numbered phases. Each phase sets the static ObdCommands
 * flags and sends them through one OBD_ELM327Manager, and the results come back through static
 * ObdRequestTask, ObdConsumTrip and AppSettings members. Values read this way are parked in hidden
 * Entry fields and reach the visible form only through bindingData, while giaTriCamBien copies the
 * form the other way. Car switching goes from layId_DoiXe to bindingData_DoiXe or bindingData_Def,
 * with iIdCurrent recording whether a switch happened.
 */
using FFImageLoading.Forms;
using myvehicles.Classes;
using myvehicles.Models;
using Plugin.Connectivity;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace myvehicles.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThemOto_ThuCongView : ContentView
    {
        // Car being switched to (0 = none), and the fuel estimate's working values.
        int iIdCurrent;
        int iSoKm;
        /// <summary>
        /// Whole months as a formatted string; TinhNhienLieuTrungBinh parses it straight back, so
        /// the fuel figure only ever uses a whole number of months.
        /// </summary>
        string iSoThangDiDuoc;
        double iNhienLieuTieuThu;

        // Values read by the auto (OBD) mode, kept aside until bindingData copies them into the
        // form; txtNhieuLieuTieuThu holds the fuel estimate; txt_ContaninerView shows the spinner.
        Entry txtTen_themtudong = new Entry();
        Entry txtBienSo_themtudong = new Entry();
        Entry txtSoTem_themtudong = new Entry();
        Entry txtSoKmDaDi_themtudong = new Entry();
        Entry txtNhieuLieuTieuThu_themtudong = new Entry();
        Entry txtSoKmTrungBinhDi1Thang_themtudong = new Entry();
        Entry txtNhieuLieuTieuThu = new Entry();
        LoadingContainerView txt_ContaninerView = new LoadingContainerView();

        public ThemOto_ThuCongView()
        {
            InitializeComponent();
            // The method is async void, so the constructor does not wait for the fuel list; the
            // rest of the setup runs while the request is still in flight.
            LayDanhSachNhienLieu();

            lbTitle.Text = "Thông tin xe 1/3";
            btnTraCuu.Text = "TỰ ĐỘNG";
            btnHuy.IsVisible = false;


            // With ads off, the banner is hidden and its grid row is also collapsed to height 0,
            // so the layout leaves no blank strip where the banner would be.
            if (AccountCurrent.MyInfo.IsGoogleAdStatus)
            {
                admob_banner.IsVisible = true;
            }
            else
            {
                admob_banner.IsVisible = false;
                row_admob_banner.Height = 0;
            }

        }
        /// <summary>
        /// Fetches the fuel list and records success in the "KT_NHIENLIEU" setting. On failure
        /// nothing is written, so any value stored earlier stays as it was.
        /// </summary>
        async void LayDanhSachNhienLieu()
        {
           
           
                bool status = await MyCommon.CodeGetDanhSachNhienLieu();
                if (status)
                {
                    SettingsPluginHelper.Instance.AddOrUpdateValue("KT_NHIENLIEU", true);
                }
                

        }
        #region đóng
        /// <summary>
        /// Copies the OBD-read values from the hidden entries into the visible form, but only while
        /// App.dem_ThemOto is 1; at any other value the form is left untouched. The button label
        /// and cancel visibility are reset to the same state the constructor sets.
        /// </summary>
        public void bindingData()
        {
            if(App.dem_ThemOto == 1)
            {
                txtTen.Text = txtTen_themtudong.Text;
                txtBienSo.Text = txtBienSo_themtudong.Text;
                txtSoTem.Text = txtSoTem_themtudong.Text;                
                txtSoKmDaDi.Text = txtSoKmDaDi_themtudong.Text;
                txtNhieuLieuTieuThu_oto.Text = txtNhieuLieuTieuThu_themtudong.Text;
                txtSoKmTrungBinhDi1Thang_oto.Text = txtSoKmTrungBinhDi1Thang_themtudong.Text;
                

                btnTraCuu.Text = "TỰ ĐỘNG";
                btnHuy.IsVisible = false;
            }
        }
        #endregion
        protected void OnAppearing()
        {
            // The ad interval check runs only for accounts whose IsChiaSe flag is false, and its
            // result is only kept in a local.
            if (!AccountCurrent.MyInfo.IsChiaSe)
            {
                bool isShowed = false;

                isShowed = AdManager.CropAdInterval();

            }
        }

        
        #region đóng
        /// <summary>
        /// MyId falls back to 0 when the setting is absent. A positive id from TimNextIdDoiXe
        /// switches to that car; zero or less falls back to the default car.
        /// </summary>
        async void layId_DoiXe()
        {
            int MyId = SettingsPluginHelper.Instance.GetValueOrDefault("MyId", 0);
            int iNextIdDoiXe = await MyCommon.TimNextIdDoiXe(MyId, App.iIdOto);
            if (iNextIdDoiXe > 0)
            {
                bindingData_DoiXe(iNextIdDoiXe);
            }
            else
            {
                bindingData_Def();

            }
        }

        #endregion
        async void bindingData_DoiXe(int iNextIdDoiXe)
        {
            // Recording the id before the awaits lets bindingData_Def see that a switch was made,
            // even if navigation is still running.
            iIdCurrent = iNextIdDoiXe;
            await AzureManager.AzureManagerInstance.ChonOto(iNextIdDoiXe);
            await App.Current.MainPage.Navigation.PopToRootAsync(true);
        }
        /// <summary>
        /// Acts only after a switch recorded in iIdCurrent. It selects App.iIdDef, returns to the
        /// root page and clears iIdCurrent, so a second call does nothing until another switch
        /// happens.
        /// </summary>
        async void bindingData_Def()
        {
            if (iIdCurrent > 0)
            {
                await AzureManager.AzureManagerInstance.ChonOto(App.iIdDef);
                await App.Current.MainPage.Navigation.PopToRootAsync(true);
                iIdCurrent = 0;
            }           
        }
        async void bindingData_OnAppearing()
        {
            var Cars = await AccountCurrent.LayDanhSachOto();
        }
        /// <summary>
        /// Has no await, so the returned task is already complete and simply carries
        /// App.item_ThemOto.Oto.
        /// </summary>
        async Task<Otos> bindingData_OnAppearing_Them()
        {
            return App.item_ThemOto.Oto;
        }
        
        /// <summary>
        /// The reverse of bindingData: saves the current form values into the hidden entries, so a
        /// later bindingData call restores them unchanged.
        /// </summary>
        async Task giaTriCamBien()
        {
            txtTen_themtudong.Text = txtTen.Text;
            txtBienSo_themtudong.Text = txtBienSo.Text;
            txtSoTem_themtudong.Text = txtSoTem.Text;
            txtSoKmDaDi_themtudong.Text = txtSoKmDaDi.Text;
            txtSoKmTrungBinhDi1Thang_themtudong.Text = txtSoKmTrungBinhDi1Thang_oto.Text;
            txtNhieuLieuTieuThu_themtudong.Text = txtNhieuLieuTieuThu_oto.Text;
        }

        #region Xe sử dụng OBD
        /// <summary>
        /// The KiemTraOBD result controls the flow. 0 connects straight away. 1 shows a notice
        /// first and then connects. Any other value means the device could not be identified: a
        /// message is shown and the spinner hidden, as it is when the phone is offline.
        /// </summary>
        protected async void layData_OBDII()
        {
            // Offline, no server call is made; the long alert is shown and the spinner is hidden.
            bool check = CrossConnectivity.Current.IsConnected;
            if (check)
            {
                int kiemtraTonTaiOBD_Kit = 0;

                // The device check is keyed by the signed-in account's MyUID, and its integer
                // result selects the branch below.
                kiemtraTonTaiOBD_Kit = await AzureManager.AzureManagerInstance.KiemTraOBD(AccountCurrent.getAccount().MyUID);
                if (kiemtraTonTaiOBD_Kit == 0)
                {
                    file_ketnoi_xe_auto();
                }
                else if (kiemtraTonTaiOBD_Kit == 1)
                {
                    await App.Current.MainPage.DisplayAlert("THỐNG BÁO", "Ứng dụng sẽ hỗ trợ kết nối để lấy dữ liệu ngay khi tìm kiếm và kết nối thiết bị tiếp xúc tiếp theo", "OK");
                    file_ketnoi_xe_auto();
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert("Có lỗi xảy ra - lỗi 1(thực hiện Tự động)! Vui lòng DisConnect và thực hiện lại! Nếu lỗi tiếp diễn vui lòng inbox Fanpage thanh toán tạm thời lỗi `không thể xác định thiết bị của bạn");
                    txt_ContaninerView.HideLoading();
                }

            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert("Điện thoại hiện tại không kết nối mạng internet - Hãy kiểm tra mạng kết nối di động - Wifi");
                txt_ContaninerView.HideLoading();
            }
        }
        protected async void file_ketnoi_xe_auto()
        {
            // Everything before the first await runs on the caller's thread. This delay makes the
            // method hand control back before the spinner and the OBD work start, and
            // AppSettings.auto stays 1 while the run is in progress.
            await Task.Delay(100);
            AppSettings.auto = 1;
            try
            {
                txt_ContaninerView.ShowLoading();
                await AccountCurrent.TestSQLKetNoiXeAuto();
                var Otos = await AccountCurrent.LayDanhSachOto();

                // One manager instance carries every phase below; each phase changes only the
                // static flags and then calls AddOBD_message and KetNoi_ObdMessage again on the
                // same object.
                var obd = new OBD_ELM327Manager();

                // The VIN phase, and the fuel and run-time phases nested in it, run only when
                // GiTinh_6ConSo_17SoMa is 0.
                if (obd.GiTinh_6ConSo_17SoMa == 0)
                {
                    #region -----giai đoạn 2-tìm elm--------
                    ObdCommands.Do_VIN = true;
                    ObdCommands.Do_Voltage = false;
                    ObdCommands.Do_TinhToanDoLit = false;

                    await obd.AddOBD_message(obd);
                    await obd.KetNoi_ObdMessage();
                    #endregion

                    // The fuel-filled and run-time phases run only when the VIN phase leaves
                    // AppSettings.CopyFaild at 1.
                    if (AppSettings.CopyFaild == 1)
                    {
                        #region -----giai đoạn 3-do nhiên liệu đổ--------
                        // The flags are static and outlive each phase, so every flag is cleared
                        // first and only Do_NhienLieuDo is enabled. Otherwise commands from the
                        // earlier phase would be sent again.
                        ObdCommands.Do_RunTime = false;
                        ObdCommands.Do_NhienLieuLaiXe = false;
                        ObdCommands.Do_Rpm = false;
                        ObdCommands.Do_Speed = false;
                        ObdCommands.Do_Online_Capacity = false;
                        ObdCommands.Do_Online_Consumption = false;
                        ObdCommands.Do_Protocol = false;
                        ObdCommands.Do_CellVol = false;
                        ObdCommands.Do_EngineHours = false;
                        ObdCommands.Do_LoadPercent = false;
                        ObdCommands.Do_Test = false;
                        ObdCommands.Do_Voltage = false;
                        ObdCommands.Do_VIN = false;
                        ObdCommands.Do_TinhToanDoLit = false;
                        ObdCommands.Do_NhienLieuDo = true;



                        await obd.AddOBD_message(obd);
                        await obd.KetNoi_ObdMessage();
                        #endregion


                        #region -----giai đoạn 5- run time--------
                        // Only two flags change here, because phase 3 has just cleared all the
                        // others.
                        ObdCommands.Do_NhienLieuDo = false;
                        ObdCommands.Do_RunTime = true;
                        await obd.AddOBD_message(obd);
                        await obd.KetNoi_ObdMessage();
                        #endregion
                                              
                    }
                }

                if (ObdRequestTask.ElmStatus == "")
                {
                    #region -----giai đoạn 4-do OK à đó--------
                    // Do_Online_Consumption is cleared and then set again further down; the last
                    // assignment wins, so it ends up enabled with the sensor set.
                    ObdCommands.Do_RunTime = false;
                    ObdCommands.Do_NhienLieuDo = false;
                    ObdCommands.Do_NhienLieuLaiXe = false;
                    ObdCommands.Do_Rpm = false;
                    ObdCommands.Do_Speed = false;
                    ObdCommands.Do_Online_Capacity = false;
                    ObdCommands.Do_Online_Consumption = false;
                    ObdCommands.Do_Protocol = false;
                    ObdCommands.Do_CellVol = false;
                    ObdCommands.Do_EngineHours = false;
                    ObdCommands.Do_LoadPercent = false;
                    ObdCommands.Do_Test = false;
                    ObdCommands.Do_Voltage = false;
                    ObdCommands.Do_VIN = false;
                    ObdCommands.Do_TinhToanDoLit = false;
                    ObdCommands.Do_Online_Consumption = true;
                    ObdCommands.Do_MaF = true;
                    ObdCommands.Do_InTakeTemp = true;
                    ObdCommands.Do_Air = true;
                    ObdCommands.Do_Ect = true;
                    ObdCommands.Do_MaF = true;
                    ObdCommands.Do_Load = true;
                    ObdCommands.Do_RemainCarTooSmall = true;
                    ObdCommands.Do_RemainCarSUV = true;
                    ObdCommands.Do_RemainCarBigLuxury = true;
                    ObdCommands.Do_TPS_Percent = true;
                    ObdCommands.Do_Intake_Manifold_Pressure = true;
                    ObdCommands.Do_Intake_Air_Temp = true;
                    ObdCommands.Do_Engine_Loa = true;
                    ObdCommands.Do_Engine_Coolant_Temp = true;
                    ObdCommands.Do_Maf_Air_Flow_Rate = true;
                    ObdCommands.Do_Throttle_Position = true;
                    ObdCommands.Do_Fuel_Type = true;

                    await obd.AddOBD_message(obd);
                    await obd.KetNoi_ObdMessage();
                    #endregion

                    #region -----giai đoạn 6-do đổ lít--------
                    // Clears every sensor flag enabled in phase 4 so that only Do_TinhToanDoLit is
                    // sent in this pass.
                    ObdCommands.Do_RunTime = false;
                    ObdCommands.Do_NhienLieuDo = false;
                    ObdCommands.Do_NhienLieuLaiXe = false;
                    ObdCommands.Do_Rpm = false;
                    ObdCommands.Do_Speed = false;
                    ObdCommands.Do_Online_Capacity = false;
                    ObdCommands.Do_Protocol = false;
                    ObdCommands.Do_CellVol = false;
                    ObdCommands.Do_EngineHours = false;
                    ObdCommands.Do_LoadPercent = false;
                    ObdCommands.Do_Test = false;
                    ObdCommands.Do_Voltage = false;
                    ObdCommands.Do_VIN = false;
                    ObdCommands.Do_Online_Consumption = false;
                    ObdCommands.Do_MaF = false;
                    ObdCommands.Do_InTakeTemp = false;
                    ObdCommands.Do_Air = false;
                    ObdCommands.Do_Ect = false;
                    ObdCommands.Do_MaF = false;
                    ObdCommands.Do_Load = false;
                    ObdCommands.Do_RemainCarTooSmall = false;
                    ObdCommands.Do_RemainCarSUV = false;
                    ObdCommands.Do_RemainCarBigLuxury = false;
                    ObdCommands.Do_TPS_Percent = false;
                    ObdCommands.Do_Intake_Manifold_Pressure = false;
                    ObdCommands.Do_Intake_Air_Temp = false;
                    ObdCommands.Do_Engine_Loa = false;
                    ObdCommands.Do_Engine_Coolant_Temp = false;
                    ObdCommands.Do_Maf_Air_Flow_Rate = false;
                    ObdCommands.Do_Throttle_Position = false;
                    ObdCommands.Do_Fuel_Type = false;
                    ObdCommands.Do_TinhToanDoLit = true;


                    await obd.AddOBD_message(obd);
                    await obd.KetNoi_ObdMessage();
                    #endregion
                }




                // The voltage is kept in AppSettings.sMap only when it rounds above zero at two
                // decimals, so a reading such as 0.004 leaves sMap unchanged.
                if (Math.Round(ObdRequestTask.ObdVoltage, 2) > 0)
                {
                    AppSettings.sMap = Math.Round(ObdRequestTask.ObdVoltage, 2);
                }
                if (AppSettings.CopyFaild == 2)
                {
                    DependencyService.Get<IMessage>().LongAlert("SỐ KM SẼ CẬP NHẬT SAU ~30s NẾU CHO XE CHẠY, HOẶC MUỐN CẬP NHẬT NGAY XIN HÃY TK CÀ SAU ~1p");
                }

                if (AppSettings.CopyFaild == 2)
                {
                    // Sends the estimate held before the next assignment replaces it with the trip
                    // distance, and uses the first car in the list. Setting CopyFaild to 3 stops
                    // both CopyFaild == 2 blocks from running again, and sMap returns to 0.
                    await AzureManager.AzureManagerInstance.updateOtos(AppSettings.USER.MyUID, Otos[0].IdOto, txtNhieuLieuTieuThu.Text, txtSoKmDaDi.Text);
                    AppSettings.CopyFaild = 3;
                    AppSettings.sMap = 0;
                }
                AppSettings.auto = 0;
                txtNhieuLieuTieuThu.Text = ObdConsumTrip.Dist;

                txt_ContaninerView.HideLoading();
                var BienSoXe_VIN = Math.Round(ObdRequestTask.ObdVoltage, 2);
                // sMap must be between 10 and 20. After the upload above it is 0, so in that case
                // the value is not stored; for example, a reading of 12.5 is stored only when no
                // upload took place.
                if (BienSoXe_VIN > 0 && AppSettings.sMap >= 10 && AppSettings.sMap <= 20)
                {
                    AppSettings.BienSoXe_VIN = BienSoXe_VIN;
                }

                // The three VIN parts fill the hidden name, plate and stamp entries; the user sees
                // them only once bindingData runs.
                txtTen_themtudong.Text = ObdRequestTask.ObdVIN_1;
                txtBienSo_themtudong.Text = ObdRequestTask.ObdVIN_2;
                txtSoTem_themtudong.Text = ObdRequestTask.ObdVIN_3;
                txtNhieuLieuTieuThu_themtudong.Text = txtNhieuLieuTieuThu.Text;
                txtSoKmDaDi_themtudong.Text = txtSoKmDaDi.Text;
                txtSoKmTrungBinhDi1Thang_themtudong.Text = txtSoKmTrungBinhDi1Thang_oto.Text;
            }
            catch (Exception Ex)
            {
                // On any failure the adapter socket is disposed and the connection-check counter
                // is reset before the alert, so the next attempt starts from zero; the spinner is
                // hidden as well.
                ObdRequestTask.mmInSocket.Dispose();
                AppSettings.SOKIEMTRA_KETNOIXE = 0;
                DependencyService.Get<IMessage>().LongAlert1("THÔNG BÁO", "Bạn vui lòng kiểm tra lại thiết bị - Chưa xác nhận kết nối thành công, nếu vẫn không lỗi tiếp diễn Bạn vui lòng inbox Fanpage tôi DisConnect và bật lại thiết bị tiếp xúc sau đó thử lại! 2s xem status online nếu bị, vui lòng đưa ra ngoài trời", "ĐÓNG");
                txt_ContaninerView.HideLoading();
            }

        }
        #endregion
        

        #region thiết bị và xe không phải tiếp xúc OBD
        /// <summary>
        /// Only with icheck equal to 1 are the four GPS, policy and reconnection flags reset to 0;
        /// any other value leaves them as they were.
        /// </summary>
        async void txt_ortomngungkichhoatBluetooth(int icheck)
        {

            bool check = CrossConnectivity.Current.IsConnected;
            if (check)
            {
                if (icheck == 1)
                {
                    AppSettings.Policy_ManHinhGPS = 0;
                    AppSettings.Learn_5_manhinhGPS = 0;
                    AppSettings.SET_CONNECTED_AGAIN = 0;
                    AppSettings.ACCEPT_DISCONNETION_STATUS = 0;

                }
                var tableSetting = App.SettingM.GetSetting();

                // With a stored MyId, DU_LIEU_KHOI_TAO is 0 while the reconnect and page pop run
                // and is set back to 1 afterwards; without one, the page is popped straight away.
                if (tableSetting.MyId > 0)
                {
                    AppSettings.DU_LIEU_KHOI_TAO = 0;
                    await Task.Delay(100);
                    await AccountCurrent.TestSQLKetNoiXeAuto();
                    await Navigation.PopAsync();
                    
                    AppSettings.DU_LIEU_KHOI_TAO = 1;
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }
            else
            {
                // Offline, the page stays open and only the alert is shown.
                DependencyService.Get<IMessage>().LongAlert("Bạn chưa kết nối mạng");
            }

        }
        
        #endregion

        /// <summary>
        /// Fuel equals whole months times km per month divided by 100 times 5. For "12300 km" at
        /// 1000 km a month, 12.3 formats to "12", giving 12 × 1000 / 100 × 5 = 600, shown as
        /// "600.00".
        /// </summary>
        void TinhNhienLieuTrungBinh()
        {
            // The form is cleared only when both fields are empty; otherwise the calculation
            // branch runs.
            if(txtSoKmDaDi.Text == "" && txtSoKmTrungBinhDi1Thang_oto.Text == "")
            {
                txtNhieuLieuTieuThu.Text = "";
            }
            else
            {
                // Only the " km" suffix is removed before conversion, so the rest of the text must
                // be a plain integer.
                iSoKm = Convert.ToInt32(txtSoKmDaDi.Text.Replace(" km", ""));
                iSoThangDiDuoc = (iSoKm / Convert.ToDouble(txtSoKmTrungBinhDi1Thang_oto.Text)).ToString("#,0", CultureInfo.InvariantCulture);
                iNhienLieuTieuThu = (Int32.Parse(iSoThangDiDuoc) * Convert.ToDouble(txtSoKmTrungBinhDi1Thang_oto.Text) / 100) * 5;
                // A positive result fills both the hidden entry and the form field, while zero or
                // less puts "0" in the hidden entry and leaves the form field empty.
                if (iNhienLieuTieuThu > 0)
                {
                    txtNhieuLieuTieuThu.Text = "" + iNhienLieuTieuThu.ToString("#,0.00", CultureInfo.InvariantCulture);
                    txtNhieuLieuTieuThu_oto.Text = "" + iNhienLieuTieuThu.ToString("#,0.00", CultureInfo.InvariantCulture);
                }
                else
                {
                    txtNhieuLieuTieuThu.Text = "0";
                    txtNhieuLieuTieuThu_oto.Text = "";
                }
            }
        }
    }
}
