// Stand-in for the phone's display and touch screen: the screen shown, as text, and the user's typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Host
{
    /// <summary>The screen shown (the top popup, else the top modal page, else the current page of the current
    /// tab or navigation page) as text lines; each control the user can work is numbered.</summary>
    public sealed class Screen
    {
        public const string Commands = "tap N, type N text, pick N index, toggle N, back, tab N, answer N, outside, wait S";
        static readonly ConditionalWeakTable<object, View> CarouselItems = new ConditionalWeakTable<object, View>();
        readonly StringBuilder _text = new StringBuilder();
        readonly List<object> _items = new List<object>();
        readonly List<bool> _enabled = new List<bool>();

        public Screen()
        {
            var app = Application.Current;
            var popups = PopupNavigation.Instance.PopupStack;
            var front = app?.MainPage == null ? new List<Page>() : Platform.Front(app);
            Page = popups.Count > 0 ? popups[popups.Count - 1] : front.LastOrDefault();
            if (Page == null) { Line("(no page)"); return; }
            var kind = popups.Count > 0 ? "popup " : app.MainPage.Navigation.ModalStack.Count > 0 ? "modal " : "";
            Line($"--- {kind}{Page.GetType().Name}{(string.IsNullOrEmpty(Page.Title) ? "" : ": " + Page.Title)} ---");
            if (popups.Count == 0)
            {
                foreach (var tabs in front.OfType<TabbedPage>())
                    Line("tabs: " + string.Join(" | ", tabs.Children.Select((c, i) => $"{i + 1} {c.Title}{(c == tabs.CurrentPage ? " *" : "")}")));
                foreach (var item in front.SelectMany(p => p.ToolbarItems).Distinct())
                    Item(item, "toolbar: " + item.Text, item.IsEnabled);
            }
            Walk(Page, true, true);
            foreach (var prompt in Platform.Prompts.Take(1))
            {
                Line("=== " + prompt.Title);
                if (!string.IsNullOrEmpty(prompt.Message)) Line(prompt.Message);
                for (var i = 0; i < prompt.Choices.Length; i++) Line($"  answer {i + 1}: {prompt.Choices[i]}");
            }
        }

        public Page Page { get; }
        public string Text => _text.ToString();
        public override string ToString() => Text;

        void Line(string text) => _text.AppendLine(text);

        void Item(object target, string text, bool enabled)
        {
            _items.Add(target);
            _enabled.Add(enabled);
            Line($"[{_items.Count}] {text}{(enabled ? "" : " (disabled)")}");
        }

        /// <summary>Shows an element; a view inside a disabled layout takes no touch, as on the phone.</summary>
        void Walk(Element e, bool labels, bool enabled)
        {
            if (e is VisualElement visual && !visual.IsVisible) return;
            enabled = enabled && (!(e is VisualElement v) || v.IsEnabled);
            // A view with a tap gesture is listed as one item with its texts joined, and its
            // children are not walked. A button or entry inside it therefore cannot be reached
            // here, while on the phone those children stay on screen and take touches of their
            // own.
            if (e is View view && !(e is Button) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                Item(view, "tap: " + Describe(view), enabled);
                return;
            }
            switch (e)
            {
                case Label l:
                    if (labels && !string.IsNullOrWhiteSpace(LabelText(l))) Line(LabelText(l));
                    foreach (var span in l.FormattedText?.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? Enumerable.Empty<Span>())
                        Item((l, span), "tap: " + span.Text, enabled);
                    return;
                case Image i:
                    if (labels && i.Source != null) Line($"[{Source(i.Source)}]");
                    return;
                case Entry x:
                    Item(x, $"entry \"{x.Placeholder}\": {(x.IsPassword ? new string('*', x.Text?.Length ?? 0) : x.Text)}", enabled);
                    return;
                case Editor x: Item(x, $"editor \"{x.Placeholder}\": {x.Text}", enabled); return;
                case Button b: Item(b, "button: " + (string.IsNullOrEmpty(b.Text) ? Source(b.ImageSource) : b.Text), enabled); return;
                case ImageButton b: Item(b, "button: " + Source(b.Source), enabled); return;
                case Picker p:
                    var chosen = p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "";
                    Item(p, $"picker \"{p.Title}\": {chosen}  [{string.Join(", ", p.Items.Select((s, i) => i + " " + s))}]", enabled);
                    return;
                case DatePicker d: Item(d, $"date: {d.Date:yyyy-MM-dd}", enabled); return;
                case Switch s: Item(s, "switch: " + (s.IsToggled ? "on" : "off"), enabled); return;
                case CheckBox c: Item(c, "checkbox: " + (c.IsChecked ? "on" : "off"), enabled); return;
                case WebView w:
                    var web = Platform.Web.GetOrCreateValue(w);
                    var html = web.Html ?? "";
                    // The page text is the HTML with script and style blocks and all other tags
                    // stripped and white space collapsed. No script runs and nothing is laid out,
                    // unlike a real web view, which renders the page and runs its JavaScript.
                    var pageText = Regex.Replace(Regex.Replace(Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline), "<[^>]+>", " "), @"\s+", " ").Trim();
                    Line("web: " + (web.Url == null ? pageText : web.Url + Environment.NewLine + pageText));
                    // Links are found only as "<a " tags with a double-quoted href, resolved
                    // against the page's Url. A browser also follows single-quoted or unquoted
                    // hrefs, which this stub does not list.
                    foreach (Match a in Regex.Matches(html, "<a [^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.Singleline))
                        Item(new WebLink(w, Address(web.Url, a.Groups[1].Value), null), "link: " + Regex.Replace(a.Groups[2].Value, "<[^>]+>", "").Trim(), enabled);
                    foreach (Match f in Regex.Matches(html, "<form([^>]*)>(.*?)</form>", RegexOptions.Singleline))
                        Item(new WebLink(w, Address(web.Url, Regex.Match(f.Groups[1].Value, "action=\"([^\"]*)\"").Groups[1].Value), f.Groups[1].Value),
                            "form: " + string.Join("&", Regex.Matches(f.Groups[2].Value, "name=\"([^\"]*)\"").Select(m => m.Groups[1].Value + "=")), enabled);
                    return;
                case Xamarin.Forms.Maps.Map map:
                    foreach (var pin in map.Pins) Item(pin, "pin: " + pin.Label, enabled);
                    return;
                case ListView list:
                    if (list.HeaderElement != null) Walk(list.HeaderElement, labels, enabled);
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (var i = 0; i < cells.Count; i++)
                    {
                        var cell = cells[i];
                        var cellView = (cell as ViewCell)?.View;
                        if (cellView != null && !cellView.IsVisible) continue;
                        var text = cellView != null ? Describe(cellView) : (cell as TextCell)?.Text;
                        // A tappable view that holds all of the row takes the tap itself.
                        if (cellView == null || !new[] { cellView }.Concat(cellView.Descendants()).OfType<View>()
                                .Any(t => t.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && Describe(t) == text))
                            Item(new Row(list, i, cell), "row: " + text, enabled && cell.IsEnabled);
                        if (cellView != null) Walk(cellView, false, enabled);
                    }
                    if (list.FooterElement != null) Walk(list.FooterElement, labels, enabled);
                    return;
                case CarouselView carousel:
                    var items = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    Item(carousel, $"carousel: {Math.Min(carousel.Position + 1, items.Count)} of {items.Count}", enabled);
                    if (items.Count > 0)
                        Walk(CarouselItems.GetValue(items[Math.Clamp(carousel.Position, 0, items.Count - 1)], item => ItemView(carousel, item)), labels, enabled);
                    return;
            }
            foreach (var child in e.LogicalChildren) Walk(child, labels, enabled);
        }

        static string LabelText(Label l) => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

        static string Source(ImageSource source) => source is FileImageSource f ? f.File : (source as UriImageSource)?.Uri?.ToString();

        static string Describe(Element e) => string.Join(" ", Texts(e).Where(t => !string.IsNullOrWhiteSpace(t)));

        static IEnumerable<string> Texts(Element e) =>
            e is VisualElement v && !v.IsVisible ? Enumerable.Empty<string>()
            : e is Label l ? new[] { LabelText(l) }
            : e is Image i ? new[] { $"[{Source(i.Source)}]" }
            : e is Button b ? new[] { b.Text }
            : e is Entry x ? new[] { x.Text }
            : e.LogicalChildren.SelectMany(Texts);

        static View ItemView(ItemsView view, object item)
        {
            var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
            var content = template == null ? new Label { Text = item?.ToString() } : (View)template.CreateContent();
            content.BindingContext = item;
            content.Parent = view;
            return content;
        }

        sealed record Row(ListView List, int Index, Cell Cell);
        /// <summary>A link or a form (Form holds the form tag's attributes) of a web view's page.</summary>
        sealed record WebLink(WebView View, string Url, string Form);

        static string Address(string page, string href) =>
            Uri.TryCreate(page ?? "", UriKind.Absolute, out var at) && Uri.TryCreate(at, href, out var to) ? to.ToString() : href;

        /// <summary>Runs a typed command on the screen shown; returns what went wrong, if anything.</summary>
        public static string Run(string command)
        {
            var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            int.TryParse(parts.ElementAtOrDefault(1), out var n);
            var arg = parts.ElementAtOrDefault(2) ?? "";
            var app = Application.Current;
            var prompt = Platform.Prompts.FirstOrDefault();
            if (prompt != null)
            {
                if (parts[0] != "answer" || n < 1 || n > prompt.Choices.Length) return $"first answer the {prompt.Title.Split(':')[0]}: answer 1..{prompt.Choices.Length}";
                Platform.Prompts.Remove(prompt);
                prompt.Answer(n - 1);
                return null;
            }
            var popups = PopupNavigation.Instance.PopupStack;
            switch (parts[0])
            {
                case "back":
                    if (popups.Count > 0)
                    {
                        if (!popups[popups.Count - 1].SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
                    }
                    else if (app.MainPage.Navigation.ModalStack.LastOrDefault() is Page modal)
                    {
                        if (!modal.SendBackButtonPressed()) app.MainPage.Navigation.PopModalAsync();
                    }
                    else if (!app.MainPage.SendBackButtonPressed())
                    {
                        Platform.Closed = true;
                        return "(back on the first page: the app closes)";
                    }
                    return null;
                case "outside":
                    return popups.Count > 0 && popups[popups.Count - 1].SendBackgroundClick() ? null : "nothing closes";
                case "tab":
                    var tabs = Platform.Front(app).OfType<TabbedPage>().FirstOrDefault();
                    if (tabs == null || n < 1 || n > tabs.Children.Count) return "no tab " + n;
                    tabs.CurrentPage = tabs.Children[n - 1];
                    return null;
            }
            var screen = new Screen();
            if (n < 1 || n > screen._items.Count) return $"no item {parts.ElementAtOrDefault(1)} here (commands: {Commands})";
            var target = screen._items[n - 1];
            if (!screen._enabled[n - 1]) return $"item {n} is disabled";
            switch (parts[0], target)
            {
                case ("tap", Button b): b.SendClicked(); break;
                case ("tap", ImageButton b): b.SendClicked(); break;
                case ("tap", ToolbarItem t): ((IMenuItemController)t).Activate(); break;
                case ("tap", Row r): r.List.NotifyRowTapped(r.Index, r.Cell); break;
                case ("tap", ValueTuple<Label, Span> s):
                    foreach (var g in s.Item2.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(s.Item1);
                    break;
                case ("tap", View v) when v.GestureRecognizers.Count > 0:
                    foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(v);
                    break;
                case ("type", InputView x):
                    // The whole text is set in one step between gaining and losing focus, so
                    // TextChanged fires at most once. On the phone, typing changes the text, and
                    // raises TextChanged, once per keystroke.
                    x.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    x.SetValueFromRenderer(InputView.TextProperty, arg);
                    x.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    break;
                case ("type", DatePicker d) when DateTime.TryParse(arg, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date):
                    d.Date = date;
                    break;
                case ("tap", Xamarin.Forms.Maps.Pin p): p.SendMarkerClick(); break;
                case ("tap", WebLink l) when l.Form == null: Platform.Load(l.View, l.Url); break;
                case ("type", WebLink l) when l.Form != null:
                    var fields = arg.Split('&').Select(f => f.Split('=', 2)).ToDictionary(f => f[0], f => f.ElementAtOrDefault(1) ?? "");
                    // GET or POST is chosen by whether "post" appears anywhere in the form tag's
                    // attributes, not by its method attribute as a browser does. For GET, any
                    // query already in the action is dropped and replaced by the typed fields, so
                    // action "s?x=1" with "q=a b" loads "s?q=a+b".
                    if (l.Form.Contains("post", StringComparison.OrdinalIgnoreCase)) Platform.Load(l.View, l.Url, new FormUrlEncodedContent(fields));
                    else Platform.Load(l.View, l.Url.Split('?')[0] + "?" + new FormUrlEncodedContent(fields).ReadAsStringAsync().Result);
                    break;
                case ("pick", Picker p) when int.TryParse(arg, out var i) && i >= 0 && i < p.Items.Count:
                    p.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    p.SelectedIndex = i;
                    p.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    break;
                case ("pick", CarouselView c) when int.TryParse(arg, out var i) && i >= 0 && i < c.ItemsSource.Cast<object>().Count(): c.Position = i; break;
                case ("toggle" or "tap", Switch s): s.IsToggled = !s.IsToggled; break;
                case ("toggle" or "tap", CheckBox c): c.IsChecked = !c.IsChecked; break;
                default: return $"can't {command.Trim()} (commands: {Commands})";
            }
            return null;
        }
    }
}
