// Stand-in for the phone and the app's Android head: it gives Xamarin.Forms its platform services,
// registers this machine as the IDeviceInfo, enables the pages so their alerts and action sheets
// reach it, and starts the App. Instead of drawing, it prints the screen as text and takes typed
// commands (see README.md). The UI thread is a queue that is run after each command.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AiForms.Renderers;
using ElraVia;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Phone
    {
        static readonly MainThread mainThread = new MainThread();
        static readonly List<object> dialogs = new List<object>();
        static bool initialized;

        readonly ConditionalWeakTable<object, Cell> rows = new ConditionalWeakTable<object, Cell>();
        readonly List<(string Name, Action Tap)> taps = new List<(string, Action)>();
        readonly List<(string Name, Action Tap)> icons = new List<(string, Action)>();
        readonly List<(string Name, Entry Entry)> entries = new List<(string, Entry)>();
        readonly List<CellBase> cells = new List<CellBase>();
        Application app;

        /// <summary>
        /// What the Android head does before the app runs, then a new App; returns the screen.
        /// </summary>
        public string Start()
        {
            return Run(() =>
            {
                if (!initialized)
                {
                    Device.PlatformServices = new PhonePlatformServices(mainThread);
                    Device.SetIdiom(TargetIdiom.Phone);
                    DependencyService.Register<ISystemResourcesProvider, PhoneResources>();
                    DependencyService.Register<IDeviceInfo, PhoneDeviceInfo>();
                    MessagingCenter.Subscribe<Page, AlertArguments>(dialogs, "Xamarin.SendAlert", (page, alert) => dialogs.Add(alert));
                    MessagingCenter.Subscribe<Page, ActionSheetArguments>(dialogs, "Xamarin.ShowActionSheet", (page, sheet) => dialogs.Add(sheet));
                    initialized = true;
                }

                // A started app has no alert or popup open yet.
                dialogs.Clear();
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync();

                app = new App();
            });
        }

        /// <summary>
        /// Runs one typed command and returns the screen after it, with a '?' line first when the
        /// command could not be done.
        /// </summary>
        public string Command(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            string problem = null;
            var screen = Run(() => problem = Do(words[0].ToLowerInvariant(), rest));
            return problem == null ? screen : "? " + problem + Environment.NewLine + screen;
        }

        string Do(string verb, string rest)
        {
            if (dialogs.Count > 0 && verb != "answer")
                return "answer the " + (dialogs[0] is AlertArguments ? "alert" : "action sheet") + " first";

            switch (verb)
            {
                case "type":
                    var entry = Pick(entries, rest, out var text);
                    if (entry.Item2 == null)
                        return "no entry " + rest;
                    entry.Item2.Text = text;
                    return null;
                case "tap":
                    return Tap(taps, rest, "nothing to tap called ");
                case "icon":
                    return Tap(icons, rest, "no row with an icon called ");
                case "set":
                    return Set(rest);
                case "pick":
                    return PickItems(rest);
                case "answer":
                    return Answer(rest);
                case "outside":
                    var popups = PopupNavigation.Instance.PopupStack;
                    if (popups.Count == 0)
                        return "no popup is open";
                    popups[popups.Count - 1].SendBackgroundClick();
                    return null;
                case "back":
                    return Back();
                default:
                    return "commands: type, tap, icon, set, pick, answer, outside, back, quit";
            }
        }

        string Tap(List<(string Name, Action Tap)> targets, string name, string problem)
        {
            var target = Pick(targets, name, out var left);
            if (target.Item2 == null || left.Length > 0)
                return problem + name;
            target.Item2();
            return null;
        }

        string Set(string rest)
        {
            var cell = Pick(cells.Select(x => (x.Title ?? string.Empty, x)).ToList(), rest, out var value).Item2;
            switch (cell)
            {
                case AiForms.Renderers.EntryCell entryCell:
                    entryCell.ValueText = value;
                    return null;
                case AiForms.Renderers.SwitchCell switchCell when value == "on" || value == "off":
                    switchCell.On = value == "on";
                    return null;
                case DatePickerCell dateCell when DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date):
                    dateCell.Date = date;
                    return null;
                case null:
                    return "no cell " + rest;
                default:
                    return "a " + cell.GetType().Name + " does not take " + value;
            }
        }

        string PickItems(string rest)
        {
            var picker = Pick(cells.OfType<AiForms.Renderers.PickerCell>().Select(x => (x.Title ?? string.Empty, x)).ToList(), rest, out var names).Item2;
            if (picker == null)
                return "no picker " + rest;

            var items = picker.ItemsSource.Cast<object>().Select(x => (ItemName(picker, x), x)).ToList();
            var selected = new ObservableCollection<object>();
            foreach (var name in names.Split(',').Select(x => x.Trim()))
            {
                var item = Pick(items, name, out var left);
                if (item.Item2 == null || left.Length > 0)
                    return picker.Title + " has no item " + name;
                selected.Add(item.Item2);
            }

            if (picker.MaxSelectedNumber > 0 && selected.Count > picker.MaxSelectedNumber)
                return picker.Title + " takes at most " + picker.MaxSelectedNumber;

            picker.SelectedItems = selected;
            return null;
        }

        string Answer(string button)
        {
            if (dialogs.Count == 0)
                return "no alert or action sheet is open";

            switch (dialogs[0])
            {
                case AlertArguments alert when Same(button, alert.Accept) || Same(button, alert.Cancel):
                    dialogs.RemoveAt(0);
                    alert.SetResult(Same(button, alert.Accept));
                    return null;
                case ActionSheetArguments sheet when SheetButtons(sheet).Any(x => Same(button, x)):
                    dialogs.RemoveAt(0);
                    sheet.SetResult(SheetButtons(sheet).First(x => Same(button, x)));
                    return null;
                default:
                    return "no button " + button;
            }
        }

        string Back()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                var popup = popups[popups.Count - 1];
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.RemovePageAsync(popup);
                return null;
            }

            var modals = app.MainPage.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                    app.MainPage.Navigation.PopModalAsync();
                return null;
            }

            return app.MainPage.SendBackButtonPressed() ? null : "this is the first page (the phone would leave the app)";
        }

        static IEnumerable<string> SheetButtons(ActionSheetArguments sheet)
        {
            return sheet.Buttons.Concat(new[] { sheet.Cancel, sheet.Destruction }).Where(x => x != null);
        }

        static bool Same(string typed, string name)
        {
            return name != null && string.Equals(typed.Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The target whose name the text starts with (the longest such name; a quoted name, a
        /// row number or the start of a name also do), and what follows it in the text.
        /// </summary>
        static (string, T) Pick<T>(List<(string, T)> targets, string text, out string rest)
        {
            rest = string.Empty;
            if (text.StartsWith("\"") && text.IndexOf('"', 1) > 0)
            {
                var end = text.IndexOf('"', 1);
                rest = text.Substring(end + 1).Trim();
                text = text.Substring(1, end - 1);
                return targets.FirstOrDefault(x => Same(text, x.Item1));
            }

            foreach (var target in targets.Where(x => x.Item1.Length > 0).OrderByDescending(x => x.Item1.Length))
            {
                if (Same(text, target.Item1))
                    return target;
                if (text.StartsWith(target.Item1 + " ", StringComparison.OrdinalIgnoreCase))
                {
                    rest = text.Substring(target.Item1.Length + 1).Trim();
                    return target;
                }
            }

            var whole = targets.FirstOrDefault(x => text.Length > 0 && x.Item1.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            if (whole.Item1 != null)
                return whole;

            var word = text.Split(' ')[0];
            rest = text.Substring(word.Length).Trim();
            return targets.FirstOrDefault(x => word.Length > 0 && x.Item1.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        string Run(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(mainThread);
            try
            {
                action();
                do
                {
                    foreach (var page in Pages())
                        page.IsPlatformEnabled = true;
                }
                while (mainThread.RunPending());
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            return Screen();
        }

        IEnumerable<Page> Pages()
        {
            var pages = new List<Page> { app.MainPage };
            pages.AddRange(app.MainPage.Navigation.NavigationStack);
            pages.AddRange(app.MainPage.Navigation.ModalStack);
            pages.AddRange(PopupNavigation.Instance.PopupStack);
            return pages;
        }

        Page TopPage()
        {
            var modals = app.MainPage.Navigation.ModalStack;
            if (modals.Count > 0)
                return modals[modals.Count - 1];
            // Like the Android renderer, the top of the navigation stack is shown; CurrentPage can
            // lag behind a push queued before the page had a NavigationPage.
            return app.MainPage.Navigation.NavigationStack.LastOrDefault() ?? app.MainPage;
        }

        /// <summary>
        /// The top page, then an open popup and an open alert or action sheet over it. Only what is
        /// on top can be used.
        /// </summary>
        public string Screen()
        {
            taps.Clear();
            icons.Clear();
            entries.Clear();
            cells.Clear();

            var screen = new StringBuilder();
            var page = TopPage();
            screen.AppendLine("== " + page.Title);
            Show(page, screen);
            foreach (var item in page.ToolbarItems)
            {
                screen.AppendLine("(toolbar) " + item.Text);
                taps.Add((item.Text, () => ((IMenuItemController)item).Activate()));
            }

            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                taps.Clear();
                icons.Clear();
                entries.Clear();
                cells.Clear();
                screen.AppendLine("-- popup --");
                Show(popup, screen);
            }

            if (dialogs.Count > 0 && dialogs[0] is AlertArguments alert)
            {
                screen.AppendLine("-- alert: " + alert.Title + " --");
                screen.AppendLine(alert.Message);
                screen.AppendLine(string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(x => x != null).Select(x => "[" + x + "]")));
            }
            else if (dialogs.Count > 0 && dialogs[0] is ActionSheetArguments sheet)
            {
                screen.AppendLine("-- action sheet: " + sheet.Title + " --");
                screen.AppendLine(string.Join(" ", SheetButtons(sheet).Select(x => "[" + x + "]")));
            }

            return screen.ToString();
        }

        void Show(Element element, StringBuilder screen)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            switch (element)
            {
                case Entry entry:
                    var name = entry.Placeholder ?? string.Empty;
                    screen.AppendLine("Entry " + name + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text));
                    entries.Add((name, entry));
                    return;
                case Label label when !string.IsNullOrEmpty(label.Text):
                    screen.AppendLine(label.Text);
                    return;
                case Button button when !string.IsNullOrEmpty(button.Text) && button.TextColor != Color.Transparent:
                    screen.AppendLine("[" + button.Text + "]");
                    taps.Add((button.Text, () => ((IButtonController)button).SendClicked()));
                    return;
                case ActivityIndicator indicator when indicator.IsRunning:
                    screen.AppendLine("(busy)");
                    return;
                case WebView webView:
                    screen.AppendLine("WebView: " + (webView.Source as UrlWebViewSource)?.Url);
                    return;
                case ListView list:
                    ShowRows(list, screen);
                    return;
                case AiForms.Renderers.SettingsView settings:
                    foreach (var cell in settings.Root.SelectMany(x => x))
                        ShowCell(cell, screen);
                    return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
                Show(child, screen);
        }

        void ShowRows(ListView list, StringBuilder screen)
        {
            var index = 0;
            foreach (var item in list.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var row = index++;
                var cell = rows.GetValue(item, x => Realize(list, x));
                var texts = new List<string>();
                var buttons = new List<Button>();
                if (cell is TextCell textCell)
                    texts.Add(textCell.Text);
                if (cell is ViewCell viewCell)
                    Collect(viewCell.View, texts, buttons);

                var number = (row + 1).ToString(CultureInfo.InvariantCulture);
                var rowText = string.Join(" - ", texts.Where(x => !string.IsNullOrEmpty(x)));
                screen.AppendLine(number + ". " + rowText + (buttons.Count > 0 ? " (icon)" : string.Empty));
                Action tap = () => list.NotifyRowTapped(row, cell);
                taps.Add((number, tap));
                taps.Add((rowText, tap));
                foreach (var button in buttons)
                {
                    icons.Add((number, () => ((IButtonController)button).SendClicked()));
                    icons.Add((rowText, () => ((IButtonController)button).SendClicked()));
                }
            }
        }

        static Cell Realize(ListView list, object item)
        {
            var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
            var cell = template?.CreateContent() as Cell ?? new TextCell { Text = item?.ToString() };
            cell.BindingContext = item;
            return cell;
        }

        static void Collect(Element element, List<string> texts, List<Button> buttons)
        {
            if (element is Label label)
                texts.Add(label.Text);
            if (element is Button button && button.IsVisible)
                buttons.Add(button);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Collect(child, texts, buttons);
        }

        void ShowCell(CellBase cell, StringBuilder screen)
        {
            cells.Add(cell);
            var description = string.IsNullOrEmpty(cell.Description) || cell.Description == cell.Title ? string.Empty : "   (" + cell.Description + ")";
            switch (cell)
            {
                case AiForms.Renderers.EntryCell entryCell:
                    screen.AppendLine(cell.Title + ": " + (string.IsNullOrEmpty(entryCell.ValueText) ? "<" + entryCell.Placeholder + ">" : entryCell.ValueText) + description);
                    break;
                case AiForms.Renderers.SwitchCell switchCell:
                    screen.AppendLine(cell.Title + ": " + (switchCell.On ? "on" : "off") + description);
                    break;
                case DatePickerCell dateCell:
                    screen.AppendLine(cell.Title + ": " + dateCell.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + description);
                    break;
                case AiForms.Renderers.PickerCell picker:
                    var selected = (picker.SelectedItems?.Cast<object>() ?? Enumerable.Empty<object>()).Select(x => ItemName(picker, x)).ToList();
                    var items = picker.ItemsSource.Cast<object>().Select(x => ItemName(picker, x)).Select(x => selected.Contains(x) ? "*" + x : x);
                    screen.AppendLine(cell.Title + ": " + string.Join(", ", items) + description);
                    break;
                default:
                    screen.AppendLine(cell.Title);
                    break;
            }
        }

        static string ItemName(AiForms.Renderers.PickerCell picker, object item)
        {
            var member = item?.GetType().GetProperty(picker.DisplayMember ?? string.Empty);
            return (member != null ? member.GetValue(item) : item)?.ToString() ?? string.Empty;
        }
    }

    /// <summary>
    /// The UI thread: work posted to it waits until the phone runs it after a command.
    /// </summary>
    class MainThread : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object)> work = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback callback, object state) => work.Enqueue((callback, state));

        public override void Send(SendOrPostCallback callback, object state) => callback(state);

        public bool RunPending()
        {
            var ran = false;
            while (work.TryDequeue(out var next))
            {
                next.Item1(next.Item2);
                ran = true;
            }
            return ran;
        }
    }

    class PhonePlatformServices : IPlatformServices
    {
        readonly MainThread mainThread;

        public PhonePlatformServices(MainThread mainThread)
        {
            this.mainThread = mainThread;
        }

        public bool IsInvokeRequired => SynchronizationContext.Current != mainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The theme is fixed at Light here. On Android, Xamarin.Forms reports the device's
        /// night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => mainThread.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(x => x.ToString("x2", CultureInfo.InvariantCulture)));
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

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is not passed on, so a cancelled download still runs to its end.
        /// Android's platform services pass the token to the request.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);

        /// <summary>
        /// Isolated storage is refused with an exception here. Xamarin.Forms on Android hands back
        /// a store in the app's private storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The phone stand-in has no isolated storage");

        /// <summary>
        /// Opening a link only prints it here. On Android the URI is handed to the system, which
        /// opens it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("Opening " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => mainThread.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every native size is zero here. The Android platform measures the view's native renderer
        /// instead.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    /// <summary>
    /// Nothing is drawn, so animations do not tick.
    /// </summary>
    class PhoneTicker : Ticker
    {
        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    class PhoneResources : ISystemResourcesProvider
    {
        /// <summary>
        /// The system resources are empty here, so Device.Styles keys such as TitleStyle do not
        /// resolve. Android's resources provider does define these keys.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// This machine as the device: its machine id, architecture, host name and OS; no Wi-Fi.
    /// </summary>
    class PhoneDeviceInfo : IDeviceInfo
    {
        public string DeviceUniqueId() => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;

        public string Model() => RuntimeInformation.OSArchitecture.ToString();

        public string DeviceName() => Dns.GetHostName();

        public string SystemName() => RuntimeInformation.OSDescription;

        public string SSID() => string.Empty;
    }
}
