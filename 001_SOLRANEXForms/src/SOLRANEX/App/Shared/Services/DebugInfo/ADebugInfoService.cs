/*
 * Abstract base that registers under the IDebugInfoService key through the IService override and
 * leaves the build and version number strings to subclasses.
 */
namespace SOLRANEX.App.Shared.Services.DebugInfo
{
    using System;
    using System.Runtime.CompilerServices;
    using SOLRANEX.Core.Services;

    public abstract class ADebugInfoService : AService, IDebugInfoService
    {
        public override Type IService
        {
            get
            {
                return typeof(IDebugInfoService);
            }
        }

        public abstract string GetBuildNumber();
        public abstract string GetVersionNumber();
    }
}
