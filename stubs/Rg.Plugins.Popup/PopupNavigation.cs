// Stand-in for the Rg.Plugins.Popup package: the one shared popup stack over the app's pages.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static PopupNavigator Instance { get; } = new PopupNavigator();

        // Old form of Instance.PushAsync.
        public static Task PushAsync(PopupPage page, bool animate = true) => Instance.PushAsync(page, animate);
    }

    public class PopupNavigator
    {
        readonly List<PopupPage> pila = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => pila;

        /// <summary>
        /// The animate argument is ignored: unlike the package, which animates the popup in, this
        /// stub adds the page at once and returns a finished task.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            pila.Add(page);
            page.Parent = Application.Current;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        // An empty stack is left as it is.
        public Task PopAsync(bool animate = true)
        {
            if (pila.Count > 0)
                Quitar(pila[pila.Count - 1]);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            while (pila.Count > 0)
                Quitar(pila[pila.Count - 1]);
            return Task.CompletedTask;
        }

        internal void Quitar(PopupPage page)
        {
            if (!pila.Remove(page))
                return;
            page.SendDisappearing();
            page.Parent = null;
        }
    }
}
