// Stand-in for Xamarin.Forms (the real package is not served here): value types, enums, image sources and brushes.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public readonly struct Color : IEquatable<Color>
    {
        readonly bool isSet;

        public Color(double r, double g, double b, double a)
        {
            isSet = true;
            R = Math.Clamp(r, 0, 1);
            G = Math.Clamp(g, 0, 1);
            B = Math.Clamp(b, 0, 1);
            A = Math.Clamp(a, 0, 1);
        }

        public Color(double r, double g, double b) : this(r, g, b, 1) { }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => !isSet;

        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromUint(uint argb) => FromRgba((int)(argb >> 16) & 0xff, (int)(argb >> 8) & 0xff, (int)argb & 0xff, (int)(argb >> 24));

        public static Color FromHex(string hex)
        {
            var h = hex.Trim().TrimStart('#');
            if (h.Length == 3 || h.Length == 4)
                h = string.Concat(Array.ConvertAll(h.ToCharArray(), c => new string(c, 2)));
            if (h.Length == 6)
                h = "FF" + h;
            return h.Length == 8 && uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v) ? FromUint(v) : Default;
        }

        internal static Color Parse(string value)
        {
            value = value.Trim();
            if (value.StartsWith("#"))
                return FromHex(value);
            var field = typeof(Color).GetField(value, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            return field != null ? (Color)field.GetValue(null) : throw new FormatException($"Cannot convert \"{value}\" into Xamarin.Forms.Color");
        }

        public string ToHex() => $"#{(int)Math.Round(A * 255):X2}{(int)Math.Round(R * 255):X2}{(int)Math.Round(G * 255):X2}{(int)Math.Round(B * 255):X2}";

        public bool Equals(Color other) => isSet == other.isSet && (!isSet || (R == other.R && G == other.G && B == other.B && A == other.A));
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => isSet ? HashCode.Combine(R, G, B, A) : 0;
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override string ToString() => isSet ? $"[Color: A={A}, R={R}, G={G}, B={B}]" : "[Color: Default]";

        public static readonly Color Default = default;
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color AliceBlue = FromHex("#F0F8FF");
        public static readonly Color Black = FromHex("#000000");
        public static readonly Color Brown = FromHex("#A52A2A");
        public static readonly Color DarkBlue = FromHex("#00008B");
        public static readonly Color DarkGreen = FromHex("#006400");
        public static readonly Color Gold = FromHex("#FFD700");
        public static readonly Color Green = FromHex("#008000");
        public static readonly Color Maroon = FromHex("#800000");
        public static readonly Color Navy = FromHex("#000080");
        public static readonly Color Red = FromHex("#FF0000");
        public static readonly Color Silver = FromHex("#C0C0C0");
        public static readonly Color SkyBlue = FromHex("#87CEEB");
        public static readonly Color White = FromHex("#FFFFFF");
        public static readonly Color WhiteSmoke = FromHex("#F5F5F5");
    }

    public abstract class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }

        public Color Color { get; set; }
    }

    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    [Flags]
    public enum AbsoluteLayoutFlags
    {
        None = 0,
        XProportional = 1,
        YProportional = 2,
        WidthProportional = 4,
        HeightProportional = 8,
        PositionProportional = 3,
        SizeProportional = 12,
        All = ~0
    }

    public class Keyboard
    {
        public static Keyboard Default { get; } = new Keyboard();
        public static Keyboard Email { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
        public static Keyboard Plain { get; } = new Keyboard();
        public static Keyboard Telephone { get; } = new Keyboard();
        public static Keyboard Text { get; } = new Keyboard();
    }

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

    [Flags]
    public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }

    public enum TextAlignment { Start, Center, End }
    public enum TextTransform { None, Default, Lowercase, Uppercase }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ListViewSelectionMode { None, Single }
    public enum EditorAutoSizeOption { Disabled, TextChanges }
    public enum ClearButtonVisibility { Never, WhileEditing }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }

    public class Easing
    {
        readonly Func<double, double> easingFunc;

        public Easing(Func<double, double> easingFunc) { this.easingFunc = easingFunc; }

        public double Ease(double v) => easingFunc(v);

        public static readonly Easing SpringIn = new Easing(x => x * x * ((1.70158 + 1) * x - 1.70158));
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = _ => Task.FromResult(stream()) };

        public static implicit operator ImageSource(string source) => source == null ? null : FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }

        public override string ToString() => $"File: {File}";
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }

        public bool Value { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public enum WebNavigationEvent { Back = 1, Forward, NewPage, Refresh }
    public enum WebNavigationResult { Success = 1, Cancel, Timeout, Failure }

    public class WebNavigationEventArgs : EventArgs
    {
        protected WebNavigationEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url)
        {
            NavigationEvent = navigationEvent;
            Source = source;
            Url = url;
        }

        public WebNavigationEvent NavigationEvent { get; }
        public WebViewSource Source { get; }
        public string Url { get; }
    }

    public class WebNavigatingEventArgs : WebNavigationEventArgs
    {
        public WebNavigatingEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) : base(navigationEvent, source, url) { }

        public bool Cancel { get; set; }
    }

    public class WebNavigatedEventArgs : WebNavigationEventArgs
    {
        public WebNavigatedEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url, WebNavigationResult result) : base(navigationEvent, source, url)
        {
            Result = result;
        }

        public WebNavigationResult Result { get; }
    }

    public abstract class WebViewSource
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };

        public static implicit operator WebViewSource(Uri url) => new UrlWebViewSource { Url = url?.AbsoluteUri };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
    }
}
