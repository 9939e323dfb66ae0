// Stand-ins for the device services the app gets from DependencyService: local notifications, the
// app store (every purchase and restore answers unpaid), ads (shown as a line of text), the audio
// player (prints the clip it plays) and the toast messages.
using System;
using myvehicles;
using myvehicles.Models;
using myvehicles.Services;
using myvehicles.Structs;
using Xamarin.Forms;

namespace Phone
{
    static class DeviceServices
    {
        public static void Register()
        {
            DependencyService.Register<INotificationManager, Notifications>();
            DependencyService.Register<IInAppService, Store>();
            DependencyService.Register<IAdInterstitial, Interstitial>();
            DependencyService.Register<IAudioPlayerService, AudioPlayer>();
            DependencyService.Register<IMessage, Toast>();
            DependencyService.Register<myvehicles.Model.LogService>();
        }
    }

    class Notifications : INotificationManager
    {
        int next;
        public event EventHandler NotificationReceived;
        public void Initialize() { }
        public int ScheduleNotification(string title, string message)
        {
            PhoneHost.Print("Notification: " + title + " - " + message);
            NotificationReceived?.Invoke(this, new NotificationEventArgs { Title = title, Message = message });
            return ++next;
        }
    }

    /// <summary>The store: nothing is paid for, so no purchase or restore ever owns a product.</summary>
    class Store : IInAppService
    {
        public event Action OnPurchaseProduct;
        public event Action OnRestoreProducts;

        public void PurchaseProduct(string productId) => PhoneHost.Print("Store: " + productId + " not bought (unpaid)");

        public void RestoreProducts()
        {
            PhoneHost.Print("Store: no product to restore");
            OnRestoreProducts?.Invoke();
        }
    }

    class Interstitial : IAdInterstitial
    {
        public void ShowAd() => PhoneHost.Print("Ad: interstitial");
    }

    class AudioPlayer : IAudioPlayerService
    {
        public void Play(string fileName) => PhoneHost.Print("Sound: " + fileName);
    }

    class Toast : IMessage
    {
        public void ShortAlert(string message) => PhoneHost.Print("Toast: " + message);
        public void LongAlert(string message) => PhoneHost.Print("Toast: " + message);
        public void LongAlert1(string title, string message, string button) => PhoneHost.Print("Toast: " + title + " - " + message);
    }
}
