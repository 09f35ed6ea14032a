#pragma warning disable 1591

namespace WaterBilling.Droid {
    
    
    /// <summary>Android 리소스 바인딩에 대한 클래스입니다.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        static Resource() {
            Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
    }
}
