/*
 * A content view that fetches news items from a remote data call, shows them in a list and passes
 * navigation to its host through events. The constructor sizes list rows from the font setting and
 * pads the top row for the device's notch or status area. LoadAsync then sets the localized title,
 * fetches and parses the items, and binds them to the list. Button and tap handlers only raise
 * events. Back, TaoMoi, SelectedItem and ThongBao are raised with Invoke, so each needs a
 * subscriber by then.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading.Tasks;
using myvehicles.StaticClasses;
using myvehicles.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace myvehicles.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongBaoCuaAdminView : ContentView
    {
        public event EventHandler Back;
        public event EventHandler BackRaDangNhap;
        public event EventHandler TaoMoi;
        public event EventHandler SelectedItem;
        public event EventHandler ThongBao;
        private double w;
        private ObservableCollection<TinTucModel> TinTucModel_ { get; set; }



        public ThongBaoCuaAdminView()
        {
            InitializeComponent();
            var fonsize = Settings.fonsize;
            // Rows are six times the font size; a fonsize of 14 gives 84, and the cast drops any
            // fraction.
            lst.RowHeight = (int)(fonsize * 6);
            // 10 stays the padding for iOS phones with h_myvehicles below 812 and for all iOS
            // tablets.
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
                    // Non-iOS phones add the notch height, so a notch of 24 gives 34.
                    row_trencung.Height = 10 + Settings.Height_Notch;
                }
            }
            else
            {
                if(Device.RuntimePlatform != "iOS")
                {
                    if(Settings.Height_Notch <= 0)
                    {
                        // Non-iOS tablets without a notch get 20 plus Height_Notch; a value of 0
                        // gives 20.
                        row_trencung.Height = 20 + Settings.Height_Notch;
                    }
                    else
                    {
                        row_trencung.Height = 10 + Settings.Height_Notch;
                    }
                    
                }
            }
            
        }
        public async Task LoadAsync(double w)
        {
            double fonsize = Settings.fonsize;
            this.w = w;
            // If NgonNgu matches neither value, the title is left as it is.
            if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "Tin nóng";
            }
            else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
            {
                lbTitle.Text = "News";
            }
            var api_tinhtrang = await App.ThinManager.GetDataAsync("49❖0");
            // A null Id is a failed fetch: it is sent once more, then ThongBao shows the failure
            // (the message text as its sender) and the list is left as it was.
            if (api_tinhtrang.Id == null)
            {
                api_tinhtrang = await App.ThinManager.GetDataAsync("49❖0");
                if (api_tinhtrang.Id == null)
                {
                    if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                        ThongBao.Invoke("Có lỗi xảy ra. Vui lòng kiểm tra kết nối mạng và thử lại!", null);
                    else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                        ThongBao.Invoke("An error occurred. Please check your network connection and try again!", null);
                    return;
                }
            }
            // The response's name field holds a JSON table. Each row must have noidung, tieude,
            // id_tintuc, anh and time columns, and the Convert calls throw on a non-numeric id or
            // an unparseable time.
            var data_tinhtrang = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(api_tinhtrang.name);
            TinTucModel_ = new ObservableCollection<TinTucModel>();
            for (int i = 0; i < data_tinhtrang.Rows.Count; i++)
            {
                var noidung = data_tinhtrang.Rows[i]["noidung"].ToString();
                var tieude = data_tinhtrang.Rows[i]["tieude"].ToString();

                TinTucModel_.Add(new TinTucModel()
                {
                    id_tintuc = Convert.ToInt32(data_tinhtrang.Rows[i]["id_tintuc"].ToString()),
                    tieude = tieude,
                    noidung = noidung,
                    anh = data_tinhtrang.Rows[i]["anh"].ToString(),
                    ThoiGian = Convert.ToDateTime(data_tinhtrang.Rows[i]["time"].ToString()).ToString("HH:mm dd/MM/yy"),
                    fontsize = fonsize * 0.8,
                    fontsize2 = fonsize * 0.7,
                });


            }
            // Each load binds a fresh collection, replacing the earlier items rather than
            // appending to them.
            lst.ItemsSource = TinTucModel_;
            data_tinhtrang.Dispose();
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            // The list is emptied before Back is raised, so no old items show if the view is
            // reused.
            lst.ItemsSource = null;
            Back.Invoke(null, null);
        }

        private void btnMoi_Clicked(object sender, EventArgs e)
        {
            TaoMoi.Invoke(null, null);
        }

        private void Lst_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                var item = (TinTucModel)e.Item;
                // The tapped item's id_tintuc is passed as the event sender, boxed as an int.
                SelectedItem.Invoke(item.id_tintuc, null);
            }
        }
    }
}
