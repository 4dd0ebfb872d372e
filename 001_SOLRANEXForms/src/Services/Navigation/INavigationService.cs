/*
 * Navigation contract: pages are registered under a string key, then reached by key, by type or by
 * type argument, with optional animation and arguments, plus back and forward.
 */
using System;

namespace SOLRANEX.Forms.Services.Navigation
{
    public interface INavigationService
    {
        void RegisterPage(string pageKey, Type pageType);

        void NavigateTo(string pageKey, bool animated = true, params object[] args);
        void NavigateTo(Type pageType, bool animated = true, params object[] args);
        void NavigateTo<T>(bool animated = true, params object[] args) where T : class;

        void GoBack();
        void GoForward();
    }
}
