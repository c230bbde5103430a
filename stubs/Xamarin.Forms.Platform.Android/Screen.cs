// Stand-in for the phone's screen under Xamarin.Forms' Android renderers: it shows the page in front
// as text and takes the person's commands. It sends Appearing/Disappearing when the page in front
// changes and marks the shown pages platform-enabled, as the renderers do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Android;
using BarcodeScanner.Mobile;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class Screen
    {
        public const string Commands =
            "tap <text|name> | type <name|placeholder> <text|slider value> | enter <name> | pick <row number|text> | " +
            "answer <button> | allow | deny | scan <barcode> | back | show | quit";

        public static Screen Current { get; internal set; }
        static readonly List<AlertArguments> Alerts = new List<AlertArguments>();
        static bool listening;

        readonly AndroidDevice device;
        readonly Application app;
        int toastsShown;

        /// <summary>The page in front, to which Appearing was sent last.</summary>
        public Page Shown { get; private set; }

        internal Screen(AndroidDevice device, Application app)
        {
            this.device = device;
            this.app = app;
            toastsShown = device.Toasts.Count;
            Alerts.Clear();
            Popup.Shown.Clear();
            device.ScreenWaits = () => Alerts.Count > 0 || Popup.Shown.Count > 0;
            device.AfterWork = () => { if (Current == this) Refresh(); };
        }

        internal static void Listen()
        {
            if (listening) return;
            listening = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Screen), Page.AlertSignalName, (page, args) => Alerts.Add(args));
        }

        void Refresh()
        {
            for (int i = 0; i < 10 && app.MainPage != null; i++)
            {
                var modal = app.MainPage.Navigation.ModalStack;
                foreach (var page in new[] { app.MainPage }.Concat(app.MainPage.Navigation.NavigationStack).Concat(modal)
                             .Concat(modal.SelectMany(m => m.Navigation.NavigationStack)).ToList())
                    page.IsPlatformEnabled = true;
                var front = modal.LastOrDefault() ?? app.MainPage;
                while (front is IPageContainer<Page> container && container.CurrentPage != null) front = container.CurrentPage;
                if (front == Shown) return;
                Shown?.SendDisappearing();
                Shown = front;
                front.SendAppearing();
            }
        }

        /// <summary>Runs one command of the person at the screen, waits for the app to settle and
        /// returns what the screen then shows.</summary>
        public string Do(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 2);
            var verb = parts[0];
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (verb)
            {
                case "allow": case "deny":
                    if (device.AskedPermission == null) throw new InvalidOperationException("No permission is asked.");
                    device.AnswerPermission(verb == "allow");
                    break;
                case "back": OnUi(() => { if (Popup.Shown.LastOrDefault() is Popup p && p.IsLightDismissEnabled) p.Dismiss(null); else device.Back(); }); break;
                case "show": case "": break;
                default: OnUi(() => Act(verb, rest)); break;
            }
            device.RunUntilIdle();
            return Show();
        }

        void Act(string verb, string rest)
        {
            switch (verb)
            {
                case "tap": Tap(Find(rest, e => e is Button || e is Label || e is Image)); break;
                case "type":
                    var split = rest.Split(new[] { ' ' }, 2);
                    var typed = split.Length > 1 ? split[1] : "";
                    var field = Find(split[0], e => e is Entry || e is Slider);
                    // The slider jumps straight to the typed value, without the DragStarted and
                    // DragCompleted events that dragging a real Android slider raises.
                    if (field is Slider slider)
                    {
                        slider.Value = double.Parse(typed, CultureInfo.InvariantCulture);
                        break;
                    }
                    var entry = (Entry)field;
                    // The whole text is set in one step between gaining and losing focus, so
                    // TextChanged fires once; typing into a real Android Entry raises it for each
                    // character and leaves the field focused.
                    entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    entry.Text = typed;
                    entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    break;
                case "enter": ((IEntryController)Find(rest, e => e is Entry)).SendCompleted(); break;
                case "pick": Pick(rest); break;
                case "answer":
                    var alert = Alerts.FirstOrDefault() ?? throw new InvalidOperationException("No alert is shown.");
                    if (rest != alert.Accept && rest != alert.Cancel) throw new ArgumentException($"The alert has no button '{rest}'.");
                    Alerts.Remove(alert);
                    alert.SetResult(rest == alert.Accept && alert.Accept != null);
                    break;
                case "scan":
                    ((CameraView)Find(nameof(CameraView), e => e is CameraView)).Detect(rest);
                    break;
                default: throw new ArgumentException($"Unknown command '{verb}'. Commands: {Commands}");
            }
        }

        void OnUi(Action action)
        {
            Exception failure = null;
            device.UiContext.Send(_ => { try { action(); } catch (Exception e) { failure = e; } }, null);
            if (failure != null) throw failure;
        }

        static void Tap(Element target)
        {
            if (target is Button button)
            {
                // A disabled button gives no click, as on Android; an enabled one gets only
                // Clicked here, without the Pressed and Released events of a real touch.
                if (button.IsEnabled) ((IButtonController)button).SendClicked();
                return;
            }
            for (var e = target; e != null; e = e.Parent)
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
            throw new InvalidOperationException("That cannot be tapped.");
        }

        void Pick(string which)
        {
            var list = Views(Top()).Select(v => v.element).FirstOrDefault(e => e is ItemsView || e is ListView)
                       ?? throw new InvalidOperationException("No list is shown.");
            var rows = Rows(list);
            int index = int.TryParse(which, out var n) ? n - 1 : rows.FindIndex(r => r.text == which);
            if (index < 0) index = rows.FindIndex(r => r.text.Contains(which));
            if (index < 0 || index >= rows.Count) throw new ArgumentException($"No row '{which}'.");
            // Only SelectedItem is set here, whatever the SelectionMode; a real tap on a row
            // selects nothing when SelectionMode is None, and on a ListView it also raises
            // ItemTapped, which is never raised here.
            if (list is SelectableItemsView items) items.SelectedItem = rows[index].item;
            else ((ListView)list).SelectedItem = rows[index].item;
        }

        Element Top() => (Element)Popup.Shown.LastOrDefault() ?? Shown;

        Element Find(string key, Func<Element, bool> kind) =>
            Views(Top()).Where(v => kind(v.element)).FirstOrDefault(v => v.name == key || v.text == key || v.element.GetType().Name == key).element
            ?? throw new ArgumentException($"Nothing named or showing '{key}'.");

        /// <summary>The visible views under root, in order, each with its name (x:Name, or the field of its
        /// page that holds it) and its text.</summary>
        List<(Element element, string name, string text)> Views(Element root)
        {
            var names = new Dictionary<Element, string>();
            var result = new List<(Element, string, string)>();
            void Walk(Element e)
            {
                if (e is VisualElement visual && !visual.IsVisible) return;
                if (e is Page || e is Popup || e is TemplatedView || e is Layout && e.GetType().Assembly != typeof(Element).Assembly)
                    foreach (var field in e.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                        if (field.GetValue(e) is Element held && !names.ContainsKey(held)) names[held] = field.Name;
                var name = !string.IsNullOrEmpty(e.StyleId) ? e.StyleId : names.TryGetValue(e, out var n) ? n : TapHandler(e);
                switch (e)
                {
                    case Label label: result.Add((e, name, label.Text ?? label.FormattedText?.ToString() ?? "")); break;
                    case Button button: result.Add((e, name, button.Text)); break;
                    case Entry entry: result.Add((e, name, entry.Text ?? "")); break;
                    case Image image: result.Add((e, name, (image.Source as UriImageSource)?.Uri?.ToString() ?? "")); break;
                    case Slider slider: result.Add((e, name, slider.Value.ToString(CultureInfo.InvariantCulture))); break;
                    case CameraView camera:
                        result.Add((e, name, $"{(camera.IsScanning ? "scanning, " : "")}torch {(camera.TorchOn ? "on" : "off")}, {camera.CameraFacing}, zoom {camera.Zoom.ToString(CultureInfo.InvariantCulture)}"));
                        break;
                    case ItemsView _: case ListView _: result.Add((e, name, "")); break;
                }
                foreach (var child in ((IElementController)e).LogicalChildren.ToList()) Walk(child);
                if (e is Popup popup && popup.Content != null) Walk(popup.Content);
            }
            if (root != null) Walk(root);
            return result;
        }

        /// <summary>An unnamed view that can be tapped goes by the name of its tap handler.</summary>
        static string TapHandler(Element e)
        {
            var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap == null) return "";
            var handlers = typeof(TapGestureRecognizer).GetField("Tapped", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(tap) as Delegate;
            return handlers?.GetInvocationList().First().Method.Name ?? "";
        }

        /// <summary>What each CollectionView was given and the items that a source raising no
        /// CollectionChanged held then: Android's renderer copies such a source when it is set.</summary>
        static readonly ConditionalWeakTable<ItemsView, Tuple<IEnumerable, List<object>>> Copies = new ConditionalWeakTable<ItemsView, Tuple<IEnumerable, List<object>>>();

        /// <summary>A list's rows as its item template shows them (or the items' text without one).</summary>
        static List<(object item, string text)> Rows(Element list)
        {
            var source = (list as ItemsView)?.ItemsSource ?? (list as ListView)?.ItemsSource;
            if (list is ItemsView itemsView && source != null && !(source is INotifyCollectionChanged))
            {
                if (!Copies.TryGetValue(itemsView, out var copy) || copy.Item1 != source)
                    Copies.AddOrUpdate(itemsView, copy = Tuple.Create(source, source.Cast<object>().ToList()));
                source = copy.Item2;
            }
            var template = (list as ItemsView)?.ItemTemplate ?? (list as ListView)?.ItemTemplate;
            var rows = new List<(object, string)>();
            foreach (var item in source ?? new object[0])
            {
                if (template == null) { rows.Add((item, item?.ToString())); continue; }
                var content = template.CreateContent();
                var view = content is ViewCell cell ? cell.View : (View)content;
                view.BindingContext = item;
                var texts = new List<string>();
                void Collect(Element e)
                {
                    if (e is Label label) texts.Add(label.Text);
                    foreach (var child in ((IElementController)e).LogicalChildren) Collect(child);
                }
                Collect(view);
                rows.Add((item, string.Join(" | ", texts)));
            }
            return rows;
        }

        /// <summary>What the screen shows now: the page in front, a popup over it, an alert, a permission
        /// question and the toasts that came since the last look.</summary>
        public string Show()
        {
            var text = new StringBuilder();
            device.UiContext.Send(_ =>
            {
                void Lines(Element root)
                {
                    foreach (var (element, name, value) in Views(root))
                    {
                        text.Append($"  {element.GetType().Name}{(name == "" ? "" : " " + name)}: {value}");
                        if (element is Entry entry && string.IsNullOrEmpty(entry.Text)) text.Append($"({entry.Placeholder})");
                        text.AppendLine();
                        if (element is ItemsView || element is ListView)
                        {
                            var rows = Rows(element);
                            for (int i = 0; i < rows.Count; i++) text.AppendLine($"    {i + 1}) {rows[i].text}");
                            // The empty view is written through its ToString here, not laid out
                            // the way the Android renderer draws a view set as EmptyView.
                            if (rows.Count == 0 && element is ItemsView view && view.EmptyView != null) text.AppendLine($"    ({view.EmptyView})");
                        }
                    }
                }
                text.AppendLine($"[{Shown?.GetType().Name}]");
                Lines(Shown);
                foreach (var popup in Popup.Shown)
                {
                    text.AppendLine($"[popup {popup.GetType().Name}]");
                    Lines(popup);
                }
                foreach (var alert in Alerts)
                    text.AppendLine($"! {alert.Title}: {alert.Message} " + string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"[{b}]")));
            }, null);
            if (device.AskedPermission != null) text.AppendLine($"? allow {device.AskedPermission}? [allow] [deny]");
            lock (device.Toasts)
            {
                foreach (var toast in device.Toasts.Skip(toastsShown)) text.AppendLine($"~ {toast}");
                toastsShown = device.Toasts.Count;
            }
            return text.ToString();
        }
    }
}
