// Stand-in for Xamarin.Forms (not served here): application, pages, navigation, alerts and DependencyService.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        Page mainPage;
        public Application() { Current = this; }
        public static Application Current { get; set; }

        public Page MainPage
        {
            get { return mainPage; }
            set { mainPage = value; mainPage.Parent = this; }
        }
    }

    // An alert that a page opened; the platform shows it and answers it with one of its buttons.
    public class Alert
    {
        public static readonly List<Alert> Open = new List<Alert>();
        public static event Action<Alert> Opened;
        readonly TaskCompletionSource<bool> answer = new TaskCompletionSource<bool>();

        public string Title { get; set; }
        public string Message { get; set; }
        public string Accept { get; set; }
        public string Cancel { get; set; }
        public Task<bool> Task => answer.Task;

        internal static Task<bool> Show(Alert alert)
        {
            lock (Open)
                Open.Add(alert);
            Opened?.Invoke(alert);
            return alert.Task;
        }

        public void Answer(string button)
        {
            lock (Open)
                Open.Remove(this);
            answer.SetResult(button == Accept);
        }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        void InsertPageBefore(Page page, Page before);
    }

    public class Page : VisualElement
    {
        public string Title { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        /// <summary>
        /// Gives null when no NavigationPage is among the page's ancestors, unlike Xamarin.Forms,
        /// where a page's Navigation is never null.
        /// </summary>
        public INavigation Navigation
        {
            get
            {
                for (var e = Parent; e != null; e = e.Parent)
                    if (e is NavigationPage navigation)
                        return navigation;
                return null;
            }
        }

        public Task DisplayAlert(string title, string message, string cancel) =>
            DisplayAlert(title, message, null, cancel);

        /// <summary>
        /// No dialog is shown; the returned task completes only when some code calls Answer on the
        /// Alert taken from Alert.Open or the Opened event.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
            Alert.Show(new Alert { Title = title, Message = message, Accept = accept, Cancel = cancel });

        protected virtual void OnAppearing() { }
        public void SendAppearing() => OnAppearing();
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;
        public View Content
        {
            get { return content; }
            set { content = value; content.Parent = this; }
        }
        public override IEnumerable<Element> LogicalChildren => content == null ? base.LogicalChildren : new[] { content };
    }

    public class NavigationPage : Page, INavigation
    {
        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root) { Add(stack.Count, root); }

        public Page CurrentPage => stack.Last();
        public IReadOnlyList<Page> NavigationStack => stack;
        public override IEnumerable<Element> LogicalChildren => stack;

        void Add(int index, Page page)
        {
            page.Parent = this;
            stack.Insert(index, page);
        }

        public Task PushAsync(Page page)
        {
            Add(stack.Count, page);
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        /// <summary>
        /// The animated argument is ignored and no transition runs: the page leaves the stack at
        /// once and the returned task is already complete.
        /// </summary>
        public Task<Page> PopAsync(bool animated)
        {
            var page = CurrentPage;
            if (stack.Count > 1)
                stack.Remove(page);
            return Task.FromResult(page);
        }

        public void InsertPageBefore(Page page, Page before) => Add(stack.IndexOf(before), page);
    }

    [ContentProperty("Children")]
    public class TabbedPage : Page
    {
        Page currentPage;
        public TabbedPage() { Children = new ElementCollection<Page>(this); }
        public IList<Page> Children { get; }
        public override IEnumerable<Element> LogicalChildren => Children;

        public Page CurrentPage
        {
            get { return currentPage ?? Children.FirstOrDefault(); }
            set { currentPage = value; }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) { Implementor = implementor; }
        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            lock (instances)
            {
                if (!instances.TryGetValue(typeof(T), out var instance))
                {
                    var implementor = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                        .Select(d => d.Implementor)
                        .FirstOrDefault(typeof(T).IsAssignableFrom);
                    instances[typeof(T)] = instance = implementor == null ? null : Activator.CreateInstance(implementor);
                }
                return (T)instance;
            }
        }
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// The options are dropped, unlike Xamarin.Forms, which keeps them in the attribute's
        /// XamlCompilationOptions property; here every page's XAML is read at run time whatever is
        /// asked.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions options) { }
    }
}
