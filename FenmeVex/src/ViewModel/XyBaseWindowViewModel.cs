namespace FenmeVex.ViewModel
{
    /// <summary>
    /// Base of the view models of the program's windows.
    /// </summary>
    public class XyBaseWindowViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
    }
}
