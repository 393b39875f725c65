namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel
{
    /// <summary>
    /// A category of the option code page; several selectable options are chosen with check boxes.
    /// </summary>
    public class Category
    {
        public bool HasMultipleOptions { get; set; }
    }
}
