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
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f0b0000
			public const int TabLayout = 2131427328;
			
			// aapt resource value: 0x7f0b0001
			public const int ToolBar = 2131427329;
			
			private Layout()
			{
			}
		}
	}
}
