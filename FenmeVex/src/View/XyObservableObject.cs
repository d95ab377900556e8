namespace FenmeVex.View
{
    /// <summary>
    /// Base of the program's bindable models.
    /// </summary>
    public class XyObservableObject : GalaSoft.MvvmLight.ObservableObject
    {
    }
}
