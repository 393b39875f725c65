/*
 * Picks the data template for an item in a WPF items control. A Category that allows multiple
 * options gets the check-box template, any other Category gets the combo template, and
 * non-Category items fall back to the base selector.
 */
using System.Windows.Controls;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.View
{
    public class CategoryControlChooser : DataTemplateSelector
    {
        public System.Windows.DataTemplate ComboSelectorTemplate { get; set; }
        public System.Windows.DataTemplate CheckBoxesSelectorTemplate { get; set; }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            Category c = item as Category;

            if (c == null) return base.SelectTemplate(item, container);

            return c.HasMultipleOptions ? CheckBoxesSelectorTemplate : ComboSelectorTemplate;
        }
    }
}
