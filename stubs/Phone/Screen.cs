// Stand-in for the phone's screen: shows the current page as text, numbers what a person can act on, and acts on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Phone
{
    public sealed class Screen
    {
        readonly List<string> log = new(), opened = new();
        List<Action<string>> acts = new();
        StringBuilder sb;

        public IReadOnlyList<string> Log => log;
        public IReadOnlyList<string> Opened => opened;
        public Alert Question { get; private set; }

        public Screen() => Launcher.Opened += u => { opened.Add(u); log.Add("[open] " + u); };

        public static Screen Start()
        {
            Forms.Init();
            var screen = new Screen();
            new WaterBilling.App();
            screen.Pump();
            return screen;
        }

        public void Pump()
        {
            while (true)
            {
                if (!Forms.RunUntilIdle()) log.Add("[busy]");
                Question = Forms.PendingAlerts.FirstOrDefault(a => a.Accept != null);
                var told = Forms.PendingAlerts.FirstOrDefault(a => a.Accept == null);
                if (Question != null || told == null) return;
                log.Add("! " + (string.IsNullOrEmpty(told.Title) ? "" : told.Title + ": ") + told.Message + " [" + told.Cancel + "]");
                told.Answer(false);
            }
        }

        static List<Page> Chain()
        {
            var pages = new List<Page>();
            for (var p = Application.Current?.MainPage; p != null;
                 p = p is NavigationPage n ? n.CurrentPage : p is TabbedPage t ? t.CurrentPage : null)
                pages.Add(p);
            return pages;
        }

        public string Render()
        {
            sb = new StringBuilder();
            acts = new List<Action<string>>();
            if (Question != null)
                return $"? {Question.Title}: {Question.Message} [{Question.Accept}/{Question.Cancel}] y/n";
            var chain = Chain();
            foreach (var t in chain.OfType<TabbedPage>())
                sb.AppendLine("tabs: " + string.Join(" ", t.Children.Select((c, i) => c == t.CurrentPage ? $"[{i} {c.Title}]" : $"{i} {c.Title}")));
            var title = chain.AsEnumerable().Reverse().Select(p => NavigationPage.GetTitleView(p) is View v
                ? string.Join(" | ", Texts(v)) : p.Title).FirstOrDefault(s => !string.IsNullOrEmpty(s));
            sb.AppendLine("== " + title + " ==");
            foreach (var item in chain.SelectMany(p => p.ToolbarItems))
                Act(null, "toolbar: " + (item.Text ?? File(item.IconImageSource)), _ => item.Activate(), "");
            if (chain.LastOrDefault() is Page page) Walk(page, "", false);
            return sb.ToString().TrimEnd();
        }

        static IEnumerable<string> Texts(Element e) =>
            e is VisualElement { IsVisible: false } ? Enumerable.Empty<string>()
            : e is Label { Text: { Length: > 0 } t } ? new[] { t }
            : e.LogicalChildren.SelectMany(Texts);

        static string File(ImageSource s) => s is FileImageSource f ? f.File : s == null ? "" : "(picture)";

        void Act(VisualElement v, string text, Action<string> act, string indent)
        {
            if (v != null && !v.IsEnabled) { sb.AppendLine(indent + text + " (disabled)"); return; }
            acts.Add(act);
            sb.AppendLine($"{indent}[{acts.Count}] {text}");
        }

        static Action<string> Typing(VisualElement v, Action<string> set) => s =>
        {
            v.Focus();
            if (s != null) { set(s); v.Unfocus(); }
        };

        void Walk(Element e, string indent, bool quiet)
        {
            if (e is VisualElement { IsVisible: false }) return;
            switch (e)
            {
                case Label l:
                    if (!quiet && !string.IsNullOrEmpty(l.Text)) sb.AppendLine(indent + l.Text);
                    return;
                case Entry x: Act(x, $"entry \"{x.Placeholder}\": {x.Text}", Typing(x, s => x.Text = s), indent); return;
                case Editor x: Act(x, $"editor \"{x.Placeholder}\": {x.Text}", Typing(x, s => x.Text = s), indent); return;
                case SearchBar x: Act(x, $"search \"{x.Placeholder}\": {x.Text}", Typing(x, s => x.Text = s), indent); return;
                case Button b: Act(b, "button: " + b.Text, _ => b.SendClicked(), indent); return;
                case ImageButton b: Act(b, "image button: " + File(b.Source), _ => b.SendClicked(), indent); return;
                case RadioButton r: Act(r, (r.IsChecked ? "(x) " : "( ) ") + r.Content, _ => r.IsChecked = true, indent); return;
                case Picker p:
                    Act(p, $"picker {p.Title}: " + string.Join(" | ", p.Items.Select((s, i) => i == p.SelectedIndex ? $"*{i} {s}*" : $"{i} {s}")),
                        s => p.SelectedIndex = int.Parse(s ?? throw new ArgumentException("pick with: N i")), indent);
                    return;
                case Image im when im.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer t:
                    Act(im, "tap: image: " + File(im.Source), _ => t.SendTapped(im), indent); return;
                case Image im: sb.AppendLine(indent + "image: " + File(im.Source)); return;
                case WebView w: sb.AppendLine(indent + "web: " + (w.Source as UrlWebViewSource)?.Url); return;
                case ListView lv:
                    for (int i = 0; i < lv.TemplatedItems.Count; i++)
                    {
                        int n = i;
                        Act(lv, "row: " + string.Join(" | ", Texts(lv.TemplatedItems[i])), _ => lv.NotifyRowTapped(n), indent);
                        foreach (var c in lv.TemplatedItems[i].LogicalChildren) Walk(c, indent + "  ", true);
                    }
                    return;
                case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap:
                    Act(v, "tap: " + string.Join(" | ", Texts(v)), _ => tap.SendTapped(v), indent);
                    indent += "  ";
                    quiet = true;
                    break;
            }
            foreach (var c in e.LogicalChildren) Walk(c, indent, quiet);
        }

        public void Do(string command)
        {
            var parts = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            var arg = parts.Length > 1 ? parts[1] : null;
            if (Question != null)
            {
                if (parts[0] != "y" && parts[0] != "n") throw new InvalidOperationException("answer y or n");
                Question.Answer(parts[0] == "y");
            }
            else if (parts[0] == "tab")
            {
                var t = Chain().OfType<TabbedPage>().LastOrDefault() ?? throw new InvalidOperationException("no tabs here");
                t.CurrentPage = t.Children[int.Parse(arg ?? "0")];
            }
            else if (parts[0] == "back")
            {
                var nav = Chain().OfType<NavigationPage>().LastOrDefault(n => n.LogicalChildren.Count() > 1)
                    ?? throw new InvalidOperationException("nothing to go back to");
                nav.PopAsync();
            }
            else
            {
                Render();
                if (!int.TryParse(parts[0], out var n) || n < 1 || n > acts.Count) throw new ArgumentException("no such number: " + parts[0]);
                acts[n - 1](arg);
            }
            Pump();
        }
    }
}
