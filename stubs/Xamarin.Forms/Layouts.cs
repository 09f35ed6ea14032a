// Stand-in for Xamarin.Forms (the real package is not served here): layouts that hold their children (nothing is measured or drawn).
using System.Collections.Generic;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        /// <summary>
        /// A plain property here, unlike Xamarin.Forms, where Padding is backed by a bindable
        /// property and a change triggers a new layout.
        /// </summary>
        public Thickness Padding { get; set; }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() { Children = new ElementList<T>(this); }

        public IList<T> Children { get; }

        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public sealed class RowDefinition
    {
        public GridLength Height { get; set; } = GridLength.Star;
    }

    public sealed class ColumnDefinition
    {
        public GridLength Width { get; set; } = GridLength.Star;
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.Create<int>();
        public static readonly BindableProperty ColumnProperty = BindableProperty.Create<int>();
        public static readonly BindableProperty RowSpanProperty = BindableProperty.Create<int>(1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.Create<int>(1);

        /// <summary>
        /// These are plain lists here. In Xamarin.Forms they are definition collections whose
        /// changes make the grid lay out again.
        /// </summary>
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);
    }

    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.Create<Rectangle>();
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.Create<AbsoluteLayoutFlags>();

        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) => bindable.SetValue(LayoutBoundsProperty, bounds);
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) => bindable.SetValue(LayoutFlagsProperty, flags);
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        View content;

        public View Content
        {
            get => content;
            set => content = (View)Adopt(content, value);
        }

        public override IEnumerable<Element> LogicalChildren => One(content);
    }

    public class Frame : ContentView
    {
        public Frame() { Padding = new Thickness(20); }

        public Color BorderColor { get; set; }
        public float CornerRadius { get; set; } = -1;
        public bool HasShadow { get; set; } = true;
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        View content;

        public View Content
        {
            get => content;
            set => content = (View)Adopt(content, value);
        }

        public override IEnumerable<Element> LogicalChildren => One(content);
    }
}
