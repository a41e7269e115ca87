// The phone: starts the app on the stand-in platform (Platform.cs), shows the visible page as text
// and carries out taps and typing given as one-line commands. Program.cs wires it to the console;
// the tests call it directly:
//
//   Phone.SetUp();                      // the platform, once (Start does it too)
//   var phone = Phone.Start();          // a new App each call (a restart)
//   Console.Write(phone.Screen());      // the visible page, actionable controls numbered [1], [2], ...
//   phone.Do("2");                      // tap control 2; see Do for all commands
//   phone.Do($"type {phone.Find("Training Max")} 200");
//   phone.Alerts, phone.PendingAlert, phone.AnswerAlert   // alerts shown, waiting, answered
//
// Use it synchronously from one thread (no await): the app's work, await continuations included,
// runs on that thread whenever Start and Do pump the main loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using PrivoLia;
using PrivoLia.ObnoxiousCrossPlatformInterfaces;
using PrivoLia.Views;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>A bad command: no such control, or the wrong kind of control for the command.</summary>
    public class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }

    public class Phone
    {
        static MainLoop _loop;
        static Phone _current;
        static readonly object AlertSubscriber = new object();

        readonly Queue<AlertArguments> _pending = new Queue<AlertArguments>();
        List<Shown> _controls = new List<Shown>();
        Page _shown;
        VisualElement _focused; // the element with the focus (the phone's keyboard), if any

        class Shown { public object Target; public string Text; }

        /// <summary>A row of a ListView (the menu): tapping it selects its item.</summary>
        class ListRow { public ListView List; public object Item; }

        /// <summary>The running app.</summary>
        public App App { get; private set; }

        /// <summary>Every alert shown since Start, oldest first (Title, Message, Accept, Cancel).</summary>
        public List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        /// <summary>
        /// Answers each alert as it comes: true for the accept button, false for cancel. When null
        /// (the default) an alert waits on the screen until a command answers it with its button's
        /// number or text.
        /// </summary>
        public Func<AlertArguments, bool> AnswerAlert { get; set; }

        /// <summary>The alert waiting for an answer, or null.</summary>
        public AlertArguments PendingAlert => _pending.Count > 0 ? _pending.Peek() : null;

        /// <summary>The page on screen: the menu when it is open, else the top page of the detail.</summary>
        public Page VisiblePage => PageChain().Last();

        /// <summary>
        /// Sets up the platform, once a process (later calls do nothing): Device.PlatformServices,
        /// the system resources, the alert hook. It also registers the app's own storage services
        /// (App registers them again), so that Globals and a new DataManagement can be built before
        /// the first App. Start calls it; call it first when touching the app's statics before Start.
        /// </summary>
        public static void SetUp()
        {
            if (_loop != null) return;
            _loop = new MainLoop();
            _loop.Enter();
            Device.PlatformServices = new PlatformServices(_loop);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            DependencyService.Register<IFileManagement, FileManagement>();
            DependencyService.Register<IGoddamnStorageService, StorageService>();
            MessagingCenter.Subscribe<Page, AlertArguments>(AlertSubscriber, "Xamarin.SendAlert", (page, args) => _current?.OnAlert(args));
        }

        /// <summary>
        /// Creates a new App, starts it and shows its first page; calling it again restarts the
        /// app. Set XDG_DATA_HOME (and a new Globals.DataManager) before, for fresh storage.
        /// </summary>
        public static Phone Start()
        {
            SetUp();
            _loop.Enter();
            var phone = _current = new Phone();
            phone.App = new App();
            phone.App.SendStart();
            phone.Settle();
            return phone;
        }

        /// <summary>
        /// Carries out one command, then runs the app until it is idle:
        ///   N            tap control N (a button, a link, a list row, a menu item, a calendar day; a switch toggles)
        ///   text         tap the first control whose text is or contains this text
        ///   hold N       long-press control N (a weight)
        ///   type N text  type text into entry N, then move focus off it
        ///   toggle N     flip switch N
        ///   pick N i     select item i (from 0) of picker N
        ///   back         the back button
        ///   menu         open the menu
        ///   wait S       let S seconds pass (timers and delays run)
        /// While an alert waits, the command is its answer: the button's number or text.
        /// Throws CommandException for a bad command; exceptions from the app come through too.
        /// </summary>
        public void Do(string command)
        {
            _loop.Enter();
            Screen(); // numbers the controls as they are now
            command = command.Trim();
            var parts = command.Split(' ', 3);
            if (PendingAlert != null)
            {
                Answer(command);
                Settle();
                return;
            }

            // The target is found on the screen as shown; then, as a finger touching the screen, the
            // command takes the focus off an entry that has it (but typing into that entry keeps it).
            Action act;
            object keepFocus = null;
            if (command == "")
                act = () => { };
            else if (command == "menu")
            {
                if (!(App.MainPage is FlyoutPage flyout)) throw new CommandException("this app has no menu");
                act = () => flyout.IsPresented = true;
            }
            else if (command == "back")
                act = Back;
            else if (parts[0] == "hold" && parts.Length == 2)
                act = Get<LongPressLabel>(parts[1]).OnLongPress;
            else if (parts[0] == "type" && parts.Length >= 2)
            {
                var entry = Get<Entry>(parts[1]);
                keepFocus = entry;
                act = () => Type(entry, parts.Length > 2 ? parts[2] : "");
            }
            else if (parts[0] == "toggle" && parts.Length == 2)
            {
                var toggle = Get<Switch>(parts[1]);
                act = () => toggle.IsToggled ^= true;
            }
            else if (parts[0] == "pick" && parts.Length == 3 && int.TryParse(parts[2], out var index))
            {
                var picker = Get<Picker>(parts[1]);
                if (index < 0 || index >= picker.Items.Count) throw new CommandException($"picker {parts[1]} has no item {index}");
                act = () => picker.SelectedIndex = index;
            }
            else if (parts[0] == "wait" && parts.Length == 2 && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
            {
                keepFocus = _focused;
                act = () => _loop.RunFor(TimeSpan.FromSeconds(seconds));
            }
            else
            {
                var control = Get(command);
                act = () => Tap(control);
            }
            if (_focused != null && _focused != keepFocus)
                SetFocus(_focused, false);
            act();
            Settle();
        }

        /// <summary>The number of the first control on screen whose text is, or else contains, the given text.</summary>
        public int Find(string text)
        {
            Screen();
            int i = _controls.FindIndex(c => c.Text == text);
            if (i < 0) i = _controls.FindIndex(c => c.Text.Contains(text));
            if (i < 0) throw new CommandException($"no control \"{text}\" on the screen\n{Screen()}");
            return i + 1;
        }

        /// <summary>What control N of the last screen is: a View, or for a menu row the row's item.</summary>
        public object Control(int number)
        {
            if (number < 1 || number > _controls.Count) throw new CommandException($"no control {number} on the screen");
            var target = _controls[number - 1].Target;
            return target is ListRow row ? row.Item : target;
        }

        // ---- platform: visible page, appearing, alerts ----

        /// <summary>The pages from the main page down to the one on screen.</summary>
        List<Page> PageChain()
        {
            var chain = new List<Page>();
            var page = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            while (page != null)
            {
                chain.Add(page);
                if (page is FlyoutPage flyout) page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                else if (page is IPageContainer<Page> container) page = container.CurrentPage;
                else break;
            }
            return chain;
        }

        /// <summary>
        /// Runs queued work until the app is idle; when the visible page changes, the old one gets
        /// Disappearing and the new one Appearing, as on a phone.
        /// </summary>
        void Settle()
        {
            for (int round = 0; round < 1000; round++)
            {
                bool ran = _loop.RunPending();
                var chain = PageChain();
                foreach (var page in chain)
                    page.IsPlatformEnabled = true; // Xamarin.Forms holds back alerts until then
                var visible = chain.Last();
                if (visible != _shown)
                {
                    var old = _shown;
                    _shown = visible;
                    old?.SendDisappearing();
                    visible.SendAppearing();
                }
                else if (!ran)
                {
                    WatchFocus(visible);
                    return;
                }
            }
            throw new InvalidOperationException("the app does not settle down");
        }

        void OnAlert(AlertArguments args)
        {
            Alerts.Add(args);
            if (AnswerAlert != null) args.SetResult(AnswerAlert(args));
            else _pending.Enqueue(args);
        }

        static List<(string Text, bool Result)> Buttons(AlertArguments alert)
        {
            var buttons = new List<(string, bool)>();
            if (alert.Accept != null) buttons.Add((alert.Accept, true));
            if (alert.Cancel != null) buttons.Add((alert.Cancel, false));
            return buttons;
        }

        void Answer(string answer)
        {
            var alert = _pending.Peek();
            var buttons = Buttons(alert);
            int i = int.TryParse(answer, out var n) ? n - 1 : buttons.FindIndex(b => string.Equals(b.Text, answer, StringComparison.OrdinalIgnoreCase));
            if (i < 0 || i >= buttons.Count) throw new CommandException($"answer the alert \"{alert.Title}\" with one of its buttons");
            _pending.Dequeue();
            alert.SetResult(buttons[i].Result);
        }

        // ---- commands ----

        Shown Get(string reference)
        {
            int number = int.TryParse(reference, out var n) ? n : Find(reference);
            if (number < 1 || number > _controls.Count) throw new CommandException($"no control {reference} on the screen");
            return _controls[number - 1];
        }

        T Get<T>(string reference) where T : class
        {
            var control = Get(reference);
            return control.Target as T ?? throw new CommandException($"control {reference} ({control.Text}) is not a {typeof(T).Name}");
        }

        void Tap(Shown control)
        {
            switch (control.Target)
            {
                case Button button: button.SendClicked(); break;      // runs its Command too
                case LongPressLabel label: label.OnClick(); SendTaps(label); break;
                case ExtendedGrid row: SendTaps(row.Children.OfType<BoxView>().First()); break; // the row's background box takes its taps
                case ListRow row: row.List.SelectedItem = row.Item; break;
                case Switch toggle: toggle.IsToggled ^= true; break;
                case Entry _: throw new CommandException("to fill in an entry: type N text");
                case Picker _: throw new CommandException("to choose from a picker: pick N i");
                case View view: SendTaps(view); break;
            }
        }

        static void SendTaps(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                tap.SendTapped(view);
        }

        /// <summary>Focuses the entry, sets its text, and moves focus off it (raising Unfocused).</summary>
        void Type(Entry entry, string text)
        {
            SetFocus(entry, true);
            _loop.RunPending();
            entry.Text = text;
            _loop.RunPending();
            SetFocus(entry, false);
        }

        /// <summary>Sets IsFocused as a renderer does, which raises Focused or Unfocused.</summary>
        void SetFocus(VisualElement element, bool focused)
        {
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
            _focused = focused ? element : null;
        }

        /// <summary>Lets Focus() and Unfocus() work on every element of the page, as a renderer would.</summary>
        void WatchFocus(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.FocusChangeRequested -= OnFocusChangeRequested;
                visual.FocusChangeRequested += OnFocusChangeRequested;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                WatchFocus(child);
        }

        void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs args)
        {
            if (_focused != null && _focused != sender && args.Focus) SetFocus(_focused, false);
            SetFocus((VisualElement)sender, args.Focus);
            args.Result = true;
        }

        void Back()
        {
            if (App.MainPage is FlyoutPage flyout && flyout.IsPresented)
            {
                flyout.IsPresented = false; // the back button closes an open menu first
                return;
            }
            // The page decides first; if it does not take the press, its NavigationPage pops it.
            var page = VisiblePage;
            if (!page.SendBackButtonPressed() && page.Parent is NavigationPage nav && nav.StackDepth > 1)
                nav.PopAsync();
        }

        // ---- screen ----

        /// <summary>The visible page as text: its title, its visible controls in order, and a waiting alert.</summary>
        public string Screen()
        {
            _controls = new List<Shown>();
            var page = VisiblePage;
            var text = new StringBuilder();
            text.AppendLine($"== {page.Title} ==");
            foreach (var line in Render(page))
                text.AppendLine(line);
            if (PendingAlert is AlertArguments alert)
            {
                text.AppendLine($"-- alert: {alert.Title} --");
                if (!string.IsNullOrEmpty(alert.Message)) text.AppendLine(alert.Message);
                text.AppendLine(string.Join("  ", Buttons(alert).Select((b, i) => $"({i + 1}) {b.Text}")));
            }
            return text.ToString();
        }

        string Number(object target, string text)
        {
            _controls.Add(new Shown { Target = target, Text = text });
            return $"[{_controls.Count}] {text}";
        }

        static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string TextOf(Label label) => (label.Text ?? label.FormattedText?.ToString() ?? "").Trim();

        /// <summary>An element's lines; actionable controls get numbers as they come.</summary>
        List<string> Render(Element element)
        {
            var lines = new List<string>();
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return lines;

            // A tappable layout is one control that holds others: its number comes before theirs.
            Shown tappableLayout = null;
            if (element is Layout layout && Tappable(layout) && !(element is ExtendedGrid))
            {
                Number(layout, "");
                tappableLayout = _controls.Last();
            }

            switch (element)
            {
                case ContentPage page: lines = Render(page.Content); break;
                case ExtendedGrid row when row.Parent is LessShittyListView: lines.Add(Number(row, RowText(row))); break;
                case SfChart chart: lines.AddRange(ChartLines(chart)); break;
                case ListView list:
                    foreach (var item in list.ItemsSource ?? new object[0])
                        lines.Add(Number(new ListRow { List = list, Item = item }, ItemText(item)));
                    break;
                case ScrollView scroll: lines = Render(scroll.Content); break;
                case ContentView content: lines = Render(content.Content); break;
                case Grid grid: lines = RenderGrid(grid); break;
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal: lines = OneLine(stack.Children.Select(Render)); break;
                case Layout<View> children: lines = children.Children.SelectMany(Render).ToList(); break;
                case Button button: lines.Add(Number(button, $"<{button.Text}>" + (button.IsEnabled ? "" : " (disabled)"))); break;
                case Entry entry: lines.Add(Number(entry, string.IsNullOrEmpty(entry.Text) ? "\"\"" + (string.IsNullOrEmpty(entry.Placeholder) ? "" : $" ({entry.Placeholder})") : $"\"{entry.Text}\"")); break;
                case Switch toggle: lines.Add(Number(toggle, "switch " + (toggle.IsToggled ? "on" : "off"))); break;
                case Picker picker:
                    var chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)";
                    var items = string.Join(" ", picker.Items.Select((item, i) => $"{i}:{item}"));
                    lines.Add(Number(picker, $"picker{(string.IsNullOrEmpty(picker.Title) ? "" : " " + picker.Title)}: {chosen} ({items})"));
                    break;
                case LongPressLabel press: lines.Add(Number(press, TextOf(press) + " (hold)")); break;
                case Label label when Tappable(label): lines.Add(Number(label, TextOf(label))); break;
                case Label label: if (TextOf(label) != "") lines.Add(TextOf(label)); break;
                case BoxView box when Tappable(box): lines.Add(Number(box, "box " + ColorName(box))); break;
                case View view when Tappable(view): lines.Add(Number(view, $"({view.GetType().Name})")); break;
            }

            if (tappableLayout != null)
            {
                tappableLayout.Text = string.Join(" ", lines);
                if (lines.Count == 0) lines.Add("");
                lines[0] = $"[{_controls.IndexOf(tappableLayout) + 1}] {lines[0]}";
            }
            return lines;
        }

        /// <summary>A grid a row a line (cells side by side), as long as each cell fits on one line.</summary>
        List<string> RenderGrid(Grid grid)
        {
            var lines = new List<string>();
            foreach (var row in grid.Children.GroupBy(v => Grid.GetRow(v)).OrderBy(r => r.Key))
                lines.AddRange(OneLine(row.GroupBy(v => Grid.GetColumn(v)).OrderBy(c => c.Key).Select(c => RenderCell(c.ToList())).ToList()));
            return lines;
        }

        /// <summary>
        /// The views of one grid cell, side by side. A tappable box under a label (a calendar day, a
        /// goal) is one control: the label's text and the box's colour; a tap goes to the label when
        /// it takes taps itself (it lies on top), else to the box.
        /// </summary>
        List<string> RenderCell(List<View> views)
        {
            var box = views.OfType<BoxView>().FirstOrDefault(b => b.IsVisible && Tappable(b));
            var label = views.FirstOrDefault(v => v is Label && !(v is LongPressLabel) && v.IsVisible) as Label;
            if (box == null || label == null)
                return OneLine(views.Select(Render));
            var colour = ColorName(box);
            bool shown = false;
            return OneLine(views.Select(v =>
            {
                if (v != box && v != label) return Render(v);
                if (shown) return new List<string>();
                shown = true;
                return new List<string> { Number(Tappable(label) ? (View)label : box, TextOf(label) + (colour == "none" ? "" : " " + colour)) };
            }));
        }

        /// <summary>Parts side by side on one line when each is one line, else one under the other.</summary>
        static List<string> OneLine(IEnumerable<List<string>> parts)
        {
            var shown = parts.Where(p => p.Count > 0).ToList(); // (renders every part, in order)
            if (shown.Count > 1 && shown.All(p => p.Count == 1))
                return new List<string> { string.Join("  ", shown.Select(p => p[0])) };
            return shown.SelectMany(p => p).ToList();
        }

        /// <summary>A LessShittyListView row: [x] or [ ] when it shows a checkbox, its text and detail, > for a chevron.</summary>
        static string RowText(ExtendedGrid row)
        {
            var labels = row.Children.OfType<StackLayout>().SelectMany(s => s.Children.OfType<Label>())
                .Where(l => l.IsVisible && TextOf(l) != "").Select(TextOf);
            var text = string.Join(" - ", labels);
            var check = row.Children.OfType<Image>().LastOrDefault(); // the top image is the one that flips
            if (check != null && check.IsVisible)
                text = ((check.Source as FileImageSource)?.File == "checkbox_check.png" ? "[x] " : "[ ] ") + text;
            if (row.Children.OfType<Label>().Any(l => l.IsVisible && l.Text == ">"))
                text += " >";
            return text;
        }

        static string ItemText(object item) =>
            (item.GetType().GetProperty("Title") ?? item.GetType().GetProperty("Text"))?.GetValue(item)?.ToString() ?? item.ToString();

        static IEnumerable<string> ChartLines(SfChart chart)
        {
            yield return "chart" + (chart.PrimaryAxis?.Title?.Text is string x ? $" {x}" : "") + (chart.SecondaryAxis?.Title?.Text is string y ? $" / {y}" : "") + ":";
            foreach (var series in chart.Series)
            {
                var points = (series.ItemsSource ?? new object[0]).OfType<ChartDataPoint>().Select(p =>
                    (p.XValue is DateTime date ? date.ToString("M/d", CultureInfo.InvariantCulture) : Convert.ToString(p.XValue, CultureInfo.InvariantCulture))
                    + "=" + p.YValue.ToString("0.##", CultureInfo.InvariantCulture));
                yield return $"  {series.Label}: {string.Join(", ", points)}";
            }
        }

        /// <summary>Names a colour by its biggest channel: green, red, blue, or grey/white/black.</summary>
        static string ColorName(BoxView box)
        {
            var c = box.Color.IsDefault ? box.BackgroundColor : box.Color;
            if (c.IsDefault || c.A == 0) return "none";
            double max = Math.Max(c.R, Math.Max(c.G, c.B)), min = Math.Min(c.R, Math.Min(c.G, c.B));
            if (max - min < 0.1) return max > 0.9 ? "white" : max < 0.1 ? "black" : "grey";
            if (c.G == max) return "green";
            return c.R == max ? "red" : "blue";
        }
    }
}
