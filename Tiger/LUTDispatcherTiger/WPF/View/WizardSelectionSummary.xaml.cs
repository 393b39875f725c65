/*
 * Code-behind for a WPF summary view that applies a frozen unit scale as its layout transform when
 * loaded. Its children are measured with unlimited space, each child after the first within the
 * previous one's desired size, and the last size is returned rounded up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.View
{
    /// <summary>
    /// Interaction logic for WizardSelectionSummary.xaml
    /// </summary>
    public partial class WizardSelectionSummary
    {
        public WizardSelectionSummary()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler((object s, RoutedEventArgs e) =>
            {
                Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                // Scale factors of 1 and 1 keep the layout at its measured size. Freezing makes
                // the transform read-only, and CanFreeze guards the call.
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
            // Infinite space lets each child report its natural size whatever constraint the
            // parent passes.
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
                    // Chaining means the last child's desired size becomes the result, e.g.
                    // 300x100 then 200x40 ends at 200x40.
                    measureSpec = element.DesiredSize;
                }
            }

            // Rounded up to whole units, e.g. 99.3 x 40.0 gives 100 x 40.
            Size measuredSize = new Size(Convert.ToInt32(Math.Ceiling(measureSpec.Width)), Convert.ToInt32(Math.Ceiling(measureSpec.Height)));
            return measuredSize;
        }
    }
}
