/*
 * Represents one drawer menu entry, whose NavigateCommand closes every open popup and then
 * navigates to PageName. Each entry creates its own NavigationService and gives it a new
 * MessagingService.
 */
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using Rg.Plugins.Popup.Services;
using System.Windows.Input;

namespace DORDAVIO.ViewModel
{
    public class MenuItemViewModel
    {
        #region Attributes
        NavigationService navigationService;
        MessagingService Ms;
        #endregion

        #region Properties
        public string Icon { get; set; }
        public string Title { get; set; }
        public string PageName { get; set; }
        #endregion

        #region Constructor
        public MenuItemViewModel()
        {
            navigationService = new NavigationService();
            Ms = new MessagingService();
            this.navigationService.Ms = Ms;
        }
        #endregion

        #region Metodos
        public ICommand NavigateCommand
        {
            get
            {
                return new RelayCommand(Navigate);
            }
        }

        private async void Navigate()
        {
            // Awaited first, so navigation starts only after the popups have closed with
            // animation.
            await PopupNavigation.Instance.PopAllAsync(true);

            await navigationService.Navigate(PageName);
        }
        #endregion
    }
}
