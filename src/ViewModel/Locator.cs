namespace DORDAVIO.ViewModel
{
    /// <summary>
    /// App resource "Locator": pages bind their BindingContext to its Main.
    /// </summary>
    public class Locator
    {
        public MainViewModel Main => MainViewModel.GetInstance();
    }
}
