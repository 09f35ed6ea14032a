// Stand-in for Xamarin.Forms' XAML loader: Extensions.LoadFromXaml builds a page from its embedded .xaml at run time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms", XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly Dictionary<Assembly, Dictionary<string, XElement>> cache = new Dictionary<Assembly, Dictionary<string, XElement>>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var root = FindXaml(callingType)
                ?? throw new XamlParseException($"No embedded .xaml with x:Class=\"{callingType.FullName}\" in {callingType.Assembly.GetName().Name}");
            INameScope scope = new NameScope();
            NameScope.SetNameScope((BindableObject)(object)view, scope);
            new Loader(view, callingType.Assembly).Fill(view, root, scope);
            return view;
        }

        static XElement FindXaml(Type type)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(type.Assembly, out var map))
                {
                    cache[type.Assembly] = map = new Dictionary<string, XElement>();
                    foreach (var res in type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        using var stream = type.Assembly.GetManifestResourceStream(res);
                        var root = XDocument.Load(stream, LoadOptions.SetLineInfo).Root;
                        if (root.Attribute(XName.Get("Class", XNs)) is XAttribute cls) map[cls.Value] = root;
                    }
                }
                return map.TryGetValue(type.FullName, out var found) ? found : null;
            }
        }

        sealed class Loader
        {
            readonly object root;
            readonly Assembly assembly;
            public Loader(object root, Assembly assembly) { this.root = root; this.assembly = assembly; }

            object Create(XElement el, INameScope scope)
            {
                var type = Resolve(el.Name, el);
                if (type == typeof(DataTemplate))
                {
                    var body = el.Elements().Single();
                    var template = new DataTemplate(() =>
                    {
                        INameScope own = new NameScope();
                        var content = Create(body, own);
                        NameScope.SetNameScope((BindableObject)content, own);
                        return content;
                    });
                    if (el.Attribute(XName.Get("Name", XNs)) is XAttribute name) Register(scope, name.Value, template);
                    return template;
                }
                var obj = Activator.CreateInstance(type);
                Fill(obj, el, scope);
                return obj;
            }

            public void Fill(object obj, XElement el, INameScope scope)
            {
                foreach (var a in el.Attributes().Where(a => !a.IsNamespaceDeclaration))
                {
                    // Of the x: attributes, only x:Name is acted on here. Others, such as x:Key or
                    // x:DataType, which Xamarin.Forms uses, are skipped.
                    if (a.Name.NamespaceName == XNs) { if (a.Name.LocalName == "Name") Register(scope, a.Value, obj); continue; }
                    try { SetAttribute(obj, a); }
                    catch (Exception e) when (!(e is XamlParseException)) { throw Error(a, $"cannot set {a.Name.LocalName}=\"{a.Value}\" on {obj.GetType().Name}", e); }
                }
                foreach (var c in el.Elements())
                {
                    var name = c.Name.LocalName;
                    var dot = name.IndexOf('.');
                    if (dot < 0)
                    {
                        var cp = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name
                            ?? throw Error(c, $"{obj.GetType().Name} has no content property");
                        SetContent(obj, Property(obj.GetType(), cp), Create(c, scope));
                        continue;
                    }
                    var owner = Resolve(XName.Get(name.Substring(0, dot), c.Name.NamespaceName), c);
                    var member = name.Substring(dot + 1);
                    var values = c.Elements().Select(e => Create(e, scope)).ToList();
                    if (owner.IsInstanceOfType(obj) && Property(obj.GetType(), member) is PropertyInfo p)
                        foreach (var v in values) SetContent(obj, p, v);
                    else
                        ((BindableObject)obj).SetValue(Bindable(owner, member) ?? throw Error(c, $"no property {name}"), values.Single());
                }
            }

            void SetAttribute(object obj, XAttribute a)
            {
                string name = a.Name.LocalName, value = a.Value;
                var type = obj.GetType();
                var dot = name.LastIndexOf('.');
                if (dot > 0)
                {
                    var ns = a.Name.Namespace == XNamespace.None ? a.Parent.GetDefaultNamespace() : a.Name.Namespace;
                    var attached = Bindable(Resolve(ns + name.Substring(0, dot), a), name.Substring(dot + 1)) ?? throw Error(a, $"no attached property {name}");
                    ((BindableObject)obj).SetValue(attached, Convert(value, attached.ReturnType, type));
                    return;
                }
                if (type.GetEvent(name) is EventInfo ev) { ev.AddEventHandler(obj, Handler(ev, value, a)); return; }
                if (IsBinding(value, out var path))
                {
                    ((BindableObject)obj).SetBinding(Bindable(type, name) ?? throw Error(a, $"{name} is not bindable"), path);
                    return;
                }
                var p = Property(type, name) ?? throw Error(a, $"{type.Name} has no property {name}");
                p.SetValue(obj, Convert(value, p.PropertyType, type));
            }

            static void Register(INameScope scope, string name, object obj)
            {
                scope.RegisterName(name, obj);
                if (obj is Element e && e.StyleId == null) e.StyleId = name;
            }

            Delegate Handler(EventInfo ev, string method, XAttribute a)
            {
                for (var t = root.GetType(); t != null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == method && m.GetParameters().Length == 2) return Delegate.CreateDelegate(ev.EventHandlerType, root, m);
                throw Error(a, $"{root.GetType().Name} has no method {method}");
            }

            /// <summary>
            /// Only the Forms namespace and clr-namespace URIs resolve here. Elements in the x
            /// namespace, such as x:String or x:Array, which Xamarin.Forms supports, throw as an
            /// unknown xmlns.
            /// </summary>
            Type Resolve(XName name, IXmlLineInfo at)
            {
                string ns = name.NamespaceName, typeName;
                Assembly asm;
                if (ns == FormsNs) { asm = typeof(BindableObject).Assembly; typeName = "Xamarin.Forms." + name.LocalName; }
                else if (ns.StartsWith("clr-namespace:"))
                {
                    var parts = ns.Substring(14).Split(';').Select(s => s.Trim()).ToArray();
                    typeName = parts[0] + "." + name.LocalName;
                    var an = parts.Skip(1).FirstOrDefault(s => s.StartsWith("assembly="))?.Substring(9);
                    asm = an == null ? assembly : AppDomain.CurrentDomain.GetAssemblies().First(x => x.GetName().Name == an);
                }
                else throw Error(at, $"unknown xmlns \"{ns}\"");
                return asm.GetType(typeName) ?? throw Error(at, $"type {typeName} not found in {asm.GetName().Name}");
            }

            Exception Error(IXmlLineInfo at, string message, Exception inner = null)
                => new XamlParseException($"{root.GetType().Name}.xaml({at.LineNumber},{at.LinePosition}): {message}", inner);
        }

        static PropertyInfo Property(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) is PropertyInfo p) return p;
            return null;
        }

        static BindableProperty Bindable(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)?.GetValue(null) is BindableProperty bp) return bp;
            return null;
        }

        static void SetContent(object obj, PropertyInfo p, object value)
        {
            if (p.CanWrite && p.PropertyType.IsInstanceOfType(value)) { p.SetValue(obj, value); return; }
            ((IList)p.GetValue(obj)).Add(value);
        }

        /// <summary>
        /// Only a bare "{Binding path}" is understood here: the text after "{Binding" becomes the
        /// path verbatim, so "{Binding Name, Mode=TwoWay}" yields the path "Name, Mode=TwoWay".
        /// Xamarin.Forms parses Path, Mode, Converter and other options. Other markup extensions,
        /// such as StaticResource, are not recognized and reach Convert as plain text.
        /// </summary>
        static bool IsBinding(string value, out string path)
        {
            path = null;
            value = value.Trim();
            if (!value.StartsWith("{Binding") || !value.EndsWith("}")) return false;
            path = value.Substring(8, value.Length - 9).Trim();
            return true;
        }

        static object Convert(string value, Type type, Type target)
        {
            var t = type;
            var s = value.Trim();
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string) || t == typeof(object)) return value;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(double) && !double.TryParse(s, NumberStyles.Float, inv, out _))
                return Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), s, true), target);
            if (t.IsPrimitive) return System.Convert.ChangeType(s, t, inv);
            const BindingFlags statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.IgnoreCase;
            var named = t.GetField(s, statics)?.GetValue(null) ?? t.GetProperty(s, statics)?.GetValue(null);
            if (t.IsInstanceOfType(named)) return named;
            if (t == typeof(Color)) return Color.FromHex(s);
            if (t == typeof(ImageSource)) return ImageSource.FromFile(s);
            if (t == typeof(Brush)) return new SolidColorBrush((Color)Convert(s, typeof(Color), target));
            // A lone "*" fails here, because TrimEnd leaves an empty string for double.Parse,
            // while Xamarin.Forms reads it as one star. "2*" gives a star length of 2, and "Auto"
            // is found by the named lookup above.
            if (t == typeof(GridLength) && s.EndsWith("*"))
                return new GridLength(double.Parse(s.TrimEnd('*'), inv), GridUnitType.Star);
            var args = s.Split(',').Select(x => (object)double.Parse(x.Trim(), inv)).ToArray();
            var ctor = t.GetConstructor(Enumerable.Repeat(typeof(double), args.Length).ToArray())
                ?? throw new XamlParseException($"cannot convert \"{value}\" to {t.Name}");
            return ctor.Invoke(args);
        }
    }
}
