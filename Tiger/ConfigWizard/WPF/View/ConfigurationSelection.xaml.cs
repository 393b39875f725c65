/*
 * Hosts the configuration selection page of the wizard and keeps it at a fixed physical size
 * regardless of display DPI. Once the control is loaded, a layout transform cancels the system DPI
 * scaling. MeasureOverride then reports the size of its content measured without limits. The
 * Browse button opens a WinForms file dialog and writes the chosen path, or an empty string on
 * cancel, into the FilePath of the bound ConfigurationSelectionViewModel.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using WinForms = System.Windows.Forms;
using DRAVEVIO.FI.ConfigurationWizardTiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel;
using System.Windows;
using System.Windows.Media;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.View
{
    /// <summary>
    /// Interaction logic for ConfigurationSelection.xaml
    /// </summary>
    public partial class ConfigurationSelection : UserControl
    {
        public ConfigurationSelection()
        {
            this.InitializeComponent();
            //Added to make charactor size unchanged in different resulutions.
            this.Loaded += (s, e) =>
            {
                // TransformToDevice holds the DPI scale factors, for example M11 = M22 = 1.5 at
                // 144 DPI. It is only available once the control is connected to a presentation
                // source, which is why this runs in Loaded and not directly in the constructor.
                System.Windows.Media.Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                // The inverse factors undo the DPI scaling: at 1.5 the scale becomes about 0.667,
                // so the content covers the same device pixels as at 96 DPI.
                ScaleTransform dpiTransform = new ScaleTransform(1 / m.M11, 1 / m.M22);
                if (dpiTransform.CanFreeze)
                {
                    dpiTransform.Freeze();
                }
                this.LayoutTransform = dpiTransform;
            };
        }

        //Added to make charactor size unchanged in different resulutions.
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            // The incoming constraint is ignored; children are measured as if unbounded, so their
            // natural size becomes the reported size.
            System.Windows.Size size = new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity);
            base.MeasureOverride(size);

            IEnumerator children = LogicalChildren;

            if (children == null)
                return size;

            children.Reset();
            while (children.MoveNext())
            {
                object curChild = children.Current;
                System.Windows.UIElement child = curChild as System.Windows.UIElement;

                if (child != null)
                {
                    // Each UIElement child after the first is measured with the previous child's
                    // desired size, and the value returned is the last UIElement child's desired
                    // size.
                    child.Measure(size);

                    size = child.DesiredSize;
                }
            }
            // Rounds up to whole units, for example a desired size of 120.3 x 40.7 becomes 121 x
            // 41.
            System.Windows.Size result = new System.Windows.Size(Convert.ToInt32(Math.Ceiling(size.Width)), Convert.ToInt32(Math.Ceiling(size.Height)));

            return result;
        }
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            // The using block disposes the WinForms dialog once a result has been taken.
            using (WinForms.OpenFileDialog dialog = new WinForms.OpenFileDialog())
            {
                dialog.Title = Dyn_WizardUITexts.Config_Selection_Example_OpenFileDialog;
                dialog.ShowHelp = true;
                dialog.RestoreDirectory = true;
                dialog.FilterIndex = 0;
                dialog.Filter = Dyn_WizardUITexts.Config_Selection_Example_OpenFileDialog_Filter;

                // If the DataContext is not a ConfigurationSelectionViewModel, the dialog still
                // opens but no path is stored.
                var context = this.DataContext as ConfigurationSelectionViewModel;
                if (dialog.ShowDialog() == WinForms.DialogResult.OK)
                {
                    if (context != null)
                        context.FilePath = dialog.FileName;
                }
                else
                {
                    // On cancel the earlier path is cleared, so the view model never keeps a stale
                    // selection.
                    if (context != null)
                        context.FilePath = string.Empty;
                }
            }
        }
    }
}
