using Android.Runtime;

[assembly: global::Android.Runtime.ResourceDesignerAttribute("SOLRANEX.App.Droid.Resource", IsApplication=true)]

namespace SOLRANEX.App.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
