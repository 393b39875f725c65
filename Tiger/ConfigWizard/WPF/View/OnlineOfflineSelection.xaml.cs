/*
 * Code-behind for the online/offline selection page, limited to sizing. On Loaded, it sets a
 * LayoutTransform that divides out the display's DPI factors so that text keeps the same physical
 * size on every display. MeasureOverride ignores the parent's constraint and returns the last
 * UIElement child's desired size, rounded up to whole units.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.View
{
    /// <summary>
    /// Interaction logic for OnlineOfflineSelection.xaml
    /// </summary>
    public partial class OnlineOfflineSelection : UserControl
    {
        public OnlineOfflineSelection()
        {
            InitializeComponent();
            //Added to make charactor size unchanged in different resulutions.
            this.Loaded += (s, e) =>
            {
                // Read in Loaded because PresentationSource is only available once the control is
                // part of a visual tree with a window.
                System.Windows.Media.Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                // M11 and M22 are the horizontal and vertical DPI factors; at 96 DPI both are 1,
                // so the scale stays 1.
                ScaleTransform dpiTransform = new ScaleTransform(1 / m.M11, 1 / m.M22);
                if (dpiTransform.CanFreeze)
                {
                    dpiTransform.Freeze();
                }
                // Setting LayoutTransform, rather than RenderTransform, makes layout use the
                // scaled size.
                this.LayoutTransform = dpiTransform;
            };
        }
        //Added to make charactor size unchanged in different resulutions.
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            // Children are measured unbounded; the constraint argument is never consulted.
            System.Windows.Size size = new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity);
            base.MeasureOverride(size);

            IEnumerator children = LogicalChildren;

            // Without logical children the unbounded size is returned unchanged.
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

                    // Later children are measured against this desired size, and the last
                    // UIElement child decides the result.
                    size = child.DesiredSize;
                }
            }
            // Fractional sizes are rounded up, for example 200.5 becomes 201.
            System.Windows.Size result = new System.Windows.Size(Convert.ToInt32(Math.Ceiling(size.Width)), Convert.ToInt32(Math.Ceiling(size.Height)));

            return result;
        }
    }
}
