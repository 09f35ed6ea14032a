// Stand-in for Xamarin.Forms (the real package is not served here): value types, enums, image sources and brushes.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public readonly struct Color : IEquatable<Color>
    {
        /// <summary>
        /// A default Color has isSet false, reads 0 for every channel and equals only other unset
        /// colors. Xamarin.Forms' Color.Default reads -1 for each channel instead.
        /// </summary>
        readonly bool isSet;

        public Color(double r, double g, double b, double a)
        {
            isSet = true;
            R = Math.Clamp(r, 0, 1);
            G = Math.Clamp(g, 0, 1);
            B = Math.Clamp(b, 0, 1);
            A = Math.Clamp(a, 0, 1);
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromUint(uint argb) => FromRgba((int)(argb >> 16) & 0xff, (int)(argb >> 8) & 0xff, (int)argb & 0xff, (int)(argb >> 24));

        /// <summary>
        /// Only six or eight hex digits after an optional '#' parse. For example, "#F0F8FF" becomes
        /// "FFF0F8FF" with full alpha, and anything else gives an unset Color. Xamarin.Forms also
        /// accepts the three- and four-digit forms.
        /// </summary>
        public static Color FromHex(string hex)
        {
            var h = hex.Trim().TrimStart('#');
            if (h.Length == 6)
                h = "FF" + h;
            return h.Length == 8 && uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v) ? FromUint(v) : default;
        }

        public bool Equals(Color other) => isSet == other.isSet && (!isSet || (R == other.R && G == other.G && B == other.B && A == other.A));
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => isSet ? HashCode.Combine(R, G, B, A) : 0;
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);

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
        public SolidColorBrush(Color color) { Color = color; }

        public Color Color { get; }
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

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }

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

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
    }

    [Flags]
    public enum AbsoluteLayoutFlags
    {
        None = 0,
        All = ~0
    }

    public class Keyboard
    {
        public static Keyboard Default { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
        public static Keyboard Plain { get; } = new Keyboard();
        public static Keyboard Telephone { get; } = new Keyboard();
        public static Keyboard Text { get; } = new Keyboard();
    }

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1 }

    [Flags]
    public enum TextDecorations { None = 0, Underline = 1 }

    public enum TextAlignment { Start, Center }
    public enum TextTransform { Default, Uppercase }
    public enum LineBreakMode { WordWrap }
    public enum Aspect { AspectFit, AspectFill }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ListViewSelectionMode { None, Single }
    public enum EditorAutoSizeOption { Disabled, TextChanges }
    public enum ClearButtonVisibility { Never, WhileEditing }
    public enum NamedSize { Default, Small, Medium, Large, Caption }

    public class Easing
    {
        public static readonly Easing SpringIn = new Easing();
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        /// <summary>
        /// The cancellation token is ignored here, and the factory runs on the calling thread when
        /// Stream is invoked, unlike Xamarin.Forms, which starts it with Task.Run and the token.
        /// </summary>
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = _ => Task.FromResult(stream()) };

        /// <summary>
        /// Every non-null string becomes a FileImageSource here, while Xamarin.Forms turns an
        /// absolute non-file URI, such as an http address, into a UriImageSource.
        /// </summary>
        public static implicit operator ImageSource(string source) => source == null ? null : FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
    }

    public class TextChangedEventArgs : EventArgs
    {
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }

        public bool Value { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object item) { Item = item; }

        public object Item { get; }
    }

    public class WebNavigatingEventArgs : EventArgs
    {
    }

    public class WebNavigatedEventArgs : EventArgs
    {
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
