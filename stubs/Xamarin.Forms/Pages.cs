// Stand-in for Xamarin.Forms (the real package is not served here): pages, navigation, the application and platform configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
    }

    public class Page : VisualElement
    {
        bool hasAppeared;

        public Page()
        {
            ToolbarItems = new ElementList<ToolbarItem>(this);
            Navigation = new NavigationProxy(this);
        }

        public string Title { get; set; }
        public ImageSource IconImageSource { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; }
        public INavigation Navigation { get; }

        protected virtual void OnAppearing() { }

        public void SendAppearing()
        {
            if (hasAppeared)
                return;
            hasAppeared = true;
            OnAppearing();
            ((this as NavigationPage)?.CurrentPage ?? (this as TabbedPage)?.CurrentPage)?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!hasAppeared)
                return;
            ((this as NavigationPage)?.CurrentPage ?? (this as TabbedPage)?.CurrentPage)?.SendDisappearing();
            hasAppeared = false;
        }

        internal bool HasAppeared => hasAppeared;

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var alert = new Alert(title, message, accept, cancel);
            Forms.Add(alert);
            return alert.Task;
        }

        sealed class NavigationProxy : INavigation
        {
            readonly Page page;

            public NavigationProxy(Page page) { this.page = page; }

            /// <summary>
            /// Finds the nearest NavigationPage by walking Parent links. A page outside any
            /// NavigationPage throws the Android-worded error here on every platform, while
            /// Xamarin.Forms words this error for each platform.
            /// </summary>
            NavigationPage Host
            {
                get
                {
                    for (Element e = page; e != null; e = e.Parent)
                        if (e is NavigationPage navigationPage)
                            return navigationPage;
                    throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
                }
            }

            public Task PushAsync(Page newPage) => Host.PushAsync(newPage);
            public Task<Page> PopAsync() => Host.PopAsync();
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get => content;
            set => content = (View)Adopt(content, value);
        }

        public override IEnumerable<Element> LogicalChildren => One(content);
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty TitleViewProperty = BindableProperty.Create<View>();

        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root) { PushAsync(root); }

        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }
        public Page CurrentPage => stack.LastOrDefault();
        public override IEnumerable<Element> LogicalChildren => stack;

        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);

        /// <summary>
        /// Completes at once with no page transition, unlike Xamarin.Forms, where the returned task
        /// finishes only after the push animation; appearing and disappearing are sent only once
        /// this NavigationPage has itself appeared.
        /// </summary>
        public Task PushAsync(Page page)
        {
            var previous = CurrentPage;
            stack.Add(page);
            page.Parent = this;
            if (HasAppeared)
            {
                previous?.SendDisappearing();
                page.SendAppearing();
            }
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (stack.Count < 2)
                return Task.FromResult<Page>(null);
            var page = CurrentPage;
            stack.RemoveAt(stack.Count - 1);
            page.SendDisappearing();
            page.Parent = null;
            if (HasAppeared)
                CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }
    }

    public class TabbedPage : Page
    {
        Page currentPage;

        public TabbedPage()
        {
            Children = new ElementList<Page>(this, page => CurrentPage ??= page);
        }

        public IList<Page> Children { get; }
        public Color BarBackgroundColor { get; set; }
        public Color SelectedTabColor { get; set; }
        public Color UnselectedTabColor { get; set; }
        public override IEnumerable<Element> LogicalChildren => Children;

        public Page CurrentPage
        {
            get => currentPage;
            set
            {
                if (currentPage == value)
                    return;
                var previous = currentPage;
                currentPage = value;
                if (HasAppeared)
                {
                    previous?.SendDisappearing();
                    value?.SendAppearing();
                }
            }
        }

        public IPlatformElementConfiguration<T, TabbedPage> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, TabbedPage>(this);
    }

    public class Application : Element
    {
        Page mainPage;

        public Application() { Current = this; }

        public static Application Current { get; private set; }

        public Page MainPage
        {
            get => mainPage;
            // Null is accepted here and clears the main page, while Xamarin.Forms throws
            // ArgumentNullException for a null MainPage.
            set
            {
                if (mainPage == value)
                    return;
                mainPage?.SendDisappearing();
                mainPage = (Page)Adopt(mainPage, value);
                value?.SendAppearing();
            }
        }

        public override IEnumerable<Element> LogicalChildren => One(mainPage);
    }

    public interface IConfigPlatform { }

    public interface IPlatformElementConfiguration<out TPlatform, out TElement>
        where TPlatform : IConfigPlatform where TElement : Element
    {
        TElement Element { get; }
    }

    sealed class PlatformElementConfiguration<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement>
        where TPlatform : IConfigPlatform where TElement : Element
    {
        public PlatformElementConfiguration(TElement element) { Element = element; }

        public TElement Element { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    using FormsElement = Xamarin.Forms.TabbedPage;

    public enum ToolbarPlacement { Default, Bottom }

    public static class TabbedPage
    {
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.Create<ToolbarPlacement>();

        public static void SetToolbarPlacement(this IPlatformElementConfiguration<Android, FormsElement> config, ToolbarPlacement value)
            => config.Element.SetValue(ToolbarPlacementProperty, value);
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create<bool>();

        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
    }
}
