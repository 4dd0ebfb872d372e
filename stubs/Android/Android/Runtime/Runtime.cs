// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Runtime attributes and ResourceIdManager.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// On a device this fixes the library resource ids at start; the app's ids here are already final.
    /// </summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
