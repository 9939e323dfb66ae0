// Stand-in for the phone itself: it boots Forms with the platform stand-ins, registers the device
// services, points the app at the backend, starts App and shows its current page as numbered text.
// The commands (tap, type, date, pick, back, yes/no) reach the app through Xamarin.Forms' own calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class ScreenItem
    {
        public int Number;
        public string Kind, Name, Text;
        public Element Element;
        public ListView List;
        public int Row = -1;
        public override string ToString() =>
            Number + ". " + Kind + (Name != null ? " " + Name : "") + (Text != null ? ": " + Text : "");
    }

    public class PhoneHost
    {
        public const double Width = 411, Height = 823;
        static UiThread ui;
        static readonly object printLock = new object();
        public static PhoneHost Current { get; private set; }

        /// <summary>Everything the phone printed since it started: alerts, sounds, ads, browser, notifications.</summary>
        public readonly List<string> Output = new List<string>();
        public myvehicles.App App { get; private set; }
        AlertArguments question;

        public static void Print(string line)
        {
            lock (printLock)
            {
                Console.WriteLine(line);
                Current?.Output.Add(line);
            }
        }

        static void Boot()
        {
            if (ui != null) return;
            ui = new UiThread();
            Device.PlatformServices = new PlatformServices(ui);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesFile>();
            DeviceServices.Register();
            MessagingCenter.Subscribe<Page, AlertArguments>(printLock, "Xamarin.SendAlert", (page, args) =>
            {
                Print("[" + args.Title + "] " + args.Message + (args.Accept != null ? "  (yes: " + args.Accept + " / no: " + args.Cancel + ")" : ""));
                // An alert with only a cancel button is answered at once, as soon as it is
                // printed, whereas DisplayAlert on a device waits until the user dismisses it.
                if (args.Accept == null) args.SetResult(false);
                else Current.question = args;
            });
        }

        /// <summary>Starts the app against the backend at <paramref name="api"/> and waits for its first screen.</summary>
        public static PhoneHost Start(string api)
        {
            Boot();
            var phone = new PhoneHost();
            Current = phone;
            myvehicles.ConstantsUrl.BaseAddress = api;
            myvehicles.ConstantsUrl.ThinItemsUrl = api + "/api/thinItems/{0}";
            ui.Send(_ =>
            {
                phone.App = new myvehicles.App();
                var page = phone.App.MainPage;
                page.IsPlatformEnabled = true;   // as a renderer does: DisplayAlert is sent only then
                page.Layout(new Rectangle(0, 0, Width, Height));
                if (page is ContentPage content && content.Content != null) content.Content.IsPlatformEnabled = true;
                page.ForceLayout();   // as a renderer does: lays out the content the page set while being sized
                phone.App.SendStart();
                page.SendAppearing();
            }, null);
            phone.Wait();
            return phone;
        }

        public void Sleep() { ui.Send(_ => App.SendSleepAsync().Wait(), null); Wait(); }

        void Wait() => ui.WaitIdle(() => question != null);

        public Page Page => ui.Invoke(() => App.MainPage);

        /// <summary>The visible elements of the current page, in tree order, numbered from 1.</summary>
        public List<ScreenItem> Screen() => ui.Invoke(() =>
        {
            var items = new List<ScreenItem>();
            var names = new Dictionary<Element, string>();
            Walk(App.MainPage, items, names);
            for (int i = 0; i < items.Count; i++) items[i].Number = i + 1;
            return items;
        });

        public string Show()
        {
            var text = new StringBuilder();
            foreach (var item in Screen()) text.AppendLine(item.ToString());
            if (question != null) text.AppendLine("? [" + question.Title + "] " + question.Message + " (yes/no)");
            return text.ToString();
        }

        static void Walk(Element element, List<ScreenItem> items, Dictionary<Element, string> names)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            if (element.GetType().Assembly == typeof(myvehicles.App).Assembly)
                foreach (var field in element.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(element) is Element named && !names.ContainsKey(named))
                        names[named] = field.Name;
            names.TryGetValue(element, out var name);
            bool tappable = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            // An element without a name shows the handler it is wired to, e.g. "(btnBack_Clicked)".
            if (name == null)
            {
                var handler = Handler(element, "Clicked") ?? (tappable ? Handler(((View)element).GestureRecognizers.OfType<TapGestureRecognizer>().First(), "Tapped") : null);
                if (handler != null) name = "(" + handler + ")";
            }
            string kind = null, text = null;
            switch (element)
            {
                case Label label: kind = "Label"; text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text; break;
                case Entry entry: kind = "Entry"; text = string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.Text; break;
                case Editor editor: kind = "Editor"; text = editor.Text; break;
                case Button button: kind = "Button"; text = button.Text; break;
                case ImageButton imageButton: kind = "ImageButton"; text = (imageButton.Source as FileImageSource)?.File; break;
                case Xamarin.Forms.Maps.Map map:
                    kind = "Map";
                    var centre = map.VisibleRegion?.Center;
                    text = (centre == null ? "" : centre.Value.Latitude.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture) + "," + centre.Value.Longitude.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture))
                        + " pins: " + string.Join(", ", map.Pins.Select(p => p.Label));
                    break;
                case myvehicles.AdMobView ad: kind = "Ad"; text = "banner " + ad.AdUnitId; break;
                case Switch sw: kind = "Switch"; text = sw.IsToggled ? "on" : "off"; break;
                case Picker picker: kind = "Picker"; text = picker.SelectedItem?.ToString(); break;
                case DatePicker datePicker: kind = "DatePicker"; text = datePicker.Date.ToString("yyyy-MM-dd"); break;
                case ListView list:
                    var cells = list.TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                        items.Add(new ScreenItem { Kind = "Row", Name = name + "[" + i + "]", Text = CellText(cells[i]), Element = cells[i], List = list, Row = i });
                    return;
            }
            if (kind == "Label" && string.IsNullOrEmpty(text) && !tappable) kind = null;
            if (kind == null && tappable) kind = "Tap";
            if (kind != null)
                items.Add(new ScreenItem { Kind = kind + (tappable && kind != "Tap" ? "(tap)" : ""), Name = name, Text = text, Element = element });
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, items, names);
        }

        static string Handler(object source, string eventName)
        {
            for (var type = source.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    return (field.GetValue(source) as Delegate)?.GetInvocationList().Select(d => d.Method.Name).FirstOrDefault(n => !n.StartsWith("<"));
            }
            return null;
        }

        static string CellText(Cell cell)
        {
            if (cell is TextCell textCell) return textCell.Text + (textCell.Detail != null ? " | " + textCell.Detail : "");
            if (!(cell is ViewCell viewCell) || viewCell.View == null) return "";
            var texts = new List<ScreenItem>();
            Walk(viewCell.View, texts, new Dictionary<Element, string>());
            return string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t.Text) && (t.Kind.StartsWith("Label") || t.Kind.StartsWith("Button"))).Select(t => t.Text));
        }

        ScreenItem Item(int number)
        {
            var item = Screen().FirstOrDefault(i => i.Number == number);
            if (item == null) throw new ArgumentException("no element " + number + " on the screen");
            return item;
        }

        /// <summary>The number of the first visible element with this name, or whose text contains this text.</summary>
        public int Find(string nameOrText)
        {
            var items = Screen();
            var item = items.FirstOrDefault(i => i.Name == nameOrText || i.Name == "(" + nameOrText + ")") ?? items.FirstOrDefault(i => i.Text != null && i.Text.Contains(nameOrText));
            if (item == null) throw new ArgumentException("'" + nameOrText + "' is not on the screen:\n" + Show());
            return item.Number;
        }

        void Do(Action action) { ui.Send(_ => action(), null); Wait(); }

        public void Tap(int number)
        {
            var item = Item(number);
            Do(() =>
            {
                switch (item.Element)
                {
                    case Cell _: item.List.NotifyRowTapped(item.Row, (Cell)item.Element); return;
                    case Button button: ((IButtonController)button).SendClicked(); return;
                    case ImageButton imageButton: imageButton.SendClicked(); return;
                    case Switch sw: sw.IsToggled = !sw.IsToggled; return;
                }
                foreach (var tap in ((View)item.Element).GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped((View)item.Element);
            });
        }

        public void Type(int number, string text)
        {
            var item = Item(number);
            Do(() =>
            {
                var input = (InputView)item.Element;
                ((IElementController)input).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                // The whole text is set in one step, so TextChanged fires once with the full text
                // rather than once a keystroke as typing on a device would.
                input.Text = text;
                if (input is Entry entry) ((IEntryController)entry).SendCompleted();
                ((IElementController)input).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            });
        }

        public void Date(int number, DateTime date)
        {
            var item = Item(number);
            Do(() =>
            {
                var picker = (DatePicker)item.Element;
                ((IElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                // The date is set without opening the picker dialog, so there is no way to cancel
                // the choice as a device user could.
                picker.Date = date;
                ((IElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            });
        }

        public void Pick(int number, int index)
        {
            var item = Item(number);
            Do(() => ((Picker)item.Element).SelectedIndex = index);
        }

        /// <summary>
        /// The bool that SendBackButtonPressed returns is ignored, so a back press the page does
        /// not handle leaves the app on screen, where a device's back key would close it.
        /// </summary>
        public void Back() => Do(() => App.MainPage.SendBackButtonPressed());

        public void Answer(bool yes)
        {
            var args = question ?? throw new InvalidOperationException("no question on the screen");
            question = null;
            Do(() => args.SetResult(yes));
        }

        /// <summary>Runs the phone's timers for a while (the app's own StartTimer callbacks).</summary>
        public void Idle(TimeSpan time) { System.Threading.Thread.Sleep(time); Wait(); }

        public void Run(System.Action<PhoneHost> action) => Do(() => action(this));
    }
}
