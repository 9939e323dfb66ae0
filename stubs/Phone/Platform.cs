// Stand-in for Xamarin.Forms' platform layer on a phone (what Forms.Init and the renderers do on a
// device): platform services, screen size, animation ticker, system resources and the file that keeps
// Application.Properties between starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    class PlatformServices : IPlatformServices
    {
        readonly UiThread ui;
        public PlatformServices(UiThread ui) { this.ui = ui; }

        public bool IsInvokeRequired => !ui.IsCurrent;
        /// <summary>
        /// Always Light, where a device reports the user's system theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);
        public Ticker CreateTicker() => new NoAnimationTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }
        /// <summary>
        /// Every name gives Color.Default, where a device looks up its platform's named colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// No download is made: any uri yields an empty stream.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());
        /// <summary>
        /// Throws, where a device returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// Prints the uri instead of opening a browser.
        /// </summary>
        public void OpenUriAction(Uri uri) => PhoneHost.Print("Browser: " + uri);
        public void QuitApplication() { }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var phone = PhoneHost.Current;   // a timer ends with its app, when the next phone starts
            timer = new Timer(_ => ui.Post(__ =>
            {
                if (phone != PhoneHost.Current || !callback()) timer.Dispose();
                else timer.Change(interval, Timeout.InfiniteTimeSpan);
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        // Text is measured as a phone would roughly lay it out: a fixed advance a character, wrapped to the width.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double font = 14;
            string text = null;
            if (view is Label label) { font = label.FontSize; text = label.Text ?? label.FormattedText?.ToString(); }
            else if (view is Button button) { font = button.FontSize; text = button.Text; }
            else if (view is Entry entry) { font = entry.FontSize; text = entry.Text ?? entry.Placeholder ?? ""; }
            if (font <= 0) font = 14;
            if (text == null) return new SizeRequest(new Size(40, 40));
            double width = Math.Max(1, text.Length) * font * 0.55, line = font * 1.3;
            int lines = 1;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
            {
                lines = (int)Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }
            return new SizeRequest(new Size(width, lines * line + (view is Label ? 0 : 16)));
        }
    }

    // Animations finish at once, as on a phone with animations turned off.
    class NoAnimationTicker : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(PhoneHost.Width * 2.625, PhoneHost.Height * 2.625);
        public override Size ScaledScreenSize => new Size(PhoneHost.Width, PhoneHost.Height);
        public override double ScalingFactor => 2.625;
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty, where a device supplies the Device.Styles entries, so dynamic resources that name
        /// them find nothing.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Application.Properties kept in a JSON file (MYVEHICLES_PROPERTIES), so the next start reads them back.
    class PropertiesFile : IDeserializer
    {
        static string Path => Environment.GetEnvironmentVariable("MYVEHICLES_PROPERTIES")
            ?? System.IO.Path.Combine(AppContext.BaseDirectory, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> values = File.Exists(Path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(Path))
                : new Dictionary<string, object>();
            return Task.FromResult(values ?? new Dictionary<string, object>());
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(Path, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }
}
