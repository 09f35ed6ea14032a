// Stand-in for Xamarin.Forms (the real package is not served here): bindable objects, bindings, the element tree and name scopes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public sealed class BindableProperty
    {
        BindableProperty(string name, Type type, object defaultValue)
        {
            PropertyName = name;
            ReturnType = type;
            DefaultValue = defaultValue ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public object DefaultValue { get; }

        /// <summary>
        /// The name is the field name minus its Property suffix, e.g. TextProperty gives Text;
        /// there is no declaring type, binding mode or validation callback as in Xamarin.Forms.
        /// </summary>
        internal static BindableProperty Create<T>(object defaultValue = null, [CallerMemberName] string field = null)
            => new BindableProperty(field[..^"Property".Length], typeof(T), defaultValue);

        internal object Convert(object value)
        {
            if (value == null)
                return ReturnType.IsValueType ? DefaultValue : null;
            if (ReturnType.IsInstanceOfType(value))
                return value;
            if (value is string s)
            {
                if (ReturnType == typeof(bool))
                    return bool.Parse(s);
                if (ReturnType == typeof(Color))
                    return Color.FromHex(s);
            }
            if (ReturnType == typeof(string))
                return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            var implicitOp = ReturnType.GetMethod("op_Implicit", new[] { value.GetType() });
            if (implicitOp != null)
                return implicitOp.Invoke(null, new[] { value });
            return System.Convert.ChangeType(value, ReturnType, CultureInfo.InvariantCulture);
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingBase> bindings = new Dictionary<BindableProperty, BindingBase>();
        object bindingContext;
        bool ownContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => bindingContext;
            set
            {
                ownContext = true;
                SetContext(value);
            }
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (!bindable.ownContext)
                bindable.SetContext(value);
        }

        void SetContext(object value)
        {
            if (ReferenceEquals(bindingContext, value))
                return;
            bindingContext = value;
            foreach (var b in new List<KeyValuePair<BindableProperty, BindingBase>>(bindings))
                Apply(b.Key, b.Value);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() { }

        public object GetValue(BindableProperty property)
            => values.TryGetValue(property, out var v) ? v : property.DefaultValue;

        public void SetValue(BindableProperty property, object value) => Store(property, property.Convert(value));

        void Store(BindableProperty property, object value)
        {
            if (Equals(GetValue(property), value))
                return;
            values[property] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property.PropertyName));
        }

        /// <summary>
        /// Only a one-way binding from the context to this property is made, unlike Xamarin.Forms,
        /// which can also take a BindingBase and push values back.
        /// </summary>
        public void SetBinding(BindableProperty targetProperty, string path)
        {
            var binding = new Binding(path);
            bindings[targetProperty] = binding;
            Apply(targetProperty, binding);
        }

        void Apply(BindableProperty property, BindingBase binding)
        {
            if (bindingContext == null || !binding.TryGetValue(bindingContext, out var value))
                return;
            try
            {
                value = property.Convert(value);
            }
            catch (Exception)
            {
                return;
            }
            Store(property, value);
        }
    }

    public abstract class BindingBase
    {
        internal abstract bool TryGetValue(object source, out object value);
    }

    public sealed class Binding : BindingBase
    {
        public Binding(string path) { Path = path; }

        public string Path { get; }

        /// <summary>
        /// Path is looked up as one public property or field name, so a dotted or indexed path such
        /// as A.B resolves to nothing, where Xamarin.Forms would follow it; a null source gives
        /// true with a null value.
        /// </summary>
        internal override bool TryGetValue(object source, out object value)
        {
            value = null;
            if (source == null)
                return true;
            var type = source.GetType();
            var prop = type.GetProperty(Path);
            var field = prop == null ? type.GetField(Path) : null;
            if (prop == null && field == null)
                return false;
            value = prop != null ? prop.GetValue(source) : field.GetValue(source);
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public abstract class Element : BindableObject
    {
        Element parent;

        public string StyleId { get; set; }

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value)
                    return;
                parent = value;
                if (value?.BindingContext != null)
                    SetInheritedBindingContext(this, value.BindingContext);
            }
        }

        public virtual IEnumerable<Element> LogicalChildren => Array.Empty<Element>();

        internal static IEnumerable<Element> One(Element element) => element == null ? Array.Empty<Element>() : new[] { element };

        protected override void OnBindingContextChanged()
        {
            foreach (var child in LogicalChildren)
                SetInheritedBindingContext(child, BindingContext);
        }

        internal Element Adopt(Element old, Element child)
        {
            if (old != null)
                old.Parent = null;
            if (child != null)
                child.Parent = this;
            return child;
        }
    }

    sealed class ElementList<T> : Collection<T> where T : Element
    {
        readonly Element owner;
        readonly Action<T> added;

        public ElementList(Element owner, Action<T> added = null)
        {
            this.owner = owner;
            this.added = added;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.Parent = owner;
            added?.Invoke(item);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                var scope = NameScope.GetNameScope(e);
                if (scope != null)
                    return (T)scope.FindByName(name);
            }
            throw new InvalidOperationException("this element is not in a namescope");
        }
    }

    public class FocusEventArgs : EventArgs
    {
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create<bool>(true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create<bool>(true);

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public Color BackgroundColor { get; set; }
        public Brush Background { get; set; }
        public double HeightRequest { get; set; } = -1;
        public double WidthRequest { get; set; } = -1;
        public double MinimumHeightRequest { get; set; } = -1;
        public double MinimumWidthRequest { get; set; } = -1;
        bool isFocused;

        public event EventHandler<FocusEventArgs> Focused;

        /// <summary>
        /// Focus always returns true and raises Focused only once until Unfocus is called, which
        /// raises no Unfocused event; Xamarin.Forms asks the platform and reports whether focus was
        /// taken.
        /// </summary>
        public bool Focus()
        {
            if (!isFocused)
            {
                isFocused = true;
                Focused?.Invoke(this, new FocusEventArgs());
            }
            return true;
        }

        public void Unfocus() => isFocused = false;
    }

    public interface IGestureRecognizer { }

    public sealed class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public int NumberOfTapsRequired { get; set; } = 1;

        public event EventHandler Tapped;

        public void SendTapped(View sender) => Tapped?.Invoke(sender, EventArgs.Empty);
    }

    public class View : VisualElement
    {
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.Create<INameScope>();

        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public object FindByName(string name) => names.TryGetValue(name, out var o) ? o : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name))
                throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope", nameof(name));
            names[name] = scopedElement;
        }

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }

    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }
}
