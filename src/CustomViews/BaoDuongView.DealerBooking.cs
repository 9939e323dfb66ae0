/*
 * Builds in code a maintenance-scheduling view for one vehicle described by a RegisterDataModel,
 * and sends booking and previous-maintenance records to a dealer service. The constructor lays out
 * the controls, copies the vehicle fields into the header and sets every km entry to "0".
 * CheckLoading swaps the content for a loading overlay and back. CheckApiBaoDuong and
 * ApiSuaThongTinXeBaoDuong each serialize a LichSuBaoDuongModel to JSON, pass it through
 * HttpMessageService.CallEncryptData, send it with RegisterFunctionCall.AppGetJsonDataFromApi,
 * unwrap the reply with HttpMessage and act on its error_code. The km checks compare the entries
 * with the current odometer and the threshold field. LoadLuuTruSoKmThongTin records the entered
 * values in arrTam, which CheckValidateData requires before it accepts the "Lửng" type.
 */
using FFImageLoading.Forms;
using myvehicles.Classes;
using myvehicles.Model;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace myvehicles.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaoDuongView : ContentView
    {
        /// <summary>
        /// Vehicle data from the constructor. It supplies the header texts, domain_host for the
        /// reachability check, realodo for the km checks and most fields of the update record.
        /// </summary>
        RegisterDataModel _registerDataModel;
        /// <summary>
        /// Sends the encrypted payloads; both API methods call its AppGetJsonDataFromApi with a
        /// function code.
        /// </summary>
        RegisterFunctionCall _reFunctionCall;
        ServiceErrorLoginModel _errorLogin;
        /// <summary>
        /// Key name passed to CallEncryptData with every payload sent from here.
        /// </summary>
        private const string RSAPARAMS = "RSAParams";
        /// <summary>
        /// All four start at 0, though only threshold is set explicitly. Both km checks fail when
        /// their difference exceeds threshold, so at 0 any positive difference fails.
        /// </summary>
        decimal khoang_cach, khoang_cach_lan_truoc, khoang_cach_lan_sau, threshold = 0;
        string cookies;
        /// <summary>
        /// Comma-joined km and date values written by LoadLuuTruSoKmThongTin; CheckValidateData
        /// only tests whether it is empty.
        /// </summary>
        string arrTam;
        /// <summary>
        /// Selected maintenance type, empty until set. CheckValidateData and LoadLuuTruSoKmThongTin
        /// compare it with "Lửng", and the booking record sends it as tendung.
        /// </summary>
        string tendung = "";
        /// <summary>
        /// The two choices DisplayCombobox puts in the type list.
        /// </summary>
        string[] arrLoaiBaoDuong = new string[]
        {
            "Tất cả",
            "Lửng",
        };
        /// <summary>
        /// InitializeComponent must run first, because SetObjectData and the lines below write to
        /// controls it creates. CheckLoading(false) gives the top and bottom rows their 70/40
        /// heights on Android or 90/50 elsewhere; until then they keep the default row height.
        /// </summary>
        public BaoDuongView(RegisterDataModel registerDataModel, RegisterFunctionCall reFunctionCall, ServiceErrorLoginModel errorLogin)
        {
            InitializeComponent();
            SetObjectData(registerDataModel, reFunctionCall, errorLogin);
            lbGhiChu.Text = "Chú ý: Giá trị không bé hơn 200 ";
            CheckLoading(false);

            if (imgBanTay != null)
            {
                imgBanTay.IsVisible = true;
            }

            if (imgBanTay2 != null)
            {
                imgBanTay2.IsVisible = true;
            }

            if (txtSoKmTB != null)
            {
                // Focus turns the digit-only filter on, and unfocus turns it off and reformats the
                // number. The two handlers depend on the order in which they attach and detach it.
                txtSoKmTB.Focused += TxtSoKmTB_Focused;
                txtSoKmTB.Unfocused += TxtSoKmTB_Unfocused;
            }
        }

        static void OnThongBaoConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            if (!e.IsConnected)
            {
                return;
            }
        }

        /// <summary>
        /// Each call adds another ConnectivityChanged subscription, and RemoveEventThongBaoConnect
        /// removes one per call, so the two must be called in pairs. When offline, both this branch
        /// and BaoKetNoi show the no-connection panel. When online, the panel is hidden and
        /// data_myvehicle is enabled again.
        /// </summary>
        async void CheckConnect()
        {
            try
            {
                if (!CrossConnectivity.IsSupported)
                {
                    return;
                }

                CrossConnectivity.Current.ConnectivityChanged += OnThongBaoConnectivityChanged;

                var isConnect = await CheckConnectionService();

                if (!isConnect)
                {
                    if (grid_matketnoi != null)
                    {
                        grid_matketnoi.IsVisible = true;
                        data_myvehicle.IsEnabled = false;
                        AnHienMenu();
                    }

                    BaoKetNoi();
                    return;
                }
                else
                {
                    if (grid_matketnoi != null)
                    {
                        grid_matketnoi.IsVisible = false;
                        data_myvehicle.IsEnabled = true;
                        AnHienMenu();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message and stack trace go to the LogService dependency; the user
                // sees nothing.
                DependencyService.Get<LogService>().CreateLog(ex.Message, ex.StackTrace);
            }
        }

        void RemoveEventThongBaoConnect()
        {
            try
            {
                if (!CrossConnectivity.IsSupported)
                {
                    return;
                }

                CrossConnectivity.Current.ConnectivityChanged -= OnThongBaoConnectivityChanged;
            }
            catch (Exception ex)
            {
                DependencyService.Get<LogService>().CreateLog(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs once from the constructor, after InitializeComponent. All km entries and the popup
        /// ODO entry start as "0". CheckValidateData rejects a txtSoKmTB of "0", and
        /// CheckGiaTriSoKmBaoDuong replaces a previous km of "0" with the odometer.
        /// </summary>
        void SetObjectData(RegisterDataModel registerDataModel, RegisterFunctionCall reFunctionCall, ServiceErrorLoginModel errorLogin)
        {
            _registerDataModel = registerDataModel;
            _reFunctionCall = reFunctionCall;
            _errorLogin = errorLogin;
            // lbTenXe takes ten_dong_xe and lbLoaiXe takes ten_hang_xe; LoadBaoDuongLungTruoc can
            // later overwrite lbLoaiXe and lbBienSo.
            lbTenXe.Text = registerDataModel.ten_dong_xe;
            lbLoaiXe.Text = registerDataModel.ten_hang_xe;
            lbBienSo.Text = registerDataModel.bien_so;
            txtSoKmTB.Completed += TxtSoKmTB_Completed;
            txtSoKmTruoc.TextChanged += txtSoKmTruoc_TextChanged;

            txtSoKmSau.Text = "0";
            txtSoKmTruoc.Text = "0";
            txtSoKmTB.Text = "0";
            txtSoODODuKien_popup.Text = "0";

            // Contains is checked first, so a missing key leaves cookies null instead of the empty
            // default.
            if(CrossSettings.Current.Contains(Constant.CookieUser))
            {
                cookies = CrossSettings.Current.GetValueOrDefault(Constant.CookieUser, "");
            }

        }
        /// <summary>
        /// Only the base behaviour. ControlData is not called here: it turns the loading overlay on
        /// and collapses the top and bottom rows (the create, finish and update buttons).
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
        }

        /// <summary>
        /// LoadData has no await of its own, so this completes synchronously once the loading
        /// overlay is shown.
        /// </summary>
        async Task ControlData()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            CheckLoading(true);
        }

        public void AnHienMenu()
        {
            return;
        }

        /// <summary>
        /// Hides the scrolling content and shows the no-connection panel. That panel is the last
        /// child of abs, so it covers every other layer; its retry button is wired to
        /// BtnThuLaiKetNoi_Clicked.
        /// </summary>
        void BaoKetNoi()
        {
            if (!(scrollview_id is null))
            {
                scrollview_id.IsVisible = false;
            }

            if (!(grid_matketnoi is null))
            {
                grid_matketnoi.IsVisible = true;
            }
        }

        /// <summary>
        /// Awaits the reachability check, up to the 90000 ms (90 s) timeout, without blocking the
        /// calling thread. Any exception, including a faulted task, returns false, so callers see
        /// errors and offline the same way.
        /// </summary>
        async Task<bool> CheckConnectionService()
        {
            try
            {
                var taskCheckConnection = Task.Run(async () => await CrossConnectivity.Current.IsRemoteReachable(string.Format("http://{0}", _registerDataModel.domain_host), 90000));
                bool _checkConnection = await taskCheckConnection;
                return _checkConnection;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// true hides the content and header label, shows and runs the spinner, and collapses the
        /// top and bottom rows to 0. false reverses this and sets the rows to 70 and 40 on Android
        /// or 90 and 50 elsewhere. A control that is null is skipped.
        /// </summary>
        void CheckLoading(bool res)
        {
            if (!(scrollview_id is null))
            {
                scrollview_id.IsVisible = !res;
            }

            if (!(lbThongTinXe is null))
            {
                lbThongTinXe.IsVisible = !res;
            }

            if (!(grid_loading is null))
            {
                grid_loading.IsVisible = res;
            }

            if (!(imgLoading is null))
            {
                imgLoading.IsVisible = res;
                if (res)
                {
                    imgLoading.IsRunning = true;
                }
                else
                {
                    imgLoading.IsRunning = false;
                }
            }

            if (!(row_trencung is null))
            {
                row_trencung.Height = res ? new GridLength(0, GridUnitType.Absolute) : (Device.RuntimePlatform == Device.Android ? new GridLength(70, GridUnitType.Absolute) : new GridLength(90, GridUnitType.Absolute));
            }

            if (!(row_duoicung is null))
            {
                row_duoicung.Height = res ? new GridLength(0, GridUnitType.Absolute) : (Device.RuntimePlatform == Device.Android ? new GridLength(40, GridUnitType.Absolute) : new GridLength(50, GridUnitType.Absolute));
            }
        }

        /// <summary>
        /// Only with isDisplay true does it run the second animation and refill the list. With
        /// false, the grid is made visible and animated but the list is left as it was.
        /// </summary>
        private async Task DisplayCombobox(bool isDisplay)
        {
            // Title Popup data
            lbTitle_combobox.Text = "Chọn loại bảo dưỡng";

            // Visible Popup Type chose
            gridCombobox.IsVisible = true;
            // chờ 100 ms
            await Task.Delay(100);
            // Animation popup hiển thị từ dưới lên
            await gridCombobox.TranslationYTo(0, gridCombobox.Height, 100, Easing.CubicInOut);
            if (isDisplay)
            {
                // Height.Value is the row's number whatever its unit; for the default star row of
                // row_gridCombobox that value is 1.
                await gridCombobox.TranslationYTo(row_gridCombobox.Height.Value, row_gridCombobox.Height.Value, 100, Easing.CubicOut);

                // hiển thị ListView chọn loại bảo dưỡng
                if (lst_combobox is null)
                {
                    return;
                }

                // ToList builds a new list on each call, so the ListView gets a fresh ItemsSource
                // every time.
                lst_combobox.ItemsSource = arrLoaiBaoDuong.ToList();
            }
        }

        /// <summary>
        /// Gate for a booking. The "Lửng" type needs arrTam, which only LoadLuuTruSoKmThongTin
        /// fills, so the km values must be recorded first. A txtSoKmTB of "0" or null fails with no
        /// alert. The alert is not awaited, so false returns at once.
        /// </summary>
        bool CheckValidateData()
        {


            if (tendung == "Lửng" && String.IsNullOrEmpty(arrTam))
            {
                DisplayAlert("Thông báo", "You have not decided to measure with us before? It has been saved at the cycle before.", "Đồng ý");
                return false;
            }



            if (txtSoKmTB.Text == "0" || txtSoKmTB.Text == null)
            {
                return false;
            }



            return true;
        }

        /// <summary>
        /// Routes by action code: 1 books through the popup, 2 checks connectivity and leaves, and
        /// 3 saves the previous maintenance and leaves. Any other value does nothing.
        /// </summary>
        async Task DangKyBaoDuong(int sender)
        {
            switch (sender)
            {
                case 1:
                    // popUponOff_object returns false only when absPopup is null. So the booking
                    // runs right after the popup is shown, using whatever its fields hold at that
                    // moment.
                    if (popUponOff_object(absPopup, true))
                    {
                        await CheckApiBaoDuong();
                    }

                    break;

                case 2:
                    try
                    {
                        var isConnect = await CheckConnectionService();
                        if (isConnect)
                        {
                            await DisplayAlert("Thông báo", "Cảm ơn bạn đã sử dụng dịch vụ của Đại lý", "Đồng ý");
                            await Navigation.PopAsync(false);
                        }
                        else
                        {
                            await DisplayAlert("Thông báo", "Không có kết nối mạng vui lòng kiểm tra lại", "Đồng ý");
                            BaoKetNoi();
                        }
                    }
                    catch (Exception ex)
                    {
                        DependencyService.Get<LogService>().CreateLog(ex.Message, ex.StackTrace);
                    }

                    break;

                case 3:
                    try
                    {
                        // The page is popped whenever the save returns without an exception,
                        // including when it stopped at one of its own alerts. An exception from
                        // it, such as an int.Parse failure, is logged here and the page stays
                        // open.
                        await ApiSuaThongTinXeBaoDuong();
                        await Navigation.PopAsync(false);
                        break;
                    }
                    catch (Exception ex)
                    {
                        DependencyService.Get<LogService>().CreateLog(ex.Message, ex.StackTrace);
                        return;
                    }

                default:
                    break;
            }
        }

        #region Popup Api
        /// <summary>
        /// Books maintenance at the dealer. It validates the popup ODO, moves an early date
        /// forward, checks reachability and asks for confirmation, then sends the record under
        /// function code IOTDXBD. Declining does nothing; the loading overlay is only turned on
        /// after the user accepts.
        /// </summary>
        private async Task CheckApiBaoDuong()
        {
            try
            {
                DateTime thoiGianDuKien = dteThoiGianDuKien_popup.Date;
                string realKmDuKien = txtSoODODuKien_popup.Text;
                decimal soOdoDuKien;
                // A non-numeric or empty ODO stops here with an alert, before any network call.
                if (!decimal.TryParse(realKmDuKien, out soOdoDuKien))
                {
                    await DisplayAlert("Thông báo", "Số km dự kiến là số", "Đóng");
                    return;
                }
                // Example: picking today or any earlier day books for today plus five days; a day
                // after today is kept as picked.
                if (thoiGianDuKien.Date <= DateTime.Now.Date)
                {
                    thoiGianDuKien = DateTime.Now.Date.AddDays(5);
                }

                var isConnect = await CheckConnectionService();

                if (isConnect)
                {
                    var action = await DisplayAlert("Thông báo", $"Bạn có muốn hẹn bảo dưỡng tại đại lý: {_registerDataModel.dealer}", "Hẹn Bảo Dưỡng", "Hủy");

                    if (action)
                    {
                        CheckLoading(true);
                        // Only the fields copied from this object into _lichSuBaoDuongModel are
                        // sent. booking_date, skudo_booking and baoduong themselves are never
                        // serialized.
                        var _thongTinXe = new ThongTinXeBaoDuongModel
                        {



                            vehicle_string = CrossSettings.Current.GetValueOrDefault(Constant.VehicleString, ""),
                            booking_date = thoiGianDuKien.ToString("yyy-MM-dd"),
                            skudo_booking = soOdoDuKien,
                            tendichvu = "Bảo Dưỡng",
                            gio = "",
                            lydonotnhan = "",
                            type = "99",
                            functioncall = "IOTDXBD",
                            baoduong = tendung
                        };

                        // This is the object that is serialized. The settings values fall back to
                        // empty strings when a key is missing.
                        var _lichSuBaoDuongModel = new LichSuBaoDuongModel()
                        {
                            tien_to = _thongTinXe.vehicle_string,
                            phone_id = CrossSettings.Current.GetValueOrDefault(Constant.UserPhoneId, ""),
                            num_serial = CrossSettings.Current.GetValueOrDefault(Constant.NumSerial, ""),
                            log_uid = CrossSettings.Current.GetValueOrDefault(Constant.LogUid, ""),
                            status = "3", //Đanh Đặt
                            date_revervation = thoiGianDuKien,
                            mile_reservation = soOdoDuKien,
                            service = _thongTinXe.tendichvu,
                            hour = _thongTinXe.gio,
                            reason = _thongTinXe.lydonotnhan,
                            type = _thongTinXe.type,
                            DIS_odo = "",
                            tendung = tendung,
                            LOG_ADD = DateTime.Now,
                            MNTMH_ODO = "",
                            MNTMH_NGAY = DateTime.Now,
                            myvehicles_function = _thongTinXe.functioncall,
                            TOKEN_ID = CrossSettings.Current.GetValueOrDefault(Constant.TokenId, ""),
                        };
                        // Send pipeline shared with ApiSuaThongTinXeBaoDuong: serialize to JSON,
                        // run CallEncryptData with the RSAPARAMS key name, call
                        // AppGetJsonDataFromApi with the function code, then unwrap the reply with
                        // HttpMessage before deserializing.
                        var jsonData = JsonConvert.SerializeObject(_lichSuBaoDuongModel);
                        HttpMessageService httpformat = new HttpMessageService();
                        string encryptjsonData = httpformat.CallEncryptData(jsonData, RSAPARAMS);
                        var result = await _reFunctionCall.AppGetJsonDataFromApi(encryptjsonData, _thongTinXe.functioncall);
                        // Check data
                        var jsonlast = httpformat.HttpMessage(result);

                        // A null or malformed reply throws here or on error_code. The catch below
                        // then hides the overlay and shows the exception message.
                        var _getErrorInFoHourServices = JsonConvert.DeserializeObject<GetJsonPostIotBaoDuong>(jsonlast);
                        switch (_getErrorInFoHourServices.error_code)
                        {
                            // On success, booking_id is stored under RevervationId and the page
                            // closes. The alert is not awaited, so PopAsync runs while it is still
                            // showing.
                            case "0":
                                CrossSettings.Current.AddOrUpdateValue(Constant.RevervationId, _getErrorInFoHourServices.booking_id);

                                CheckLoading(false);
                                DisplayAlert("Thông báo", "Phiếu bảo dưỡng đã được gửi đến đại lý. Đại lý sẽ xác nhận trong 30 phút", "Đồng ý");
                                await Navigation.PopAsync(false);
                                return;

                            // -1 and -2 each set their own settings flag to "1", hide the overlay,
                            // then push CustomPopup modally.
                            case "-1":
                                CrossSettings.Current.AddOrUpdateValue(Constant.PopupUpdateApp, "1");
                                CheckLoading(false);
                                var popup = new CustomPopup();
                                await Navigation.PushModalAsync(popup, false);
                                return;

                            case "-2":
                                CrossSettings.Current.AddOrUpdateValue(Constant.PopupUpdateVersion, "1");
                                CheckLoading(false);
                                popup = new CustomPopup();
                                await Navigation.PushModalAsync(popup, false);
                                return;

                            // Any other code leaves the page open and shows the server's
                            // error_mess.
                            default:
                                CheckLoading(false);
                                DisplayAlert("Thông báo", _getErrorInFoHourServices.error_mess, "Đồng ý");
                                break;
                        }
                    }
                }
                else
                {
                    // An unreachable host shows the no-connection panel, with no alert.
                    BaoKetNoi();
                }
            }
            catch (Exception ex)
            {
                CheckLoading(false);
                DisplayAlert("Thông báo", ex.Message, "Đồng ý");
            }

        }

        /// <summary>
        /// Saves the previous-maintenance record. A realodo that does not parse leaves lastKm at 0,
        /// so the previous-km check stops the save.
        /// </summary>
        private async Task ApiSuaThongTinXeBaoDuong()
        {
            decimal.TryParse(_registerDataModel.realodo, out var lastKm);
            // An empty entry only warns and carries on. The parse below fails and odoLanTruoc
            // stays 0, while the second condition stops the number-format alert from firing.
            if (string.IsNullOrEmpty(txtSoKmTruoc.Text))
            {
                await DisplayAlert("Thông báo", "Vui lòng nhập số ODO km bảo dưỡng lần trước nếu không nhập thì mặc định là 0", "Đóng");
            }

            if (!decimal.TryParse(txtSoKmTruoc.Text, out var odoLanTruoc) && !string.IsNullOrEmpty(txtSoKmTruoc.Text))
            {
                await DisplayAlert("Thông báo", "Số km bảo dưỡng trước phải là một số", "Đóng");
                return;
            }

            // Example: with realodo 15000, an entry of 12000 or an empty entry passes, and 15000
            // or more is refused.
            if (odoLanTruoc >= lastKm)
            {
                await DisplayAlert("Thông báo", "Số km lần trước không được lớn hơn số km hiện tại", "Đóng");
                return;
            }

            DateTime bdLanTruoc = dteThoiGianTruoc.Date;
            // A date of today or later is moved to five days before today, so date_last is always
            // in the past.
            if (bdLanTruoc.Date >= DateTime.Now.Date)
            {
                bdLanTruoc = DateTime.Now.Date.AddDays(-5);
            }

            // Strips separators. If the text has a comma, every comma is removed; otherwise every
            // period is. "12,500" becomes "12500" and "1.234.567" becomes "1234567", but "1,234.5"
            // only loses its comma and becomes "1234.5".
            String temp = txtSoKmTruoc.Text; string temp1 = String.Empty;
            if (!String.IsNullOrEmpty(temp))
            {
                if (temp.Contains(","))
                {
                    String[] _args = temp.Split(',');
                    foreach (var item in _args)
                    {
                        temp1 += item;
                    }
                }
                else if (temp.Contains("."))
                {
                    String[] _args = temp.Split('.');
                    foreach (var item in _args)
                    {
                        temp1 += item;
                    }
                }
                else
                {
                    temp1 = temp;
                }

            }

            // An empty or unparsable result sends mile_last as 0.
            decimal s_km_truoc;
            if (!decimal.TryParse(temp1, out s_km_truoc))
                s_km_truoc = 0;

            // int.Parse on id_iot and waiting_time throws on non-numeric text, and the exception
            // reaches the caller. mile_reservation carries the current odometer and
            // date_revervation carries today.
            var _historyRegister = new LichSuBaoDuongModel
            {
                ID_IOT = int.Parse(_registerDataModel.id_iot),
                id_app = "0",
                id_dealer_dichvu = _registerDataModel.id_iot,
                bien_so = _registerDataModel.bien_so,
                vehicle_string = CrossSettings.Current.GetValueOrDefault(Constant.VehicleString, ""),
                y_kien = "",
                mile_last = s_km_truoc,
                date_last = bdLanTruoc.Date,
                mile_reservation = lastKm,
                date_revervation = DateTime.Now.Date,
                dia_chi = _registerDataModel.dealer_address,
                dealer = _registerDataModel.dealer,
                ly_do = "",
                ServiceID = _registerDataModel.ServiceID,
                ServiceName = _registerDataModel.ServiceName,
                status = _registerDataModel.status,
                tien_to = _registerDataModel.vehicle_string,
                token_id = _registerDataModel.TOKEN_ID,
                ten_dong_xe = _registerDataModel.ten_dong_xe,
                ten_hang_xe = _registerDataModel.ten_hang_xe,
                trang_thai_dang_ky = _registerDataModel.trang_thai_dang_ky,
                waiting_time = int.Parse(_registerDataModel.waiting_time),
                start_time = DateTime.Now,
                user_phone = CrossSettings.Current.GetValueOrDefault(Constant.UserPhoneId,"0"),
                num_serial = _registerDataModel.num_serial,
                type = _registerDataModel.type,
                service = _registerDataModel.service,
                hour = _registerDataModel.hour,
                reason = _registerDataModel.reson,
                LOG_ADD = DateTime.Now,
                MNTMH_NGAY = DateTime.Now,
                LICH_SU_LAN_TRUOC = bdLanTruoc,
                SERVICE_HISTORY_ID = 0,
                DEALER_CODE = "5012",
                TenDangNhap = _registerDataModel.TenDangNhap,
                MatKhau = _registerDataModel.MatKhau,
                MaNhanVien="0"
            };





            // Same send pipeline as CheckApiBaoDuong, using function code
            // Constant.SuaDoiThongTinBaoDuong.
            var jsonData = JsonConvert.SerializeObject(_historyRegister);
            HttpMessageService httpformat = new HttpMessageService();
            string encryptjsonData = httpformat.CallEncryptData(jsonData, RSAPARAMS);
            var result = await _reFunctionCall.AppGetJsonDataFromApi(encryptjsonData, Constant.SuaDoiThongTinBaoDuong);
            var createHttpService = httpformat.HttpMessage(result);
            var _UpdateLichSuBaoDuongResponseModel = JsonConvert.DeserializeObject<UpdateLichSuBaoDuongResponseModel>(createHttpService);
            // -1 and -2 both show the outdated-version alert; every other code, success included,
            // shows error_mess. Nothing is returned, so callers cannot tell success from failure.
            if (_UpdateLichSuBaoDuongResponseModel.error_code == "-1" || _UpdateLichSuBaoDuongResponseModel.error_code == "-2")
            {

                await  Application.Current.MainPage.DisplayAlert("Thông báo", "Phiên bản của bạn đã cũ, vui lòng tải phiên bản mới", "OK");
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Thông báo", _UpdateLichSuBaoDuongResponseModel.error_mess, "OK");
            }

        }
        #endregion

        #region Set Ngày

        /// <summary>
        /// Finds a "số ngày=N" entry in a comma-separated key and returns N as text when it is
        /// positive. For example, "a=1,số ngày=30" returns "30", while "số ngày=0" is skipped and
        /// the search goes on. An entry without '=' throws on arrTemp[1], and a non-number throws
        /// in Double.Parse. Both are logged and return "", as do empty and null input.
        /// </summary>
        async Task<string> GetDataDefautDate(string key)
        {
            try
            {
                await VellaLio._Async.Task();
                if (string.IsNullOrEmpty(key))
                {
                    return "";
                }

                var arrItem = key.Split(new char[] { ',' });
                if (arrItem != null)
                {
                    if (arrItem.Length > 0)
                    {
                        foreach (var item in arrItem)
                        {
                            if (item.Contains("số ngày"))
                            {
                                var arrTemp = item.Split(new char[] { '=' });
                                if (arrTemp != null)
                                {
                                    if (arrTemp.Length > 0)
                                    {
                                        var dayvalue = arrTemp[1].ToString();
                                        var pday = Double.Parse(dayvalue);
                                        if (pday > 0)
                                        {
                                            return pday.ToString();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return "";
            }
            catch (Exception ex)
            {
                await DependencyService.Get<LogService>().CreateLog(ex.Message, ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The digit filter is detached before the formatted text is written. Otherwise
        /// PriceEntry_TextChanged would revert any non-digit that NumberFormat puts in.
        /// </summary>
        async void TxtSoKmTB_Unfocused(object sender, FocusEventArgs e)
        {
            await VellaLio._Async.Task();
            if (txtSoKmTB is null)
            {
                return;
            }
            else
            {
                txtSoKmTB.TextChanged -= PriceEntry_TextChanged;
            }

            //Format lại số
            var _numberFormat = VellaLio._String.NumberFormat(txtSoKmTB.Text);

            //Hiển thị số sau khi format
            txtSoKmTB.Text = _numberFormat;
        }

        /// <summary>
        /// The filter is attached before the text is reset, so the reset value passes through it.
        /// Any non-digit still left after removing "." makes the filter restore the previous text.
        /// The handler then hides the booking popup and, 100 ms later, the type list.
        /// </summary>
        async void TxtSoKmTB_Focused(object sender, FocusEventArgs e)
        {
            if (txtSoKmTB is null)
            {
                return;
            }
            else
            {
                txtSoKmTB.TextChanged += PriceEntry_TextChanged;
            }

            //Format lại số
            var _numberFormat = VellaLio._String.NumberFormat(txtSoKmTB.Text);

            //Hiển thị số sau khi format
            txtSoKmTB.Text = _numberFormat.Replace(".", "");
            // check popup KM
            popUponOff_object(absPopup, false);
            await Task.Delay(100);
            popUponOff_object(lst_combobox, false);
        }

        /// <summary>
        /// Fades the notice popup to opacity 0, then hides it after 100 ms; if the popup is null,
        /// both steps are skipped.
        /// </summary>
        private async void btnBack_popup_Clicked(object sender, EventArgs e)
        {
            if (popUponOff_opacity(absPopup_thongbao, false))
            {
                await Task.Delay(100);
                popUponOff_object(absPopup_thongbao, false);
            }
        }

        #endregion

        #region Tính toán số km bảo dưỡng lần trước sau

        /// <summary>
        /// The check shows its own alert when it fails; its result is not used any further.
        /// </summary>
        private void TxtSoKmTB_Completed(object sender, EventArgs e)
        {
            if (!CheckGiaTriSoKmBaoDuong())
            {
                return;
            }
        }

        /// <summary>
        /// Both entries start as "0", so the else branch runs only after one is cleared. It then
        /// overwrites the header spans lbLoaiXe and lbBienSo with fixed texts.
        /// </summary>
        async void LoadBaoDuongLungTruoc()
        {
            if (!string.IsNullOrEmpty(txtSoKmSau.Text) && !string.IsNullOrEmpty(txtSoKmTruoc.Text))
            {
                LoadBaoDuongLungSau();
            }
            else
            {
                lbLoaiXe.Text = "Service Reminder";
                lbBienSo.Text = "Lieu";
            }
        }

        /// <summary>
        /// CheckData always returns true, so only the parses can stop the call. The fifth argument
        /// has the form "&lt;tendung&gt; - &lt;date after&gt;, &lt;km after&gt;", with both dates
        /// formatted as dd/MM/yyyy.
        /// </summary>
        async void LoadBaoDuongLungSau()
        {
            if (!CheckData())
            {
                return;
            }

            if (decimal.TryParse(txtSoKmSau.Text, out var _kmSau))
            {
                if (decimal.TryParse(txtSoKmTruoc.Text, out var _kmTruoc))
                {
                    if (DateTime.TryParse(dteThoiGianTruoc.Date.ToString(), out var _dteTruoc))
                    {
                        if (DateTime.TryParse(dteThoiGianSau.Date.ToString(), out var _dteSau))
                        {
                            await LoadLuuTruSoKmThongTin(_registerDataModel.TOKEN_ID
                            , Convert.ToString(_kmTruoc)
                            , _dteTruoc.ToString("dd/MM/yyyy")
                            , Convert.ToString(_kmSau)
                            , string.Format("{0} - {1}", tendung, string.Format("{0}, {1}", _dteSau.ToString("dd/MM/yyyy"), Convert.ToString(_kmSau)))
                            , _dteSau.ToString("dd/MM/yyyy")
                            , Convert.ToString(_kmSau));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the Lửng path, this runs CheckGiaTriSoKmBaoDuong first and passes tendung
        /// unchanged. An unparsable km entry skips the call without an alert.
        /// </summary>
        async Task LoadBaoDuongThuongSau()
        {
            if (!CheckGiaTriSoKmBaoDuong())
            {
                return;
            }

            if (decimal.TryParse(txtSoKmSau.Text, out var _kmSau))
            {
                if (decimal.TryParse(txtSoKmTruoc.Text, out var _kmTruoc))
                {
                    await LoadLuuTruSoKmThongTin(_registerDataModel.TOKEN_ID
                        , Convert.ToString(_kmTruoc)
                        , dteThoiGianTruoc.Date.ToString("dd/MM/yyyy")
                        , Convert.ToString(_kmSau)
                        , tendung
                        , dteThoiGianSau.Date.ToString("dd/MM/yyyy")
                        , Convert.ToString(_kmSau));
                }
            }
        }

        /// <summary>
        /// The previous km cancels out, so this compares |after − expected|. Example: after 5200,
        /// expected 5000, previous 1000 gives |4200 − 4000| = 200, which exceeds a threshold of 0
        /// and shows the alert. Convert.ToDecimal returns 0 for null and throws FormatException for
        /// non-numeric text.
        /// </summary>
        bool CheckGiaTriSoKmBaoDuongChiTiet()
        {
            decimal soTempKmTB = Convert.ToDecimal(txtSoKmSau.Text) - Convert.ToDecimal(txtSoKmTruoc.Text);
            decimal temp = Convert.ToDecimal(txtSoODODuKien_popup.Text) - Convert.ToDecimal(txtSoKmTruoc.Text);
            if (Math.Abs(soTempKmTB - temp) > threshold)
            {
                DisplayAlert("Thông báo", "Bạn có chắc chắn là số Km bảo dưỡng lần trước không phù hợp ? Vui lòng đảm bảo thông tin số Km mà bạn nhập là chính xác. Tham khảo lại thông tin trong tờ lịch bảo dưỡng nếu cần", "Đồng ý");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A previous km of "0" is replaced by the current odometer. Example: with realodo 12000
        /// and previous "0", a txtSoKmTB of 12500 gives 500 &gt; 0 and fails with the alert, while
        /// 11800 gives −200 and passes. Non-numeric text makes Convert.ToDecimal throw.
        /// </summary>
        bool CheckGiaTriSoKmBaoDuong()
        {
            string s_km_truoc, s_km_hientai, s_km_du_kien;
            s_km_truoc = txtSoKmTruoc.Text;
            s_km_hientai = _registerDataModel.realodo;
            s_km_du_kien = txtSoKmTB.Text;


            decimal soTempKmTB = 0;
            if (s_km_truoc == "0")
            {
                s_km_truoc = s_km_hientai;
            }


            soTempKmTB = Convert.ToDecimal(s_km_du_kien) - Convert.ToDecimal(s_km_truoc);


            if (soTempKmTB > threshold)
            {
                DisplayAlert("Thông báo", "Bạn có chắc chắn là số Km bảo dưỡng lần trước không phù hợp ? Vui lòng đảm bảo thông tin số Km mà bạn nhập là chính xác. Tham khảo lại thông tin trong tờ lịch bảo dưỡng nếu cần", "Đồng ý");
                return false;
            }

            return true;
        }

        bool CheckData()
        {
           

            return true;
        }

        /// <summary>
        /// The parameter tendung hides the field of the same name, so the "Lửng" comparison reads
        /// the field: the Lửng path passes a composite "Lửng - date, km" text as the argument. The
        /// method runs synchronously and always returns a completed true.
        /// </summary>
        Task<bool> LoadLuuTruSoKmThongTin(string is_iot, string kmbdtruoc, string tgbdtruoc, string kmbdsau, string tendung, string tgsoO, string sokmbd)
        {
            // Do đáp ứng đủ điều kiện bảo dưỡng lửng chưa có cơ sở dữ liệu để lưu trữ thông tin của lần đó nên chỉ có chỗ lưu trữ
            // nên sẽ để giá trị kmbdTruoc = 0 tgbdTruoc = "" để xử lý sau này
            if (this.tendung == "Lửng")
            {
                // Callers pass _registerDataModel.TOKEN_ID as is_iot. When the lookup returns any
                // entries, XoaThongTinBaoDuongLungTheoLanDau is called for the same is_iot.
                var list_lua_tru_bd_lung = dbService.KiemTraLuuTruBaoDuongLungTheoLanDau(is_iot);

                // Cập nhập thông tin nếu đã tồn tại
                if (list_lua_tru_bd_lung.Count > 0)
                {
                    dbService.XoaThongTinBaoDuongLungTheoLanDau(is_iot);
                }
            }

            // The first four values are joined with ", " and the last two with ",", giving for
            // example "tok, 1000, dd/MM/yyyy, 5000,dd/MM/yyyy,5000". A non-empty arrTam is what
            // lets CheckValidateData accept the "Lửng" type.
            arrTam = String.Format("{0}, {1}, {2}, {3},{4},{5}", is_iot, kmbdtruoc, tgbdtruoc, kmbdsau, tgsoO, sokmbd);
            return Task.FromResult(true);
        }

        #endregion

        /// <summary>
        /// A ContentView has no DisplayAlert; these show the alert on the app's main page.
        /// </summary>
        Task DisplayAlert(string title, string message, string cancel)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
        }

        /// <summary>
        /// Shows (true) or hides (false) a popup element; a popup detached from abs is added back
        /// first. Returns true once done.
        /// </summary>
        bool popUponOff_object(View view, bool hienThi)
        {
            // A view already inside another layout, such as lst_combobox in gridCombobox, is never
            // moved. Only a view with no parent is appended to abs.Children, which draws it above
            // the other layers.
            if (view is null)
            {
                return false;
            }

            if (hienThi && view.Parent is null)
            {
                abs.Children.Add(view);
            }

            view.IsVisible = hienThi;
            return true;
        }

        /// <summary>
        /// Makes a popup element opaque (true) or transparent (false). Returns true once done.
        /// </summary>
        bool popUponOff_opacity(View view, bool hienThi)
        {
            if (view is null)
            {
                return false;
            }

            view.Opacity = hienThi ? 1 : 0;
            return true;
        }

        /// <summary>
        /// While a number is typed, anything but digits is refused by putting the old text back.
        /// </summary>
        void PriceEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Example: typing "a" after "123" restores "123". That restore raises TextChanged
            // again and passes when the old text was all digits. Empty text is allowed, so the
            // entry can be cleared.
            if (sender is Entry entry && !string.IsNullOrEmpty(e.NewTextValue) && !e.NewTextValue.All(char.IsDigit))
            {
                entry.Text = e.OldTextValue;
            }
        }

        #region Giao diện

        /// <summary>
        /// Local data store used by LoadLuuTruSoKmThongTin; each view creates its own.
        /// </summary>
        DatabaseService dbService = new DatabaseService();
        View data_myvehicle;
        ScrollView scrollview_id;

        /// <summary>
        /// Root of the view. InitializeComponent adds its layers in draw order: main screen, type
        /// picker, booking popup, notice popup, loading overlay, and the no-connection panel on
        /// top.
        /// </summary>
        private AbsoluteLayout abs;
        /// <summary>
        /// The header and button-bar row heights are set only by CheckLoading, which sets them to 0
        /// while loading.
        /// </summary>
        private RowDefinition row_trencung;
        private RowDefinition row_duoicung;
        /// <summary>
        /// Top row of the type picker; DisplayCombobox reads its height for the second animation.
        /// </summary>
        private RowDefinition row_gridCombobox;
        private ColumnDefinition col_suadoi;
        private ColumnDefinition col_hoanthanh;
        private Label lbTitle;
        private Image btnBack;
        private Label lbThongTinXe;
        private Span lbLoaiXe;
        private Span lbTenXe;
        private Span lbBienSo;
        private Span lbSokm;
        private Button btnLoaiBaoDuong;
        private Label lbLoaiTin;
        private Label lbSoKmTB;
        /// <summary>
        /// Read-only in the layout. The focus handlers reformat its text, and CheckValidateData and
        /// CheckGiaTriSoKmBaoDuong read it.
        /// </summary>
        private CustomEntry txtSoKmTB;
        private Label lbTieuDeLanTruoc;
        private Label lbThoiGianTruoc;
        private Button vienThoiGianTruoc;
        private DatePicker dteThoiGianTruoc;
        private Label lbSoKmTruoc;
        private Button vienSoKmTruoc;
        private CustomEntry txtSoKmTruoc;
        private Image imgBanTay;
        private Label lbTieuDeLanSau;
        private Label lbThoiGianSau;
        private Button vienThoiGianSau;
        private DatePicker dteThoiGianSau;
        private Label lbSoKmSau;
        private Button vienSoKmSau;
        private CustomEntry txtSoKmSau;
        private Image imgBanTay2;
        private Label lbGhiChu;
        private Button btnTaoMoi;
        private Button btnHoanThanh;
        private Button btnSuaDoi;
        private Grid gridCombobox;
        private Label lbTitle_combobox;
        private CachedImage btnBack_combobox;
        private ListView lst_combobox;
        /// <summary>
        /// Booking popup: a dimmed cover with a white card holding the date picker and expected-ODO
        /// entry that CheckApiBaoDuong reads.
        /// </summary>
        private Grid absPopup;
        private Span lbPopup1;
        private Span lbtenbaoduong_popup;
        private Span lbPopup2;
        private DatePicker dteThoiGianDuKien_popup;
        private CustomEntry txtSoODODuKien_popup;
        private Button btnHuy_popup;
        private Button btnDongY_popup;
        private Grid absPopup_thongbao;
        private Label lbPopup_thongbao;
        private Button btnDongY_popup_thongbao;
        private Grid grid_loading;
        private ActivityIndicator imgLoading;
        private Grid grid_matketnoi;

        /// <summary>
        /// Builds the whole layout in code. Local helpers give phone or tablet sizes through
        /// OnIdiom, place views in grid cells and stretch overlays over abs with proportional
        /// bounds (0, 0, 1, 1). Each framed field sits on a disabled bordered Button, and numeric
        /// entries take up to 9 characters and start at "0". In the type cell, the button, arrow
        /// and label overlap, and taps on the last two go to the same handler. Only grid_loading
        /// and grid_matketnoi start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            GridLength Idiom(double phone, double tablet) => new OnIdiom<GridLength> { Phone = phone, Tablet = tablet };
            double IdiomSize(double phone, double tablet) => new OnIdiom<double> { Phone = phone, Tablet = tablet };

            void AddColumns(Grid grid, params GridLength[] widths)
            {
                foreach (var width in widths)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
                }
            }

            void AddRows(Grid grid, params GridLength[] heights)
            {
                foreach (var height in heights)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = height });
                }
            }

            void Place(Grid grid, View view, int column, int row, int columnSpan = 1, int rowSpan = 1)
            {
                Grid.SetColumn(view, column);
                Grid.SetRow(view, row);
                Grid.SetColumnSpan(view, columnSpan);
                Grid.SetRowSpan(view, rowSpan);
                grid.Children.Add(view);
            }

            void FillLayout(View view)
            {
                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(0, 0, 1, 1));
            }

            var mauVien = Color.FromHex("#BBBBBB");
            var mauNen = Color.FromHex("#EEEEEE");
            var coChuNho = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            Button KhungNen() => new Button
            {
                CornerRadius = 5,
                BorderColor = mauVien,
                BorderWidth = 1,
                BackgroundColor = mauNen,
                Margin = new Thickness(0, 15, 0, 0),
                IsEnabled = false
            };

            Label TieuDe() => new Label
            {
                Text = "Lần trước",
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = mauNen,
                Margin = new Thickness(5, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = coChuNho
            };

            Button Vien(Color nen, Thickness margin) => new Button
            {
                BorderColor = mauVien,
                BorderWidth = 1,
                CornerRadius = 3,
                IsEnabled = false,
                BackgroundColor = nen,
                Margin = margin
            };

            Label NhanDe(Thickness margin) => new Label
            {
                Text = "",
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                Margin = margin
            };

            CustomEntry OSo(Thickness margin) => new CustomEntry
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                MaxLength = 9,
                Keyboard = Keyboard.Numeric,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                Margin = margin,
                Text = "0"
            };

            void KhongVien(CustomEntry entry)
            {
                entry.SetValue(CustomEntry.BorderColorProperty, Color.Transparent);
                entry.SetValue(CustomEntry.BorderWitdhProperty, 0d);
            }

            abs = new AbsoluteLayout();

            // Màn hình chính
            var gridChinh = new Grid { ColumnSpacing = 5, RowSpacing = 0, BackgroundColor = Color.Transparent };
            FillLayout(gridChinh);
            AddColumns(gridChinh, Idiom(70, 90), GridLength.Star, Idiom(70, 90));
            row_trencung = new RowDefinition();
            row_duoicung = new RowDefinition();
            gridChinh.RowDefinitions.Add(row_trencung);
            gridChinh.RowDefinitions.Add(new RowDefinition { Height = Idiom(40, 50) });
            gridChinh.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridChinh.RowDefinitions.Add(row_duoicung);

            Place(gridChinh, new Label { BackgroundColor = mauNen }, 0, 2, 3);

            var noiDung = new Grid();
            AddRows(noiDung, 40, 60, 10, 140, 105, 140, 10, GridLength.Star);

            lbLoaiXe = new Span { TextColor = Color.FromHex("#005F59") };
            lbTenXe = new Span { TextColor = Color.FromHex("#00A49F") };
            lbBienSo = new Span { TextColor = Color.FromHex("#E94922") };
            lbSokm = new Span { TextColor = Color.FromHex("#5B0C0C") };
            var thongTinXe = new FormattedString();
            thongTinXe.Spans.Add(lbLoaiXe);
            thongTinXe.Spans.Add(new Span { TextColor = Color.Black, Text = " - " });
            thongTinXe.Spans.Add(lbTenXe);
            thongTinXe.Spans.Add(new Span { TextColor = Color.Black, Text = " - " });
            thongTinXe.Spans.Add(lbBienSo);
            thongTinXe.Spans.Add(new Span { TextColor = Color.Black, Text = " - " });
            thongTinXe.Spans.Add(lbSokm);
            lbThongTinXe = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FormattedText = thongTinXe
            };
            Place(noiDung, lbThongTinXe, 0, 0);

            btnLoaiBaoDuong = new Button
            {
                CornerRadius = 5,
                BorderColor = mauVien,
                BorderWidth = 1,
                BackgroundColor = Color.White,
                WidthRequest = 150
            };
            btnLoaiBaoDuong.Clicked += btnLoaiBaoDuong_Clicked;
            Place(noiDung, btnLoaiBaoDuong, 0, 1);

            var imgMuiTenXuong = new Image
            {
                Source = "down.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5, 25, 10, 25),
                HorizontalOptions = LayoutOptions.End
            };
            var chamMuiTen = new TapGestureRecognizer();
            chamMuiTen.Tapped += btnLoaiBaoDuong_Clicked;
            imgMuiTenXuong.GestureRecognizers.Add(chamMuiTen);
            Place(noiDung, imgMuiTenXuong, 0, 1);

            lbLoaiTin = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = coChuNho,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(25, 0, 25, 0),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent
            };
            var chamLoaiTin = new TapGestureRecognizer();
            chamLoaiTin.Tapped += btnLoaiBaoDuong_Clicked;
            lbLoaiTin.GestureRecognizers.Add(chamLoaiTin);
            Place(noiDung, lbLoaiTin, 0, 1);

            // Số km trung bình
            var soKmTB = new Grid { Margin = new Thickness(0, 10, 0, 10), ColumnSpacing = 0, RowSpacing = 0 };
            AddColumns(soKmTB, GridLength.Star, GridLength.Star);
            AddRows(soKmTB, 30, 45, 10);
            Place(soKmTB, KhungNen(), 0, 0, 2, 3);
            var tieuDeSoKmTB = new Grid();
            AddColumns(tieuDeSoKmTB, GridLength.Auto, GridLength.Star);
            lbSoKmTB = TieuDe();
            Place(tieuDeSoKmTB, lbSoKmTB, 0, 0);
            Place(soKmTB, tieuDeSoKmTB, 0, 0, 2);
            var vienSoKmTB = Vien(mauNen, new Thickness(10, 0, 10, 0));
            Place(soKmTB, vienSoKmTB, 0, 1, 2);
            txtSoKmTB = OSo(new Thickness(10, 0, 10, 0));
            KhongVien(txtSoKmTB);
            txtSoKmTB.IsReadOnly = true;
            txtSoKmTB.HorizontalTextAlignment = TextAlignment.Center;
            Place(soKmTB, txtSoKmTB, 0, 1, 2);
            Place(noiDung, soKmTB, 0, 4);

            // Bảo dưỡng lần trước
            var lanTruoc = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            AddColumns(lanTruoc, 20, GridLength.Star, GridLength.Star, 20);
            AddRows(lanTruoc, 30, 50, 50, 10);
            Place(lanTruoc, KhungNen(), 0, 0, 4, 4);
            var tieuDeLanTruoc = new Grid();
            AddColumns(tieuDeLanTruoc, GridLength.Auto, GridLength.Star);
            lbTieuDeLanTruoc = TieuDe();
            Place(tieuDeLanTruoc, lbTieuDeLanTruoc, 0, 0);
            Place(lanTruoc, tieuDeLanTruoc, 0, 0, 4);
            lbThoiGianTruoc = NhanDe(new Thickness(10, 5, 0, 0));
            Place(lanTruoc, lbThoiGianTruoc, 0, 2, 2);
            vienThoiGianTruoc = Vien(Color.White, new Thickness(10, 5, 10, 0));
            Place(lanTruoc, vienThoiGianTruoc, 2, 2);
            dteThoiGianTruoc = new DatePicker
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Date = new DateTime(2000, 8, 8),
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 5, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Format = "dd/MM/yyyy"
            };
            dteThoiGianTruoc.Focused += dteThoiGianTruoc_Focused;
            dteThoiGianTruoc.Unfocused += dteThoiGianTruoc_Unfocused;
            Place(lanTruoc, dteThoiGianTruoc, 2, 2);
            lbSoKmTruoc = NhanDe(new Thickness(10, 0, 0, 5));
            Place(lanTruoc, lbSoKmTruoc, 0, 1, 2);
            vienSoKmTruoc = Vien(Color.White, new Thickness(10, 0, 10, 5));
            Place(lanTruoc, vienSoKmTruoc, 2, 1);
            txtSoKmTruoc = OSo(new Thickness(10, 0, 10, 5));
            txtSoKmTruoc.Unfocused += txtSoKmTruoc_Unfocused;
            txtSoKmTruoc.TextChanged += txtSoKmTruoc_TextChanged;
            Place(lanTruoc, txtSoKmTruoc, 2, 1);
            imgBanTay = new Image { BackgroundColor = Color.Transparent, Source = "bantay.png", Margin = new Thickness(0, 0, 5, 0) };
            Place(lanTruoc, imgBanTay, 3, 1);
            Place(noiDung, lanTruoc, 0, 3);

            // Bảo dưỡng lần sau
            var lanSau = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            AddColumns(lanSau, 20, GridLength.Star, GridLength.Star, 20);
            AddRows(lanSau, 30, 50, 50, 10);
            Place(lanSau, KhungNen(), 0, 0, 4, 4);
            var tieuDeLanSau = new Grid();
            AddColumns(tieuDeLanSau, GridLength.Auto, GridLength.Star);
            lbTieuDeLanSau = TieuDe();
            Place(tieuDeLanSau, lbTieuDeLanSau, 0, 0);
            Place(lanSau, tieuDeLanSau, 0, 0, 4);
            lbThoiGianSau = NhanDe(new Thickness(10, 5, 0, 0));
            Place(lanSau, lbThoiGianSau, 0, 2, 2);
            vienThoiGianSau = Vien(Color.White, new Thickness(10, 5, 10, 0));
            Place(lanSau, vienThoiGianSau, 2, 2);
            dteThoiGianSau = new DatePicker
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 5, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Format = "dd/MM/yyyy"
            };
            dteThoiGianSau.Unfocused += dteThoiGianSau_Unfocused;
            dteThoiGianSau.Focused += dteThoiGianSau_Focused;
            Place(lanSau, dteThoiGianSau, 2, 2);
            lbSoKmSau = NhanDe(new Thickness(10, 0, 0, 5));
            Place(lanSau, lbSoKmSau, 0, 1, 2);
            vienSoKmSau = Vien(Color.White, new Thickness(10, 0, 10, 5));
            Place(lanSau, vienSoKmSau, 2, 1);
            txtSoKmSau = OSo(new Thickness(10, 0, 10, 5));
            KhongVien(txtSoKmSau);
            txtSoKmSau.Unfocused += txtSoKmSau_Unfocused;
            txtSoKmSau.TextChanged += txtSoKmSau_TextChanged;
            Place(lanSau, txtSoKmSau, 2, 1);
            imgBanTay2 = new Image { BackgroundColor = Color.Transparent, Source = "bantay.png", Margin = new Thickness(0, 0, 5, 0) };
            Place(lanSau, imgBanTay2, 3, 1);
            Place(noiDung, lanSau, 0, 5);

            lbGhiChu = new Label
            {
                Text = "",
                TextColor = Color.Red,
                FontAttributes = FontAttributes.Italic,
                FontSize = coChuNho
            };
            Place(noiDung, lbGhiChu, 0, 7);

            var cuonNoiDung = new ScrollView { Margin = new Thickness(5, 0, 5, 0), Content = noiDung };
            Place(gridChinh, cuonNoiDung, 0, 2, 3);

            lbTitle = new Label
            {
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = IdiomSize(17, 19)
            };
            Place(gridChinh, lbTitle, 0, 1, 3);

            btnBack = new Image
            {
                Source = "back_muiten_trang.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 15, 30, 5)
            };
            Place(gridChinh, btnBack, 0, 1);

            var nutQuayLai = new Button { BackgroundColor = Color.Transparent };
            nutQuayLai.Clicked += btnBack_Clicked;
            Place(gridChinh, nutQuayLai, 0, 0, 1, 2);

            // Các nút chức năng
            var nutChucNang = new Grid { ColumnSpacing = 0, RowSpacing = 0, BackgroundColor = Color.White };
            col_suadoi = new ColumnDefinition();
            col_hoanthanh = new ColumnDefinition();
            nutChucNang.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
            nutChucNang.ColumnDefinitions.Add(col_suadoi);
            nutChucNang.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            nutChucNang.ColumnDefinitions.Add(col_hoanthanh);
            nutChucNang.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
            AddRows(nutChucNang, 10, GridLength.Star, 10);

            btnTaoMoi = new Button { Padding = new Thickness(0), BackgroundColor = Color.Green, CornerRadius = 3, TextColor = Color.White };
            btnTaoMoi.Clicked += btnTaoMoi_Clicked;
            Place(nutChucNang, btnTaoMoi, 1, 1, 3);

            btnHoanThanh = new Button { Padding = new Thickness(0), BackgroundColor = Color.Green, CornerRadius = 3, TextColor = Color.White };
            btnHoanThanh.Clicked += btnHoanThanh_Clicked;
            Place(nutChucNang, btnHoanThanh, 3, 1);

            btnSuaDoi = new Button { Padding = new Thickness(0), BackgroundColor = Color.Red, CornerRadius = 3, TextColor = Color.White };
            btnSuaDoi.Clicked += btnSuaDoi_Clicked;
            Place(nutChucNang, btnSuaDoi, 1, 1);

            Place(gridChinh, nutChucNang, 0, 3, 3);
            abs.Children.Add(gridChinh);

            // Chọn loại bảo dưỡng
            gridCombobox = new Grid { RowSpacing = 0 };
            FillLayout(gridCombobox);
            AddColumns(gridCombobox, Idiom(70, 90), GridLength.Star, Idiom(70, 90));
            row_gridCombobox = new RowDefinition();
            gridCombobox.RowDefinitions.Add(row_gridCombobox);
            AddRows(gridCombobox, 50, GridLength.Star);

            Place(gridCombobox, new Button { Padding = new Thickness(0), BackgroundColor = Color.White, BorderWidth = 0, IsEnabled = false }, 0, 0, 3, 2);

            lbTitle_combobox = new Label
            {
                Text = "",
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = IdiomSize(17, 19)
            };
            Place(gridCombobox, lbTitle_combobox, 0, 1, 3);

            btnBack_combobox = new CachedImage
            {
                DownsampleToViewSize = true,
                Source = "back_muiten_den.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(15, 15, 0, 15),
                HorizontalOptions = LayoutOptions.Start
            };
            Place(gridCombobox, btnBack_combobox, 0, 1);

            var nutDongCombobox = new Button { BackgroundColor = Color.Transparent, BorderWidth = 0 };
            nutDongCombobox.Clicked += BtnBack_combobox_Clicked;
            Place(gridCombobox, nutDongCombobox, 0, 0, 1, 2);

            lst_combobox = new ListView
            {
                BackgroundColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None,
                RowHeight = 50
            };
            lst_combobox.ItemTemplate = LoadDataTemplate();
            lst_combobox.ItemTapped += Lst_combobox_ItemTapped;
            Place(gridCombobox, lst_combobox, 0, 2, 3);

            abs.Children.Add(gridCombobox);

            // Popup hẹn bảo dưỡng
            absPopup = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            FillLayout(absPopup);
            AddColumns(absPopup, 30, GridLength.Star, GridLength.Auto, GridLength.Star, 30);
            AddRows(absPopup, 30, GridLength.Star, GridLength.Auto, 40, 40, 1, GridLength.Auto, GridLength.Star, 30);

            Place(absPopup, new Label { BackgroundColor = Color.Black, Opacity = 0.7 }, 0, 0, 5, 9);
            Place(absPopup, new Button { CornerRadius = 8, BackgroundColor = Color.White }, 2, 2, 1, 5);

            lbPopup1 = new Span { TextColor = Color.Black };
            lbtenbaoduong_popup = new Span { TextColor = Color.Red, FontAttributes = FontAttributes.Bold };
            lbPopup2 = new Span { TextColor = Color.Black };
            var noiDungPopup = new FormattedString();
            noiDungPopup.Spans.Add(lbPopup1);
            noiDungPopup.Spans.Add(lbtenbaoduong_popup);
            noiDungPopup.Spans.Add(lbPopup2);
            var lbNoiDungPopup = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(20),
                FormattedText = noiDungPopup
            };
            Place(absPopup, lbNoiDungPopup, 2, 2);

            Place(absPopup, Vien(Color.Transparent, new Thickness(10, 0, 10, 5)), 2, 3);

            dteThoiGianDuKien_popup = new DatePicker
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Format = "dd/MM/yyyy"
            };
            Place(absPopup, dteThoiGianDuKien_popup, 2, 3);

            Place(absPopup, Vien(Color.White, new Thickness(10, 0, 10, 5)), 2, 4);

            txtSoODODuKien_popup = OSo(new Thickness(10, 0, 10, 5));
            KhongVien(txtSoODODuKien_popup);
            txtSoODODuKien_popup.Unfocused += txtSoODODuKien_popup_Unfocused;
            txtSoODODuKien_popup.TextChanged += txtSoODODuKien_popup_TextChanged;
            Place(absPopup, txtSoODODuKien_popup, 2, 4);

            Place(absPopup, new Label { BackgroundColor = Color.DarkGray }, 2, 5);

            var nutPopup = new Grid();
            AddColumns(nutPopup, GridLength.Star, 1, GridLength.Star);
            Place(nutPopup, new Label { BackgroundColor = Color.DarkGray }, 1, 0);
            btnHuy_popup = new Button { TextColor = Color.Red, BackgroundColor = Color.Transparent };
            btnHuy_popup.Clicked += btnHuy_popup_Clicked;
            Place(nutPopup, btnHuy_popup, 0, 0);
            btnDongY_popup = new Button { TextColor = Color.Blue, BackgroundColor = Color.Transparent };
            btnDongY_popup.Clicked += btnDongY_popup_Clicked;
            Place(nutPopup, btnDongY_popup, 2, 0);
            Place(absPopup, nutPopup, 2, 6);

            abs.Children.Add(absPopup);

            // Popup thông báo
            absPopup_thongbao = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            FillLayout(absPopup_thongbao);
            AddColumns(absPopup_thongbao, 30, GridLength.Star, GridLength.Auto, GridLength.Star, 30);
            AddRows(absPopup_thongbao, 30, GridLength.Star, GridLength.Auto, 1, GridLength.Auto, GridLength.Star, 30);

            Place(absPopup_thongbao, new Label { BackgroundColor = Color.Black, Opacity = 0.7 }, 0, 0, 5, 7);
            Place(absPopup_thongbao, new Button { CornerRadius = 8, BackgroundColor = Color.White }, 2, 2, 1, 3);

            lbPopup_thongbao = new Label
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.Black,
                FontSize = 15,
                Margin = new Thickness(20),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Place(absPopup_thongbao, lbPopup_thongbao, 2, 2);

            Place(absPopup_thongbao, new Label { BackgroundColor = Color.DarkGray }, 2, 3);

            btnDongY_popup_thongbao = new Button { TextColor = Color.Blue, BackgroundColor = Color.Transparent };
            btnDongY_popup_thongbao.Clicked += btnDongY_popup_thongbao_Clicked;
            Place(absPopup_thongbao, btnDongY_popup_thongbao, 2, 4);

            abs.Children.Add(absPopup_thongbao);

            // Đang tải
            grid_loading = new Grid { IsVisible = false };
            FillLayout(grid_loading);
            AddColumns(grid_loading, GridLength.Star, 50, GridLength.Star);
            AddRows(grid_loading, GridLength.Star, 50, GridLength.Star);
            Place(grid_loading, new Label { BackgroundColor = Color.Black, Opacity = 0.5 }, 0, 0, 3, 3);
            imgLoading = new ActivityIndicator { Color = Color.Yellow, BackgroundColor = Color.Transparent };
            Place(grid_loading, imgLoading, 1, 1);
            abs.Children.Add(grid_loading);

            // Mất kết nối
            grid_matketnoi = new Grid { IsVisible = false };
            FillLayout(grid_matketnoi);
            AddColumns(grid_matketnoi, GridLength.Star, Idiom(250, 325), GridLength.Star);
            AddRows(grid_matketnoi, GridLength.Star, Idiom(200, 220), GridLength.Auto, GridLength.Star, Idiom(50, 60), GridLength.Star);
            Place(grid_matketnoi, new Label { BackgroundColor = Color.White }, 0, 0, 3, 6);
            Place(grid_matketnoi, new CachedImage
            {
                DownsampleToViewSize = true,
                Source = "nointernet.png",
                BackgroundColor = Color.Transparent
            }, 1, 1);
            Place(grid_matketnoi, new Label
            {
                Text = "Có lỗi xảy ra. Vui lòng kiểm tra kết nối mạng và thử lại!",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#333333"),
                FontSize = IdiomSize(20, 22)
            }, 1, 2);
            var nutThuLai = new Button
            {
                Padding = new Thickness(0),
                Text = "THỬ LẠI",
                BackgroundColor = Color.Red,
                TextColor = Color.White,
                CornerRadius = 5,
                FontSize = IdiomSize(20, 22)
            };
            nutThuLai.Clicked += BtnThuLaiKetNoi_Clicked;
            Place(grid_matketnoi, nutThuLai, 1, 4);
            abs.Children.Add(grid_matketnoi);

            Content = abs;
        }

        #endregion
    }
}
