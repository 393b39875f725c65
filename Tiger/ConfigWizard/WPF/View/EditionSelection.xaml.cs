/*
 * Code-behind for the edition selection page, holding only sizing logic. After loading, it applies
 * the inverse of the device DPI scale as a LayoutTransform so that text keeps a constant physical
 * size. MeasureOverride measures its logical children without a size limit and reports the
 * rounded-up desired size of the last UIElement child.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.View
{
    /// <summary>
    /// Interaction logic for EditionSelection.xaml
    /// </summary>
    public partial class EditionSelection : UserControl
    {
        public EditionSelection()
        {
            this.InitializeComponent();
            //Added to make charactor size unchanged in different resulutions.
            this.Loaded += (s, e) =>
            {
                // The device transform can only be read after Loaded, when the control has a
                // presentation source.
                System.Windows.Media.Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                // Dividing by the DPI factors shrinks the content back: at 120 DPI the factor is
                // 1.25 and the scale is 0.8.
                ScaleTransform dpiTransform = new ScaleTransform(1 / m.M11, 1 / m.M22);
                if (dpiTransform.CanFreeze)
                {
                    // Freezing makes the transform read-only, so WPF does not need to track it for
                    // changes.
                    dpiTransform.Freeze();
                }
                this.LayoutTransform = dpiTransform;
            };
        }
        //Added to make charactor size unchanged in different resulutions.
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            // Unbounded measurement is used instead of the parent's constraint.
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

                    // Overwriting size makes each later child get measured against the previous
                    // child's desired size.
                    size = child.DesiredSize;
                }
            }
            // Ceiling followed by integer conversion turns 99.2 x 30.01 into 100 x 31.
            System.Windows.Size result = new System.Windows.Size(Convert.ToInt32(Math.Ceiling(size.Width)), Convert.ToInt32(Math.Ceiling(size.Height)));

            return result;
        }
    }
}
