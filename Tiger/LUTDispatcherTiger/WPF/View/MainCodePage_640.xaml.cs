/*
 * Code-behind for a WPF view whose data context is a MainCodeSelectionViewModel. Copy and paste
 * routed commands are forwarded to that view model's CopyCommand and PasteCommand, and errors
 * during execution are logged rather than thrown. Layout is overridden: children are measured with
 * unlimited space, each one against the previous child's desired size, and the last size is
 * rounded up. Each child is then arranged at the top-left corner at its desired size. Once loaded,
 * the view gets a frozen unit scale as its layout transform.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using Utils = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.View
{
    /// <summary>
    /// Interaction logic for MainCodePage_640.xaml
    /// </summary>
    public partial class MainCodePage_640
    {
        public MainCodePage_640()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler((object s, RoutedEventArgs e) =>
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                Matrix m = source != null && source.CompositionTarget != null ? source.CompositionTarget.TransformToDevice : Matrix.Identity;
                // Scale factors of 1 and 1 leave the laid-out size unchanged.
                var tra = new ScaleTransform(1, 1);

                // Freezing makes the transform read-only, and CanFreeze guards against a transform
                // that cannot be frozen.
                if (tra.CanFreeze)
                {
                    tra.Freeze();
                }
                this.LayoutTransform = tra;
            });
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Offering infinite space lets each child report its natural size whatever constraint
            // the parent passes in.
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
                    // The next child is measured against this child's desired size, and the last
                    // child's size becomes the result. For example, a first child desiring 200x50
                    // and a second desiring 150x30 give 150x30.
                    measureSpec = element.DesiredSize;
                }
            }

            // Rounding up to whole units keeps fractional sizes from being cut short, e.g. 120.2 x
            // 33.5 becomes 121 x 34.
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
                    // Every child is placed at the origin at its desired size, so children
                    // overlap, while the returned size is the sum of all desired widths and
                    // heights.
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
            // The enabled state comes from the view model's command. Marking the query handled
            // stops it routing further up the tree.
            e.CanExecute = (this.DataContext as MainCodeSelectionViewModel).CopyCommand.CanExecute(null);
            e.Handled = true;
        }

        private void CopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                (this.DataContext as MainCodeSelectionViewModel).CopyCommand.Execute(sender);
                // Handled is set only after Execute returns; if Execute throws, the exception is
                // logged at debug level and not rethrown.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Utils.Log.Debug(ex, "Error while copying the order code. {0}", ex.Message);
            }
        }
        
        private void PasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Mirrors the copy query, using the view model's PasteCommand.
            e.CanExecute = (this.DataContext as MainCodeSelectionViewModel).PasteCommand.CanExecute(null);
            e.Handled = true;
        }

        private void PasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                (this.DataContext as MainCodeSelectionViewModel).PasteCommand.Execute(sender);
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Utils.Log.Debug(ex, "Error while pasting the order code. {0}", ex.Message);
            }
        }

        private void InformationTextElement_OnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            // Runs when a binding updates the information text element, forcing a re-render so the
            // new text is drawn.
            base.InvalidateVisual();
        }
    }
}
