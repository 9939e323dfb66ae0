using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using myvehicles.ViewModels;
namespace myvehicles
{
    public partial class App : Application
    {
        public static InAppViewModel ViewModel;
        public static Service.ThinItemManager ThinManager { get; private set; }
        // State of the add-car wizard (ThemOto_ThuCongView.ObdWizard.cs): its step, the current and default car ids,
        // the car being added and the stored account setting.
        public static int dem_ThemOto;
        public static int iIdOto;
        public static int iIdDef;
        public static Models.CapNhatThemOto_ViewModel item_ThemOto = new Models.CapNhatThemOto_ViewModel();
        public static Models.QuanLyCaiDat SettingM = new Models.QuanLyCaiDat();
        private INotificationManager notificationManager;
        public App()
        {
           
            ViewModel = new InAppViewModel();
            // State that OnSleep saved into this same Properties dictionary is read back here,
            // before any page is built.
            ViewModel.RestoreState(Current.Properties);
            InitializeComponent();
            ThinManager = new Service.ThinItemManager();
            // DependencyService.Get returns one shared instance by default, so this initialized
            // manager is the one whose events are wired below.
            DependencyService.Get<INotificationManager>().Initialize();
            MainPage = new MainPage();
            notificationManager = DependencyService.Get<INotificationManager>();
            notificationManager.NotificationReceived += (sender, eventArgs) =>
            {
                _ = (NotificationEventArgs)eventArgs;
            };
        }
        private void HandleConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {

            Type curpage = MainPage.GetType();
            // Either connection state leads to a fresh MainPage, but only when another page type
            // is showing; an existing main page stays.
            if (e.IsConnected && curpage != typeof(MainPage))
            {
                MainPage = new MainPage();
            }
            else if (!e.IsConnected && curpage != typeof(MainPage))
            {
                MainPage = new MainPage();
            }
        }
        protected override void OnStart()
        {
            // Connectivity changes are handled only once the app has started.
            CrossConnectivity.Current.ConnectivityChanged += HandleConnectivityChanged;
        }

        protected override void OnSleep()
        {
            ViewModel.SaveState(Current.Properties);
        }

        protected override void OnResume()
        {
          
            if (Device.RuntimePlatform == "iOS")
            {
                var current = Connectivity.NetworkAccess;
            }
        }
         
        private void ThongBao_BenNgoai(string tieude, string noidung)
        {
            string title = tieude;
            string message = noidung;
            notificationManager.ScheduleNotification(title, message);
        }
    }
}
