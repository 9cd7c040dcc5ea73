// Stand-in for Rg.Plugins.Popup (not served here): popup pages kept on a stack that the terminal platform shows.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage { }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        readonly List<PopupPage> popupStack = new List<PopupPage>();
        public static PopupNavigation Instance { get; } = new PopupNavigation();
        public IReadOnlyList<PopupPage> PopupStack => popupStack;

        /// <summary>
        /// Ignores animate and completes at once, where the library animates the popup when animate
        /// is true.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            popupStack.Add(page);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (popupStack.Count == 0)
                throw new InvalidOperationException("No Page in PopupStack");
            popupStack.RemoveAt(popupStack.Count - 1);
            return Task.CompletedTask;
        }
    }
}
