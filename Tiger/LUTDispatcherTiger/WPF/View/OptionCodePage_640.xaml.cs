/*
 * Code-behind for a WPF view bound to an OptionCodeSelectionViewModel. Copy and paste routed
 * commands go to the view model's commands, with errors logged and swallowed. A browse button lets
 * the user pick a license file, and the composition code read from it replaces the view model's
 * options. Layout is overridden as on the other pages: children are measured with unlimited space,
 * the measurement is chained through them and the result rounded up, and each child is arranged at
 * the origin at its desired size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using Utils = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Resources;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.View
{
    /// <summary>
    /// Interaction logic for OptionCodePage_640.xaml
    /// </summary>
    public partial class OptionCodePage_640
    {
        public OptionCodePage_640()
        {
            InitializeComponent();

            // Once the view is in the visual tree, a frozen 1:1 scale is applied as its layout
            // transform.
            Loaded += new RoutedEventHandler((object s, RoutedEventArgs e) =>
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                Matrix m = source != null && source.CompositionTarget != null ? source.CompositionTarget.TransformToDevice : Matrix.Identity;
                var tra = new ScaleTransform(1, 1);

                if (tra.CanFreeze)
                {
                    tra.Freeze();
                }
                this.LayoutTransform = tra;
            });
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Infinite space lets each child report its natural size regardless of the parent's
            // constraint.
            Size measureSpec = new Size(double.PositiveInfinity, double.PositiveInfinity);
            base.MeasureOverride(measureSpec);
            System.Collections.IEnumerator children = LogicalChildren;
            if (children == null)
            {
                return measureSpec;
            }

            children.Reset();
            while (children.MoveNext())
            {
                object child = children.Current;
                UIElement element = child as UIElement;

                if (element != null)
                {
                    element.Measure(measureSpec);
                    // The next child is measured within this size and the last child's size is
                    // returned, e.g. 250x90 then 180x40 yields 180x40.
                    measureSpec = element.DesiredSize;
                }
            }

            // Rounding up to whole units, e.g. 64.4 x 18.2 becomes 65 x 19.
            Size measuredSize = new Size(Convert.ToInt32(Math.Ceiling(measureSpec.Width)), Convert.ToInt32(Math.Ceiling(measureSpec.Height)));
            return measuredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double totalwidth = 0;
            double totalheight = 0;

            System.Collections.IEnumerator children = LogicalChildren;
            if (children == null)
            {
                return finalSize;
            }

            while (children.MoveNext())
            {
                object child = children.Current;
                UIElement element = child as UIElement;

                if (element != null)
                {
                    // Children all start at the top-left corner and overlap, while the reported
                    // size adds up every desired width and height, e.g. 100x20 and 50x30 give
                    // 150x50.
                    totalheight += element.DesiredSize.Height;
                    totalwidth += element.DesiredSize.Width;
                    double left = 0;
                    double top = 0;
                    element.Arrange(new System.Windows.Rect(left, top, element.DesiredSize.Width, element.DesiredSize.Height));
                }
            }

            return new Size(totalwidth, totalheight);
        }

        private void CopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The enabled state comes from the view model's CopyCommand. Handled stops the query
            // from routing further.
            e.CanExecute = (this.DataContext as OptionCodeSelectionViewModel).CopyCommand.CanExecute(null);
            e.Handled = true;
        }

        private void CopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                (this.DataContext as OptionCodeSelectionViewModel).CopyCommand.Execute(sender);
                // Handled is set only if Execute returns; an exception is logged at debug level
                // and not rethrown.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Utils.Log.Debug(ex, "Error while copying the order code. {0}", ex.Message);
            }
        }

        private void PasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same pattern as the copy query, for PasteCommand.
            e.CanExecute = (this.DataContext as OptionCodeSelectionViewModel).PasteCommand.CanExecute(null);
            e.Handled = true;
        }

        private void PasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                (this.DataContext as OptionCodeSelectionViewModel).PasteCommand.Execute(sender);
                // A failed paste is logged at debug level and the event stays unhandled.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Utils.Log.Debug(ex, "Error while pasting the order code. {0}", ex.Message);
            }
        }

        private void InformationTextElement_OnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            // A binding update on the information text element forces a re-render so the changed
            // text is drawn.
            base.InvalidateVisual();
        }

        private void BtnBrowseLicenseFile_Click(object sender, RoutedEventArgs e)
        {
            // Uses the Windows Forms file dialog, with title and filter taken from the wizard UI
            // texts; .gz is the default extension added when the user types a name without one.
            var openfiledialog = new System.Windows.Forms.OpenFileDialog
            {
                Title = Dyn_WizardUITexts.LicenseFileImportDialogTitle,
                DefaultExt = ".gz",
                Filter = Dyn_WizardUITexts.LicenseFileImportDialogFilter
            };

            // Any result other than OK, such as Cancel, leaves the options unchanged.
            if (openfiledialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                ICompositionOrderInfo newCode = OptionCodeSelectionViewModel.GetLicenseFileCompositionCode(openfiledialog.FileName);
                // A null code from the license file leaves the current options in place.
                if (newCode == null) return;
                OptionCodeSelectionViewModel vm = DataContext as OptionCodeSelectionViewModel;
                // The options are replaced as a whole only when the data context is the expected
                // view model; otherwise the code read from the file goes unused.
                if (vm != null)
                {
                    vm.Options = newCode.Options;
                }
            }
        }
    }
}
