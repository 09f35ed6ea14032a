// Stand-in for Xamarin.Forms (the real package is not served here): controls, cells, templates, list and web views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create<string>();
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create<Color>();

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get; set; } = 14;
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        [Obsolete("XAlign is obsolete as of version 2.0.0. Please use HorizontalTextAlignment instead.")]
        public TextAlignment XAlign { get => HorizontalTextAlignment; set => HorizontalTextAlignment = value; }
        public Thickness Padding { get; set; }
        public LineBreakMode LineBreakMode { get; set; } = LineBreakMode.WordWrap;
        public TextDecorations TextDecorations { get; set; }
        public TextTransform TextTransform { get; set; } = TextTransform.Default;
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create<string>();
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create<object>();

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color TextColor { get; set; }
        public double FontSize { get; set; } = 14;
        public FontAttributes FontAttributes { get; set; }
        public ImageSource ImageSource { get; set; }
        public Thickness Padding { get; set; }
        public int CornerRadius { get; set; } = -1;

        public event EventHandler Clicked;

        public void SendClicked()
        {
            if (IsEnabled)
                Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create<ImageSource>();
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create<object>();

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Clicked;

        public void SendClicked()
        {
            if (IsEnabled)
                Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
    }

    public class BoxView : View
    {
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
    }

    public class ProgressBar : View
    {
        public double Progress { get; set; }

        /// <summary>
        /// The value is set at once, clamped to 0..1, and length and easing are ignored, where
        /// Xamarin.Forms animates over length milliseconds.
        /// </summary>
        public Task<bool> ProgressTo(double value, uint length, Easing easing)
        {
            Progress = Math.Clamp(value, 0, 1);
            return Task.FromResult(false);
        }
    }

    public abstract class InputView : View
    {
        string text;

        public string Text
        {
            get => text;
            set
            {
                if (text == value)
                    return;
                text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        public string Placeholder { get; set; }
        public Color PlaceholderColor { get; set; }
        public Color TextColor { get; set; }
        public Keyboard Keyboard { get; set; } = Keyboard.Default;
        public int MaxLength { get; set; } = int.MaxValue;
        public bool IsSpellCheckEnabled { get; set; } = true;
        public double FontSize { get; set; } = 14;
        public FontAttributes FontAttributes { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public bool IsTextPredictionEnabled { get; set; } = true;
        public ClearButtonVisibility ClearButtonVisibility { get; set; }
    }

    public class Editor : InputView
    {
        public EditorAutoSizeOption AutoSize { get; set; }
    }

    public class SearchBar : InputView
    {
        public Color CancelButtonColor { get; set; }
    }

    public class Picker : View
    {
        readonly List<string> items = new List<string>();
        IList itemsSource;
        BindingBase itemDisplayBinding;
        int selectedIndex = -1;

        public string Title { get; set; }
        public IList<string> Items => items;

        public IList ItemsSource
        {
            get => itemsSource;
            set { itemsSource = value; ResetItems(); }
        }

        public BindingBase ItemDisplayBinding
        {
            get => itemDisplayBinding;
            set { itemDisplayBinding = value; ResetItems(); }
        }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                value = Math.Clamp(value, -1, items.Count - 1);
                if (selectedIndex == value)
                    return;
                selectedIndex = value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedIndexChanged;

        void ResetItems()
        {
            items.Clear();
            SelectedIndex = -1;
            if (itemsSource != null)
                foreach (var item in itemsSource)
                    items.Add((itemDisplayBinding != null && itemDisplayBinding.TryGetValue(item, out var v) ? v : item)?.ToString() ?? "");
        }
    }

    [ContentProperty("Content")]
    public class RadioButton : View
    {
        bool isChecked;

        public object Content { get; set; }
        public string GroupName { get; set; }
        public FontAttributes FontAttributes { get; set; }

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                if (value)
                {
                    Element scope = string.IsNullOrEmpty(GroupName) ? Parent : this;
                    while (!string.IsNullOrEmpty(GroupName) && scope.Parent != null && !(scope is Page))
                        scope = scope.Parent;
                    foreach (var other in Descendants(scope).OfType<RadioButton>().ToList())
                        if (other != this && other.GroupName == GroupName)
                            other.IsChecked = false;
                }
                CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        static IEnumerable<Element> Descendants(Element root)
            => root == null ? Enumerable.Empty<Element>() : root.LogicalChildren.SelectMany(c => Descendants(c).Prepend(c));
    }

    public class Cell : Element
    {
        public event EventHandler Appearing;

        public void SendAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get => view;
            set => view = (View)Adopt(view, value);
        }

        public override IEnumerable<Element> LogicalChildren => One(view);
    }

    public class DataTemplate : IDataTemplate
    {
        Func<object> loadTemplate;

        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate; }

        Func<object> IDataTemplate.LoadTemplate { get => loadTemplate; set => loadTemplate = value; }

        public object CreateContent() => loadTemplate != null ? loadTemplate() : throw new InvalidOperationException("LoadTemplate should not be null");
    }

    public class ListView : View
    {
        IEnumerable itemsSource;
        DataTemplate itemTemplate;
        List<Cell> cells = new List<Cell>();

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set { itemsSource = value; BuildCells(); }
        }

        public DataTemplate ItemTemplate
        {
            get => itemTemplate;
            set { itemTemplate = value; BuildCells(); }
        }

        public bool HasUnevenRows { get; set; }
        public Color SeparatorColor { get; set; }
        public ListViewSelectionMode SelectionMode { get; set; } = ListViewSelectionMode.Single;
        public IReadOnlyList<Cell> TemplatedItems => cells;
        public override IEnumerable<Element> LogicalChildren => cells;

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>
        /// Only ItemTapped is raised with the cell's BindingContext; unlike Xamarin.Forms, no
        /// selected item is set and no ItemSelected event fires.
        /// </summary>
        public void NotifyRowTapped(int index)
        {
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(cells[index].BindingContext));
        }

        /// <summary>
        /// Every cell is built and sent Appearing at once, where Xamarin.Forms creates and shows
        /// cells as rows come on screen; with no template each item becomes a ViewCell holding a
        /// Label with the item's ToString, where Xamarin.Forms uses a TextCell.
        /// </summary>
        void BuildCells()
        {
            foreach (var old in cells)
                old.Parent = null;
            cells = new List<Cell>();
            if (itemsSource == null)
                return;
            foreach (var item in itemsSource)
            {
                var cell = itemTemplate?.CreateContent() as Cell ?? new ViewCell { View = new Label { Text = item?.ToString() } };
                cell.Parent = this;
                cell.BindingContext = item;
                cells.Add(cell);
            }
            foreach (var cell in cells)
                cell.SendAppearing();
        }
    }

    public class ToolbarItem : Element
    {
        public string Text { get; set; }
        public ImageSource IconImageSource { get; set; }

        public event EventHandler Clicked;

        public void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class WebView : View
    {
        WebViewSource source;

        /// <summary>
        /// No page is loaded: setting Source only posts Navigating and then Navigated to the main
        /// loop, carrying no URL or navigation result as the Xamarin.Forms events do.
        /// </summary>
        public WebViewSource Source
        {
            get => source;
            set
            {
                source = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    Navigating?.Invoke(this, new WebNavigatingEventArgs());
                    Navigated?.Invoke(this, new WebNavigatedEventArgs());
                });
            }
        }

        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;
    }
}
