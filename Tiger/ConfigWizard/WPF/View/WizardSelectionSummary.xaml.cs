/*
 * Code-behind for the summary page of the wizard's selections, containing only sizing behaviour.
 * After loading, the control applies a frozen ScaleTransform equal to the inverse of the device
 * DPI factors, which keeps characters the same physical size at any resolution. MeasureOverride
 * measures its logical children with infinite space and returns the desired size of the last
 * UIElement child, rounded up to whole units.
 */
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.View
{
    /// <summary>
    /// Interaction logic for WizardSelectionSummary.xaml
    /// </summary>
    public partial class WizardSelectionSummary : UserControl
    {
        public WizardSelectionSummary()
        {
            InitializeComponent();
            //Added to make charactor size unchanged in different resulutions.
            this.Loaded += (s, e) =>
            {
                // The window's device transform exists only after the control is loaded and
                // connected to a presentation source.
                System.Windows.Media.Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                // At 192 DPI the factors are 2, so the scale is 0.5 and the layout is halved back.
                ScaleTransform dpiTransform = new ScaleTransform(1 / m.M11, 1 / m.M22);
                if (dpiTransform.CanFreeze)
                {
                    // A frozen transform cannot be modified later, and WPF need not watch it for
                    // changes.
                    dpiTransform.Freeze();
                }
                this.LayoutTransform = dpiTransform;
            };
        }
        //Added to make charactor size unchanged in different resulutions.
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            // Uses infinite space instead of the parent's constraint, so the content's natural
            // size is taken.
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
                    child.Measure(size);

                    // The running size is replaced by each UIElement child's desired size, so the
                    // last one wins.
                    size = child.DesiredSize;
                }
            }
            // Rounds each dimension up, for example 310.4 x 88.6 becomes 311 x 89.
            System.Windows.Size result = new System.Windows.Size(Convert.ToInt32(Math.Ceiling(size.Width)), Convert.ToInt32(Math.Ceiling(size.Height)));

            return result;
        }
    }
}
