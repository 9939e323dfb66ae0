/*
 * Builds an expense-entry form entirely in code and fills it from local settings and SQLite.
 * InitComponents runs InitializeComponent to build the view tree, then sizes the controls and
 * reads the currency setting. GetData_LoaiLaiXe fills the form in two steps: it first sets the
 * income/expense mode from a stored setting, then loads a vehicle row through DataAccess. Each
 * value is pushed to the parent TaoMoi_ChiTieu through UpdateChiTieu, so Parent must be that type
 * or every cast throws InvalidCastException. Timers use the shared flags checkLoading, StopTimer
 * and checkConnection to hide the loading overlay or show the lost-connection screen.
 */
using myvehicles.Classes;
using myvehicles.Model;
using myvehicles.Services;
using myvehicles.Views;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;
using FFImageLoading.Forms;

namespace myvehicles.CustomViews
{
    public partial class TaoMoi_ChiTieuView : ContentView
    {
        /// <summary>
        /// Height of the top row, captured in load_ChiTieu and restored on iOS when
        /// ShowLoading(false) hides the overlay.
        /// </summary>
        double row_trencung_old = 0;
        /// <summary>
        /// InitializeComponent must run first because CalculateSize and loadCURRENT write to
        /// controls it creates; calling them earlier hits null fields.
        /// </summary>
        private void InitComponents()
        {
            InitializeComponent();

            CalculateSize();

            // On iOS the top row starts collapsed; ShowLoading(false) later restores it from
            // row_trencung_old.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                row_trencung.Height = 0;
            }


            loadCURRENT();
        }
        private bool checkError = false;
        /// <summary>
        /// An empty currency setting is replaced with "m2m" and written back, so later reads find a
        /// value. The comparison trims and lowercases, so " M2M " also takes the first branch.
        /// </summary>
        private void loadCURRENT()
        {
            string _curren = CrossSettings.Current.GetValueOrDefault(SettingKey.key_CURRENCY, "");

            if (String.IsNullOrEmpty(_curren))
            {
                _curren = "m2m";
                CrossSettings.Current.AddOrUpdateValue(SettingKey.key_CURRENCY, "m2m");
            }

            if (_curren.Trim().ToLower() == "m2m")
            {
                b1 = 1;
                b2 = Int32.MaxValue;
            }
            else
            {
                b1 = 500;
                b2 = 10000000;
            }
            // MaxLength is the digit count of b2: Int32.MaxValue (2147483647) gives 10 and
            // 10000000 gives 8. This replaces the 11 set when the entry is built.
            txtSoTien.MaxLength = b2.ToString().Length;
        }
        /// <summary>
        /// Header heights: a screen width of 400 gives (400-290)/4 = 27.5, raised to the floor of
        /// 60; a width of 600 gives 77.5. Loading box: 400/6 ≈ 66.7, raised to 70, with the
        /// indicator 15 smaller at 55.
        /// </summary>
        void CalculateSize()
        {
            double height1 = Math.Max((MainPage.width_screen - 290) / 4, 60);
            lbTitle_combobox1.HeightRequest = height1;
            lbTitle_combobox2.HeightRequest = height1;

            double height = Math.Max((MainPage.width_screen - 0) / 6, 70);
            grid_loading.WidthRequest = height;
            grid_loading.HeightRequest = height;
            imgLoading.WidthRequest = height - 15;
            imgLoading.HeightRequest = height - 15;
        }
        /// <summary>
        /// Resets the back arrows: the white image for the main header and the dark one for both
        /// selection overlays.
        /// </summary>
        private void load_ImageBackDefault()
        {
            btnBack.Source = ImageSource.FromFile("back_muiten_trang.png");
            btnBack_combobox1.Source = "back_muiten_den.png";
            btnBack_combobox2.Source = "back_muiten_den.png";
        }
        /// <summary>
        /// After time seconds, if nothing has set checkLoading yet, the callback hides the loading
        /// overlay and sets checkLoading. A later Start_TimeOut_CheckConnection callback then skips
        /// its error screen. Device.StartTimer fires again for as long as the callback returns
        /// true, so the return of StopTimer decides whether it repeats.
        /// </summary>
        private void Start_TimeOut_Loading(long time)
        {
            Device.StartTimer(TimeSpan.FromSeconds(time), () =>
            {
                if (checkLoading == false)
                {
                    grid_loading.IsVisible = false;
                    StopTimer = true;
                    checkLoading = true;

                }
                return StopTimer;
            });
        }
        /// <summary>
        /// One-shot: it hides the lost-connection screen after time seconds, and returning false
        /// ends the timer.
        /// </summary>
        private void Start_TimeOut_ErrorInternet(long time)
        {
            Device.StartTimer(TimeSpan.FromSeconds(time), () =>
            {
                grid_matketnoi.IsVisible = false;
                return false;
            });
        }
        /// <summary>
        /// Shared by all timers. The first callback that finds checkLoading false handles the
        /// timeout and sets both flags, so the other timers' branches do nothing.
        /// </summary>
        private bool StopTimer = false;
        private bool checkLoading = false;
        /// <summary>
        /// After 10 seconds, if loading has not been marked done, the lost-connection screen
        /// replaces the loading overlay.
        /// </summary>
        private void Start_TimeOut_CheckConnection()
        {
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                if (checkLoading == false)
                {
                    grid_matketnoi.IsVisible = true;
                    grid_loading.IsVisible = false;
                    StopTimer = true;
                    checkLoading = true;

                }
                return StopTimer;
            });
        }
        /// <summary>
        /// Starts true so the first Start_TimeOut_ConnectionChange tick reloads the data; the tick
        /// then clears it, so later ticks do not reload again.
        /// </summary>
        private bool checkConnection = true;
        /// <summary>
        /// Two seconds after it starts, it shows the loading overlay and reloads the mode and
        /// vehicle through GetData_LoaiLaiXe with checkSourceFirst cleared.
        /// </summary>
        private void Start_TimeOut_ConnectionChange()
        {
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                if (checkConnection == true)
                {
                    checkSourceFirst = false;

                    ShowLoading(true);

                    GetData_LoaiLaiXe(false);
                    checkConnection = false;
                }
                return StopTimer;
            });
        }

        /// <summary>
        /// Records which index each overlay was opened with; set in LoadData_Combobox1 and
        /// LoadData_Combobox2.
        /// </summary>
        private int index_combobox1 = 0;
        private int index_combobox2 = 0;

        private bool checkSourceFirst = false;
        private double b1 = 1;
        private double b2 = Int32.MaxValue;

        bool checkLoading_one = false;
        bool checkLoading_two = false;
        bool checkLoading_three = false;

        /// <summary>
        /// Clears the three loading-stage flags together.
        /// </summary>
        private void SourceFalse()
        {
            checkLoading_one = false;
            checkLoading_two = false;
            checkLoading_three = false;
        }

        /// <summary>
        /// Spinner colours keyed 1 to 6. r.Next(1, 7) excludes its upper bound, so every draw is
        /// 1–6 and always matches a key.
        /// </summary>
        Dictionary<int, Color> dictLoading = new Dictionary<int, Color>()
        {
            { 1, Color.Red },
            { 2, Color.Yellow },
            { 3, Color.Blue },
            { 4, Color.Purple },
            { 5, Color.Orange },
            { 6, Color.Lime }
        };
        Random r = new Random();
        /// <summary>
        /// Showing collapses the top row, reveals the overlay and starts the indicator in a random
        /// colour. Hiding reverses this, but restores the row height only on iOS.
        /// </summary>
        private async void ShowLoading(bool show)
        {
            if (show == true)
            {
                row_trencung.Height = 0;
                grid_loading.IsVisible = show;

                var rc = r.Next(1, 7);
                imgLoading.Color = dictLoading[rc];
                imgLoading.IsVisible = true;
                imgLoading.IsRunning = true;
            }
            else
            {
                imgLoading.IsVisible = false;
                imgLoading.IsRunning = false;
                grid_loading.IsVisible = false;
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    // row_trencung_old is set in load_ChiTieu; if hiding happens before that runs,
                    // the row stays at 0.
                    row_trencung.Height = row_trencung_old;

                }
            }
        }

        private void BtnCauHoi_Clicked(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Back navigation is delegated to the parent TaoMoi_ChiTieu.
        /// </summary>
        private void OnBack()
        {
            ((TaoMoi_ChiTieu)this.Parent).OnBack();
        }
        /// <summary>
        /// Loads the income/expense mode first, then the vehicle.
        /// </summary>
        private async void GetData_LoaiLaiXe(bool checkloai = true)
        {
            load_loaichitieu();

            LoadData_CarFromSqlite();

        }
        /// <summary>
        /// A key_Chi value of 0 highlights btnThu and sets the income texts. Any other value,
        /// including the default -1, highlights btnChi. Either way the parent's LoaiChiTieu is
        /// reset with id -1, so any earlier choice is cleared when the mode changes.
        /// </summary>
        private void load_ChiTieu()
        {
            load_ImageBackDefault();
            int _Chi = CrossSettings.Current.GetValueOrDefault(SettingKey.key_Chi, -1);
            if (_Chi == 0)
            {
                btnChi.BackgroundColor = Color.Transparent;
                btnChi.TextColor = new Color(0.2, 0.6, 1, 1);

                btnThu.TextColor = Color.White;
                btnThu.BackgroundColor = new Color(0.2, 0.6, 1, 1);

                lbLoaiChiTieu.Text = "- Chọn khoản thu -";
                lbTitle.Text = "THÊM KHOẢN THU";

                ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("LoaiChiTieu", "khoản thu", -1);
            }
            else
            {
                btnThu.BackgroundColor = Color.Transparent;
                btnThu.TextColor = new Color(0.2, 0.6, 1, 1);

                btnChi.TextColor = Color.White;
                btnChi.BackgroundColor = new Color(0.2, 0.6, 1, 1);

                lbLoaiChiTieu.Text = "- Chọn chi phí -";
                lbTitle.Text = "THÊM CHI PHÍ";
                ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("LoaiChiTieu", "chi phí", -1);
            }
            // Captured after InitComponents has already collapsed the row on iOS, so on that
            // platform this stores 0.
            row_trencung_old = row_trencung.Height.Value;
        }
        /// <summary>
        /// The confirm action is handed to the parent's CheckAndShow and awaited.
        /// </summary>
        private async void btnDongY_Clicked(object sender, EventArgs e)
        {
            await ((TaoMoi_ChiTieu)this.Parent).CheckAndShow();
        }
        /// <summary>
        /// When both key_xedayu and key_id_myvehicles are -1, all cars are read. Otherwise
        /// _GetCAR_DEFAULT(car) is tried first and falls back to all cars if it returns no rows.
        /// Because only car is passed, key_xedayu set with car still -1 calls _GetCAR_DEFAULT(-1).
        /// </summary>
        private void LoadData_CarFromSqlite()
        {
            DataTable dt = new DataTable();
            int xed = CrossSettings.Current.GetValueOrDefault(SettingKey.key_xedayu, -1);
            int car = CrossSettings.Current.GetValueOrDefault(SettingKey.key_id_myvehicles, -1);

            if (xed == -1 && car == -1)
            {
                dt = DataAccess._GetCAR();
            }
            else
            {
                dt = DataAccess._GetCAR_DEFAULT(car);
                if (dt.Rows.Count == 0)
                    dt = DataAccess._GetCAR();
            }

            // Only a result with exactly one row fills the vehicle. Zero or several rows leave it
            // blank, for example when _GetCAR returns every stored car.
            if (dt.Rows.Count == 1)
            {
                load_Car(dt);
            }
            else
            {
                load_Car_Unknown();
            }

        }
        private void load_loaichitieu(bool checkloai = true)
        {
            load_ChiTieu();
        }
        /// <summary>
        /// Blanks every vehicle span and sends the parent empty values with id -1, except SoKm,
        /// which is sent as "100".
        /// </summary>
        void load_Car_Unknown()
        {
            lbTenXe.Text = "";
            lbGach2.Text = "";
            lbBienSo.Text = "";
            lbGach3.Text = "";
            lbSokm.Text = "";
            lbLoaiXe.Text = "";
            lbGach1.Text = "";

            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("LoaiXe", "", -1);
            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("TenXe", "", -1);
            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("NhanHieu", "", -1);
            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("BienSo", "");
            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("MaSoLanh", "");
            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("SoKm", "100");
        }
        /// <summary>
        /// Fills the vehicle only when the table has a row; otherwise it blanks the vehicle.
        /// </summary>
        void load_Car(DataTable dt)
        {
            if (dt.Rows.Count > 0)
            {
                load_Car_OK(dt);
            }
            else
            {
                load_Car_Unknown();
            }
        }
        /// <summary>
        /// Reads every value from the first row. int.Parse throws FormatException if id, loai_xe or
        /// ma_hang_xe is not integer text.
        /// </summary>
        void load_Car_OK(DataTable dt)
        {
            lbTenXe.Text = dt.Rows[0]["name"].ToString();
            lbBienSo.Text = dt.Rows[0]["bien_so_xe"].ToString();

            // The row's xa_hoi_ca_nhan value is stored in settings under key_Car_loai.
            CrossSettings.Current.AddOrUpdateValue(SettingKey.key_Car_loai, dt.Rows[0]["xa_hoi_ca_nhan"].ToString());
            switch (dt.Rows[0]["loai_xe"].ToString())
            {
                case "1":
                    lbLoaiXe.Text = "Xe 4 bánh";
                    break;
                case "2":
                    lbLoaiXe.Text = "Xe máy";
                    break;
                case "3":
                    lbLoaiXe.Text = "Xe 6 bánh";
                    break;
                case "4":
                    lbLoaiXe.Text = "Xe tải";
                    break;
                case "5":
                    lbLoaiXe.Text = "Xe mô tô ba bánh";
                    break;
                default:
                    lbLoaiXe.Text = "";
                    break;
            }

            // lbGach3 shows a separator only when lbGach2 and the plate are both non-empty.
            // lbGach2 starts as " - " and is emptied only by load_Car_Unknown.
            if (lbGach2.Text != "" && lbBienSo.Text != "")
                lbGach3.Text = " - ";
            else
                lbGach3.Text = "";

            // The km value is cut at the first '.', so "12345.6" becomes "12345"; with no dot the
            // whole string is used. The parent and key_SoKm always receive the same string.
            int ss = dt.Rows[0]["km"].ToString().IndexOf('.');
            if (ss < 0)
            {
                ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("SoKm", dt.Rows[0]["km"].ToString());
                CrossSettings.Current.AddOrUpdateValue(SettingKey.key_SoKm, dt.Rows[0]["km"].ToString());
            }
            else
            {
                ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("SoKm", dt.Rows[0]["km"].ToString().Substring(0, ss));
                CrossSettings.Current.AddOrUpdateValue(SettingKey.key_SoKm, dt.Rows[0]["km"].ToString().Substring(0, ss));
            }
            // Saving this id makes the next LoadData_CarFromSqlite call take the _GetCAR_DEFAULT
            // path for this car.
            CrossSettings.Current.AddOrUpdateValue(SettingKey.key_id_myvehicles, int.Parse(dt.Rows[0]["id"].ToString()));
            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("LoaiXe", lbLoaiXe.Text, int.Parse(dt.Rows[0]["loai_xe"].ToString()));
            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("TenXe", lbTenXe.Text, int.Parse(dt.Rows[0]["id"].ToString()));
            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("NhanHieu", dt.Rows[0]["ten_nhan_hieu"].ToString(), int.Parse(dt.Rows[0]["ma_hang_xe"].ToString()));
            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("BienSo", lbBienSo.Text);
            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("MaSoLanh", dt.Rows[0]["ma_so_lanh"].ToString());
        }

        public bool isQTT = false;
        public bool checkload = false;
        /// <summary>
        /// Sends the chosen date to the parent in dd/MM/yyyy, the same pattern the picker displays.
        /// </summary>
        private void dteThoiGian_DateSelected(object sender, DateChangedEventArgs e)
        {
            ((TaoMoi_ChiTieu)this.Parent).UpdateChiTieu("ThoiGian", dteThoiGian.Date.ToString("dd/MM/yyyy"));
        }


        /// <summary>
        /// Opens the first overlay. Index 0 or 1 sets its title, and any other index keeps the
        /// previous title. The 26 items are built only on the first open; checkload_combobox1 makes
        /// later opens reuse the existing ItemsSource.
        /// </summary>
        private void LoadData_Combobox1(int index)
        {
            index_combobox1 = index;
            IsVisible_gridCombobox1(true);

            if (index == 0)
                lbTitle_combobox1.Text = "NỘI DUNG NP";
            else if (index == 1)
                lbTitle_combobox1.Text = "NỘI DUNG TN";

            checkAdd_combobox1 = true;

            if (checkload_combobox1 == false)
            {
                List<GetData_PhanThuHoiDict> source1 = new List<GetData_PhanThuHoiDict>();
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 1,
                    DisplayName = "Đổ dầu nhớt"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 2,
                    DisplayName = "Nạp tiền điện thoại"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 3,
                    DisplayName = "Ăn uống"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 4,
                    DisplayName = "Bảo trì - sửa chữa"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 5,
                    DisplayName = "Đổ dầu nhớt xe"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 6,
                    DisplayName = "Sửa chữa lốp xe"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 7,
                    DisplayName = "Thay lọc gió"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 8,
                    DisplayName = "Thay lọc nhớt"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 9,
                    DisplayName = "Thay nước mát, nước rửa"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 10,
                    DisplayName = "Thay lốp xe"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 11,
                    DisplayName = "Thay bố thắng"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 12,
                    DisplayName = "Thay cát bi"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 13,
                    DisplayName = "Thay nhông sên dĩa"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 14,
                    DisplayName = "Tài chính"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 15,
                    DisplayName = "Phí đường bộ"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 16,
                    DisplayName = "Phí đường biển"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 17,
                    DisplayName = "Phí đường sông"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 18,
                    DisplayName = "Phí sửa chữa"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 19,
                    DisplayName = "Phí ra vào cảng"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 20,
                    DisplayName = "Phí cảng phí bến"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 21,
                    DisplayName = "Phí nhâm hàng"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 22,
                    DisplayName = "Phí gạo sữa ( hàng lỏng)"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 23,
                    DisplayName = "Phí dỡ hàng"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 24,
                    DisplayName = "Phí làm hàng"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 25,
                    DisplayName = "Xăng"
                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 26,
                    DisplayName = "Dầu diezen"
                });

                LoadData_PhanThuHoiDict(lst_combobox1, source1, 1);
                checkload_combobox1 = true;
            }
        }
        /// <summary>
        /// checkload_combobox1 guards one-time list building. checkSelected_combobox1 is cleared
        /// each time the list is assigned.
        /// </summary>
        private bool checkload_combobox1 = false;
        private bool checkSelected_combobox1 = false;
        private bool checkAdd_combobox1 = true;
        /// <summary>
        /// Copies source1 into a new list before assigning it, so the ListView holds its own list
        /// while the item objects stay shared.
        /// </summary>
        private void LoadData_PhanThuHoiDict(ListView listView1, List<GetData_PhanThuHoiDict> source1, int index)
        {
            checkSelected_combobox1 = false;
            List<GetData_PhanThuHoiDict> source2 = new List<GetData_PhanThuHoiDict>();
            foreach (var v in source1)
                source2.Add(v);

            listView1.ItemsSource = source2;
        }


        public CustomEntry txtSoTien;
        /// <summary>
        /// Finishing amount entry closes both selection overlays.
        /// </summary>
        private void txtSoTien_Completed(object sender, EventArgs e)
        {
            IsVisible_gridCombobox1(false);
            IsVisible_gridCombobox2(false);
        }
        /// <summary>
        /// Showing an overlay also sizes its top row: 470, or 530 when NotchisExist is true, plus
        /// 40 on iOS. A notched iOS device gets 570. Hiding sets the row to 0.
        /// </summary>
        private void IsVisible_gridCombobox1(bool show)
        {
            gridCombobox1.IsVisible = show;
            if (show == true)
            {
                row_gridCombobox1.Height = Calculate_size(470, 530) + (Device.RuntimePlatform == Device.iOS ? 40 : 0);
            }
            else
            {
                row_gridCombobox1.Height = 0;
            }
        }

        private void IsVisible_gridCombobox2(bool show)
        {
            gridCombobox2.IsVisible = show;
            if (show == true)
            {
                row_gridCombobox2.Height = Calculate_size(470, 530) + (Device.RuntimePlatform == Device.iOS ? 40 : 0);

            }
            else
            {
                row_gridCombobox2.Height = 0;
            }
        }

        /// <summary>
        /// Returns size2 when NotchisExist is true, otherwise size1.
        /// </summary>
        private double Calculate_size(int size1, int size2)
        {
            return NotchisExist ? size2 : size1;
        }
        /// <summary>
        /// Writes the SQLite database path to the debug log.
        /// </summary>
        private void Button_Database_Clicked(object sender, EventArgs e)
        {
            MyDebug.Log($"Database {DataAccess.DataPath}");
        }

        private void Txt_Completed(object sender, EventArgs e)
        {

        }

        private void btnTraCuu_Clicked(object sender, EventArgs e)
        {

        }

        #region Combobox 2

        public bool NotchisExist { get; set; }
        public double row_cot_giua_old = 0;
        /// <summary>
        /// Opens the second overlay under a fixed title. Its five items are built once, guarded by
        /// checkload_combobox2, the same way as the first list.
        /// </summary>
        private void LoadData_Combobox2(int index)
        {
            index_combobox2 = index;

            IsVisible_gridCombobox2(true);


            checkAdd_combobox2 = true;

            lbTitle_combobox2.Text = "LOẠI CHI PHÍ";


            if (checkload_combobox2 == false)
            {
                List<GetData_PhanThuHoiDict> source1 = new List<GetData_PhanThuHoiDict>();
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 1,
                    DisplayName = "Tổng số",

                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 2,
                    DisplayName = "Nạp tiền điện thoại"

                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 3,
                    DisplayName = "Đổ dầu nhớt"

                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 4,
                    DisplayName = "Ăn uống"

                });
                source1.Add(new GetData_PhanThuHoiDict()
                {
                    Id = 5,
                    DisplayName = "Bảo trì - sửa chữa"

                });

                LoadData_BaoTriSuaChuaDict(lst_combobox2, source1, 1);
                checkload_combobox2 = true;
            }
        }

        private bool checkload_combobox2 = false;
        private bool checkSelected_combobox2 = false;
        private bool checkAdd_combobox2 = true;
        /// <summary>
        /// Matches LoadData_PhanThuHoiDict but clears checkSelected_combobox2; the new list gives
        /// the ListView its own instance.
        /// </summary>
        private void LoadData_BaoTriSuaChuaDict(ListView listView, List<GetData_PhanThuHoiDict> source1, int index)
        {
            checkSelected_combobox2 = false;
            List<GetData_PhanThuHoiDict> source2 = new List<GetData_PhanThuHoiDict>();
            foreach (var v in source1)
                source2.Add(v);

            listView.ItemsSource = source2;
        }

        #endregion

        #region Layout

        /// <summary>
        /// Layout fields, all assigned in InitializeComponent and later read by the sizing, loading
        /// and data methods.
        /// </summary>
        private AbsoluteLayout abs;
        private RowDefinition row_trencung;
        private Label lbTitle;
        private Image btnBack;
        private ColumnDefinition cot_giua;
        private Button btnChi;
        private Button btnThu;
        private Frame btnLoaiChiTieu;
        private Label lbLoaiChiTieu;
        private Frame btnChonXe;
        private Label lbThongTinChung;
        private Label lbThongTinChung_2;
        private Span lbLoaiXe;
        private Span lbGach1;
        private Span lbTenXe;
        private Span lbGach2;
        private Span lbBienSo;
        private Span lbGach3;
        private Span lbSokm;
        private Label lbThoiGian;
        private DatePicker dteThoiGian;
        private Label lbSoTien;
        private Button btnHuy;
        private Button btnTraCuu;
        private Grid gridCombobox1;
        private RowDefinition row_gridCombobox1;
        private Label lbTitle_combobox1;
        private CachedImage btnBack_combobox1;
        private ListView lst_combobox1;
        private Grid gridCombobox2;
        private RowDefinition row_gridCombobox2;
        private Label lbTitle_combobox2;
        private CachedImage btnBack_combobox2;
        private ListView lst_combobox2;
        private Grid grid_loading;
        private ActivityIndicator imgLoading;
        private Grid grid_matketnoi;

        /// <summary>
        /// Builds the view tree in code. The AbsoluteLayout stacks the main form, both selection
        /// overlays, the loading overlay and the lost-connection screen, each filling the whole
        /// area; later children draw on top. Row and column sizes switch between phone and tablet
        /// values through IdiomLength and IdiomSize.
        /// </summary>
        private void InitializeComponent()
        {
            // Main page
            row_trencung = new RowDefinition();
            var gridMain = new Grid
            {
                ColumnSpacing = 5,
                RowSpacing = 0,
                BackgroundColor = Color.Transparent,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = IdiomLength(70, 90) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = IdiomLength(70, 90) }
                },
                RowDefinitions =
                {
                    row_trencung,
                    new RowDefinition { Height = IdiomLength(40, 50) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            FillAbsolute(gridMain);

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
            AddToGrid(gridMain, lbTitle, 1, 0, 1, 3);

            btnBack = new Image
            {
                Source = "back_muiten_trang.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 15, 30, 5)
            };
            AddToGrid(gridMain, btnBack, 1, 0);

            var btnBackArea = new Button { BackgroundColor = Color.Transparent };
            btnBackArea.Clicked += btnBack_Clicked;
            AddToGrid(gridMain, btnBackArea, 0, 0, 2);

            AddToGrid(gridMain, new Label { BackgroundColor = Color.FromRgb(238, 238, 238) }, 2, 0, 1, 3);

            var gridNoiDung = new Grid
            {
                Margin = new Thickness(5, 0, 5, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 10 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 200 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 10 }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = 30 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // Form
            cot_giua = new ColumnDefinition();
            var gridForm = new Grid
            {
                RowSpacing = 20,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    cot_giua,
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var gridChiThu = new Grid
            {
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 120 },
                    new ColumnDefinition { Width = 0 },
                    new ColumnDefinition { Width = 120 },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            btnChi = new Button
            {
                CornerRadius = 5,
                BorderColor = new Color(0.2, 0.6, 1, 1),
                TextColor = new Color(0.2, 0.6, 1, 1),
                BorderWidth = 1
            };
            btnChi.Clicked += btnChi_Clicked;
            AddToGrid(gridChiThu, btnChi, 0, 1);
            btnThu = new Button
            {
                CornerRadius = 5,
                BorderColor = new Color(0.2, 0.6, 1, 1),
                TextColor = new Color(0.2, 0.6, 1, 1),
                BorderWidth = 1
            };
            btnThu.Clicked += btnThu_Clicked;
            AddToGrid(gridChiThu, btnThu, 0, 3);
            AddToGrid(gridForm, gridChiThu, 0, 0, 1, 3);

            btnLoaiChiTieu = new Frame
            {
                CornerRadius = 5,
                BorderColor = Color.DarkGray,
                HasShadow = false,
                BackgroundColor = Color.White,
                WidthRequest = 150
            };
            OnTap(btnLoaiChiTieu, btnLoaiChiTieu_Clicked);
            AddToGrid(gridForm, btnLoaiChiTieu, 1, 0, 1, 3);

            var imgLoaiChiTieu = new Image
            {
                Source = "down.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5, 15, 10, 15),
                HorizontalOptions = LayoutOptions.End
            };
            OnTap(imgLoaiChiTieu, btnLoaiChiTieu_Clicked);
            AddToGrid(gridForm, imgLoaiChiTieu, 1, 0, 1, 3);

            lbLoaiChiTieu = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(20, 0, 20, 0),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            OnTap(lbLoaiChiTieu, btnLoaiChiTieu_Clicked);
            AddToGrid(gridForm, lbLoaiChiTieu, 1, 0, 1, 3);

            btnChonXe = new Frame
            {
                CornerRadius = 5,
                BorderColor = Color.DarkGray,
                HasShadow = false,
                BackgroundColor = Color.White
            };
            OnTap(btnChonXe, btnChonXe_Clicked);
            AddToGrid(gridForm, btnChonXe, 2, 0, 1, 3);

            var imgChonXe = new Image
            {
                Source = "down.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5, 25, 10, 25),
                HorizontalOptions = LayoutOptions.End
            };
            OnTap(imgChonXe, btnChonXe_Clicked);
            AddToGrid(gridForm, imgChonXe, 2, 0, 1, 3);

            lbThongTinChung = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(20, 0, 20, 0),
                TextColor = Color.Gray
            };
            OnTap(lbThongTinChung, btnChonXe_Clicked);
            AddToGrid(gridForm, lbThongTinChung, 2, 0, 1, 3);

            lbLoaiXe = new Span { TextColor = Color.FromRgb(0, 95, 89) };
            lbGach1 = new Span { TextColor = Color.Black, Text = " - " };
            lbTenXe = new Span { TextColor = Color.FromRgb(0, 164, 159) };
            lbGach2 = new Span { TextColor = Color.Black, Text = " - " };
            lbBienSo = new Span { TextColor = Color.FromRgb(233, 73, 34) };
            lbGach3 = new Span { TextColor = Color.Black, Text = " - " };
            lbSokm = new Span { TextColor = Color.FromRgb(91, 12, 12) };
            lbThongTinChung_2 = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(25, 0, 25, 0),
                FormattedText = new FormattedString
                {
                    Spans = { lbLoaiXe, lbGach1, lbTenXe, lbGach2, lbBienSo, lbGach3, lbSokm }
                }
            };
            OnTap(lbThongTinChung_2, btnChonXe_Clicked);
            AddToGrid(gridForm, lbThongTinChung_2, 2, 0, 1, 3);

            lbThoiGian = new Label
            {
                Text = "",
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent
            };
            AddToGrid(gridForm, lbThoiGian, 3, 0);

            AddToGrid(gridForm, new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                CornerRadius = 3,
                BorderColor = Color.DarkGray
            }, 3, 1);

            dteThoiGian = new DatePicker
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Format = "dd/MM/yyyy"
            };
            AddToGrid(gridForm, dteThoiGian, 3, 1);

            lbSoTien = new Label
            {
                Text = "",
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent
            };
            AddToGrid(gridForm, lbSoTien, 4, 0);

            AddToGrid(gridForm, new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                CornerRadius = 3,
                BorderColor = Color.DarkGray
            }, 4, 1);

            txtSoTien = new CustomEntry
            {
                MaxLength = 11,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                PlaceholderColor = Color.Gray,
                BackgroundColor = Color.Transparent,
                Keyboard = Keyboard.Numeric,
                Text = "0"
            };
            txtSoTien.SetValue(CustomEntry.BorderWitdhProperty, 0d);
            txtSoTien.TextChanged += txtSoTien_TextChanged;
            AddToGrid(gridForm, txtSoTien, 4, 1);

            var gridNut = new Grid
            {
                Margin = new Thickness(0, 10, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 120 },
                    new ColumnDefinition { Width = 10 },
                    new ColumnDefinition { Width = 120 },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            btnHuy = new Button
            {
                BackgroundColor = Color.DarkRed,
                CornerRadius = 5,
                BorderWidth = 1,
                BorderColor = Color.WhiteSmoke,
                TextColor = Color.White,
                Padding = new Thickness(0)
            };
            btnHuy.Clicked += btnHuy_Clicked;
            AddToGrid(gridNut, btnHuy, 0, 1);
            btnTraCuu = new Button
            {
                BackgroundColor = Color.DarkGray,
                CornerRadius = 5,
                BorderWidth = 1,
                BorderColor = Color.WhiteSmoke,
                TextColor = Color.White,
                IsEnabled = false,
                Padding = new Thickness(0)
            };
            btnTraCuu.Clicked += Button_Clicked;
            AddToGrid(gridNut, btnTraCuu, 0, 3);
            AddToGrid(gridForm, gridNut, 5, 0, 1, 3);

            AddToGrid(gridNoiDung, new ScrollView { Content = gridForm }, 1, 0, 1, 5);
            AddToGrid(gridMain, gridNoiDung, 2, 0, 1, 3);

            // Selection lists
            gridCombobox1 = CreateCombobox(out row_gridCombobox1, out lbTitle_combobox1, out btnBack_combobox1, out lst_combobox1,
                BtnBack_combobox1_Clicked, Lst_combobox1_ItemTapped);
            gridCombobox2 = CreateCombobox(out row_gridCombobox2, out lbTitle_combobox2, out btnBack_combobox2, out lst_combobox2,
                BtnBack_combobox2_Clicked, Lst_combobox2_ItemTapped);
            lst_combobox1.ItemTemplate = new DataTemplate(new XeTemplate().LoadDataTemplate);
            lst_combobox2.ItemTemplate = new DataTemplate(new NoiDungTemplate().LoadDataTemplate);

            // Loading overlay
            grid_loading = new Grid
            {
                IsVisible = false,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 50 },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            FillAbsolute(grid_loading);
            AddToGrid(grid_loading, new Label { BackgroundColor = Color.Black, Opacity = 0.5 }, 0, 0, 3, 3);
            imgLoading = new ActivityIndicator
            {
                Color = Color.Yellow,
                BackgroundColor = Color.Transparent
            };
            AddToGrid(grid_loading, imgLoading, 1, 1);

            // Lost connection screen
            grid_matketnoi = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = IdiomLength(250, 325) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = IdiomLength(200, 220) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = IdiomLength(50, 60) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            FillAbsolute(grid_matketnoi);
            AddToGrid(grid_matketnoi, new Label { BackgroundColor = Color.White }, 0, 0, 6, 3);
            AddToGrid(grid_matketnoi, new CachedImage
            {
                DownsampleToViewSize = true,
                Source = "nointernet.png",
                BackgroundColor = Color.Transparent
            }, 1, 1);
            AddToGrid(grid_matketnoi, new Label
            {
                Text = "Có lỗi xảy ra. Vui lòng kiểm tra kết nối mạng và thử lại!",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromRgb(51, 51, 51),
                FontSize = IdiomSize(20, 22)
            }, 2, 1);
            var btnThuLai = new Button
            {
                Padding = new Thickness(0),
                Text = "THỬ LẠI",
                BackgroundColor = Color.Red,
                TextColor = Color.White,
                CornerRadius = 5,
                FontSize = IdiomSize(20, 22)
            };
            btnThuLai.Clicked += BtnThuLaiKetNoi_Clicked;
            AddToGrid(grid_matketnoi, btnThuLai, 4, 1);

            abs = new AbsoluteLayout
            {
                Children = { gridMain, gridCombobox1, gridCombobox2, grid_loading, grid_matketnoi }
            };
            Content = abs;
        }

        /// <summary>
        /// Builds a full-screen selection overlay: a title row with a back arrow, then a list of
        /// items, whose row template the caller sets. The caller receives the row, title, back image and list
        /// through out parameters.
        /// </summary>
        private Grid CreateCombobox(out RowDefinition row, out Label title, out CachedImage back, out ListView list,
            EventHandler backClicked, EventHandler<ItemTappedEventArgs> itemTapped)
        {
            // This top row starts without a height; IsVisible_gridCombobox1 or
            // IsVisible_gridCombobox2 sets it when the overlay opens and resets it to 0 when it
            // closes.
            row = new RowDefinition();
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = IdiomLength(70, 90) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = IdiomLength(70, 90) }
                },
                RowDefinitions =
                {
                    row,
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            // The overlay covers the whole AbsoluteLayout like the other layers.
            FillAbsolute(grid);

            // A disabled white button spanning the first two rows and all three columns forms the
            // header background behind the title and arrow.
            AddToGrid(grid, new Button
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                BorderWidth = 0,
                IsEnabled = false
            }, 0, 0, 2, 3);

            title = new Label
            {
                Text = "",
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = IdiomSize(17, 19)
            };
            AddToGrid(grid, title, 1, 0, 1, 3);

            back = new CachedImage
            {
                DownsampleToViewSize = true,
                Source = "back_muiten_den.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(15, 15, 0, 15),
                HorizontalOptions = LayoutOptions.Start
            };
            AddToGrid(grid, back, 1, 0);

            // Added after the arrow image and spanning the first two rows of column 0, this
            // transparent button sits on top of the arrow and receives its taps.
            var backArea = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderWidth = 0
            };
            backArea.Clicked += backClicked;
            AddToGrid(grid, backArea, 0, 0, 2);

            // With SelectionMode set to None, taps still raise ItemTapped but leave no selected
            // row. The TextCell template bound to DisplayName is a default, and the callers in
            // InitializeComponent replace it.
            list = new ListView
            {
                BackgroundColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None,
                RowHeight = 50,
                ItemTemplate = new DataTemplate(() =>
                {
                    var cell = new TextCell();
                    cell.SetBinding(TextCell.TextProperty, "DisplayName");
                    return cell;
                })
            };
            list.ItemTapped += itemTapped;
            AddToGrid(grid, list, 2, 0, 1, 3);

            return grid;
        }

        /// <summary>
        /// OnIdiom converts implicitly to the value for the current device idiom; only the Phone
        /// and Tablet values are set here.
        /// </summary>
        private static GridLength IdiomLength(double phone, double tablet)
        {
            return new OnIdiom<GridLength> { Phone = phone, Tablet = tablet };
        }

        private static double IdiomSize(double phone, double tablet)
        {
            return new OnIdiom<double> { Phone = phone, Tablet = tablet };
        }

        /// <summary>
        /// The attached row, column and span properties are set before the view is added; both
        /// spans default to 1.
        /// </summary>
        private static void AddToGrid(Grid grid, View view, int row, int column, int rowSpan = 1, int columnSpan = 1)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetRowSpan(view, rowSpan);
            Grid.SetColumnSpan(view, columnSpan);
            grid.Children.Add(view);
        }

        /// <summary>
        /// With all flags proportional, bounds of (0, 0, 1, 1) make the view start at the top-left
        /// corner and fill the whole AbsoluteLayout.
        /// </summary>
        private static void FillAbsolute(View view)
        {
            AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(view, new Rectangle(0, 0, 1, 1));
        }

        /// <summary>
        /// Each call adds its own tap recognizer. The type-picker frame, its icon and its label all
        /// receive one with the same handler, so tapping any of them runs it.
        /// </summary>
        private static void OnTap(View view, EventHandler handler)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += handler;
            view.GestureRecognizers.Add(tap);
        }

        #endregion
    }
}
