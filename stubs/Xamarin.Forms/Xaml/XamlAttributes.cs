// Stand-in for Xamarin.Forms' XAML loader (Xamarin.Forms.Xaml): the attributes and exception that pages and generated code use.
using System;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Only Compile is defined here; Xamarin.Forms also has Skip, with value 1.
    /// </summary>
    [Flags]
    public enum XamlCompilationOptions { Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) => XamlCompilationOptions = xamlCompilationOptions;
        public XamlCompilationOptions XamlCompilationOptions { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath) => FilePath = filePath;
        public string FilePath { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XamlResourceIdAttribute : Attribute
    {
        public XamlResourceIdAttribute(string resourceId, string path, Type type) { ResourceId = resourceId; Path = path; Type = type; }
        public string ResourceId { get; }
        public string Path { get; }
        public Type Type { get; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
