// Stand-in for the renderer and the phone (Xamarin.Forms.Platform.Android): shows the current page as text and
// takes commands, one a line. All UI work, commands and the continuations of awaits alike, runs in order on one
// UI thread, as on the phone.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;

namespace Xamarin.Forms.Platform.Terminal
{
    public class TerminalHost : IDisposable
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly StringBuilder output = new StringBuilder();
        readonly TextWriter echo;
        readonly Thread uiThread;
        int read;
        Page appeared;

        class UiContext : SynchronizationContext
        {
            readonly TerminalHost host;
            public UiContext(TerminalHost host) { this.host = host; }
            public override void Post(SendOrPostCallback callback, object state)
            {
                if (!host.queue.IsAddingCompleted)
                    host.queue.Add(() => callback(state));
            }

            public override void Send(SendOrPostCallback callback, object state) => host.Invoke(() => { callback(state); return 0; });
            public override SynchronizationContext CreateCopy() => this;
        }

        public TerminalHost(Func<Application> createApp, TextWriter echo = null)
        {
            this.echo = echo ?? TextWriter.Null;
            lock (Alert.Open)
                Alert.Open.Clear();
            Alert.Opened += OnAlert;
            uiThread = new Thread(Loop) { IsBackground = true };
            uiThread.Start();
            Invoke(createApp);
        }

        public void Dispose()
        {
            Alert.Opened -= OnAlert;
            queue.CompleteAdding();
        }

        void OnAlert(Alert alert) =>
            Write($"** {alert.Title} {alert.Message.Trim()} [{string.Join("] [", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}]");

        void Write(string text)
        {
            lock (output)
                output.AppendLine(text);
            echo.WriteLine(text);
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            foreach (var work in queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                    var page = Leaf(Application.Current?.MainPage);
                    // After each queued action only the newly shown innermost page is sent
                    // Appearing, and no page is ever sent Disappearing, which Xamarin.Forms raises
                    // on the page being left.
                    if (page != appeared)
                        (appeared = page)?.SendAppearing();
                }
                catch (Exception e)
                {
                    Write("erro: " + e.Message);
                }
            }
        }

        public T Invoke<T>(Func<T> work)
        {
            if (Thread.CurrentThread == uiThread)
                return work();
            var done = new TaskCompletionSource<T>();
            queue.Add(() =>
            {
                try { done.SetResult(work()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        // Runs one command and returns all that was written since the last command.
        public string Execute(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3);
            var name = words.Length > 1 ? words[1] : "";
            var rest = words.Length > 2 ? words[2] : "";
            try
            {
                switch (words[0])
                {
                    case "show":
                        Write(Invoke(Show));
                        break;
                    case "type":
                        var input = WaitFor(name, () => Visible().OfType<InputView>().FirstOrDefault(v => v.StyleId == name));
                        Invoke(() => input == null ? null : input.Text = rest);
                        break;
                    case "tap":
                        var what = line.Trim().Substring(4);
                        // A disabled button counts as not found and is waited for until the
                        // timeout, where a phone would simply ignore the tap.
                        var button = WaitFor(what, () => (Element)Visible().OfType<Button>().FirstOrDefault(b => b.IsEnabled && (b.Text == what || b.StyleId == what))
                            ?? Leaf(Application.Current.MainPage).ToolbarItems.FirstOrDefault(t => t.IconImageSource?.ToString() == what || t.Text == what));
                        Invoke(() => { (button as Button)?.SendClicked(); (button as ToolbarItem)?.SendClicked(); return 0; });
                        break;
                    case "pick":
                        var list = WaitFor(name, () => Visible().OfType<ListView>().FirstOrDefault(v => v.StyleId == name));
                        Invoke(() => list == null ? null : list.SelectedItem = list.ItemsSource.Cast<object>().ElementAtOrDefault(int.Parse(rest) - 1));
                        break;
                    case "tab":
                        var title = line.Trim().Substring(4);
                        Invoke(() => Pages().OfType<TabbedPage>().LastOrDefault() is TabbedPage tabs
                            ? tabs.CurrentPage = tabs.Children.FirstOrDefault(p => p.Title == title) ?? tabs.CurrentPage : null);
                        break;
                    case "back":
                        // Pops the innermost navigation stack holding more than one page, and does
                        // nothing when every stack is at its root, where the phone's back button
                        // would leave the app.
                        Invoke(() => Pages().OfType<NavigationPage>().LastOrDefault(n => n.NavigationStack.Count > 1)?.PopAsync());
                        break;
                    case "answer":
                        var answer = line.Trim().Substring(7);
                        var alert = WaitFor(answer, () => { lock (Alert.Open) return Alert.Open.FirstOrDefault(a => a.Accept == answer || a.Cancel == answer); });
                        Invoke(() => { alert?.Answer(answer); return 0; });
                        break;
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(name, System.Globalization.CultureInfo.InvariantCulture)));
                        break;
                    default:
                        Write("comando desconhecido: " + line);
                        break;
                }
            }
            catch (Exception e)
            {
                Write("erro: " + (e.InnerException ?? e).Message);
            }
            // Unlike a phone screen, which redraws as it goes, output is handed back per command
            // once the queue has run the work posted so far; text written later by background work
            // appears with the next command.
            Invoke(() => 0);
            lock (output)
            {
                var text = output.ToString(read, output.Length - read);
                read = output.Length;
                return text;
            }
        }

        // Waits up to 10 s for the command's target to appear.
        T WaitFor<T>(string what, Func<T> find) where T : class
        {
            for (var tries = 0; tries < 100; tries++)
            {
                var found = Invoke(find);
                if (found != null)
                    return found;
                Thread.Sleep(100);
            }
            Write("não encontrado ou desabilitado: " + what);
            return null;
        }

        static Page Leaf(Page page) =>
            page is NavigationPage navigation ? Leaf(navigation.CurrentPage) : page is TabbedPage tabs ? Leaf(tabs.CurrentPage) : page;

        static IEnumerable<Page> Pages()
        {
            for (var page = Application.Current.MainPage; page != null;)
            {
                yield return page;
                page = page is NavigationPage navigation ? navigation.CurrentPage : (page as TabbedPage)?.CurrentPage;
            }
        }

        static IEnumerable<Element> Visible() =>
            Visible(Leaf(Application.Current.MainPage)).Concat(PopupNavigation.Instance.PopupStack.SelectMany(p => Visible(p)));

        static IEnumerable<Element> Visible(Element element) =>
            element is VisualElement view && !view.IsVisible
                ? Enumerable.Empty<Element>()
                : new[] { element }.Concat(element.LogicalChildren.ToList().SelectMany(Visible));

        string Show()
        {
            var screen = new StringBuilder();
            var leaf = Leaf(Application.Current.MainPage);
            foreach (var tabs in Pages().OfType<TabbedPage>())
                screen.AppendLine("abas: " + string.Join(" | ", tabs.Children.Select(p => p == tabs.CurrentPage ? "[" + p.Title + "]" : p.Title)));
            screen.AppendLine($"== {leaf.Title ?? "InfoGeo"} ==" + string.Concat(leaf.ToolbarItems.Select(t => "  (" + (t.Text ?? t.IconImageSource?.ToString()) + ")")));
            Render(screen, leaf, "  ");
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                screen.AppendLine("-- popup --");
                Render(screen, popup, "  ");
            }
            return screen.ToString().TrimEnd();
        }

        static void Render(StringBuilder screen, Element element, string indent)
        {
            if (element is VisualElement view && !view.IsVisible)
                return;
            switch (element)
            {
                case Label label when (label.Text ?? label.FormattedText?.ToString()) is string text && text.Trim() != "":
                    screen.AppendLine(indent + text.Replace("\n", "\n" + indent));
                    break;
                case Entry entry when entry.IsPassword:
                    screen.AppendLine($"{indent}{entry.StyleId} ({entry.Placeholder}): {new string('*', entry.Text?.Length ?? 0)}");
                    break;
                case InputView input:
                    screen.AppendLine($"{indent}{input.StyleId} ({input.Placeholder}): {input.Text}");
                    break;
                case Button button:
                    screen.AppendLine($"{indent}[{button.Text}]" + (button.IsEnabled ? "" : " desabilitado") + (button.BackgroundColor.Name == null ? "" : " cor " + button.BackgroundColor));
                    break;
                case Image image when image.Source != null:
                    screen.AppendLine(indent + "<imagem " + (image.Source is StreamImageSource stream ? ReadLength(stream) + " bytes" : image.Source.ToString()) + ">");
                    break;
                case ListView list when list.ItemsSource != null:
                    var n = 0;
                    foreach (var item in list.ItemsSource)
                    {
                        var cell = list.ItemTemplate?.CreateContent() as Element;
                        if (cell != null)
                            cell.BindingContext = item;
                        screen.AppendLine($"{indent}{list.StyleId} {++n}. " + (cell == null ? item.ToString() : OneLine(cell, " | ")));
                    }
                    break;
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal && !stack.Children.Any(c => c is Layout):
                    screen.AppendLine(indent + OneLine(stack, " "));
                    break;
                default:
                    foreach (var child in element.LogicalChildren.ToList())
                        Render(screen, child, indent);
                    break;
            }
        }

        static string OneLine(Element element, string separator)
        {
            var lines = new StringBuilder();
            foreach (var child in element.LogicalChildren.ToList())
                Render(lines, child, "");
            return string.Join(separator, lines.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        static long ReadLength(StreamImageSource source)
        {
            using (var stream = source.Stream())
                return stream.Length;
        }
    }
}
