/*
 * Declares a Xamarin.Forms WebView subclass that adds no members or behavior.
 */
using Xamarin.Forms;

namespace WaterBilling
{
    public class CustomWebView 
        : WebView
    {
        public CustomWebView() { }
    }
}
