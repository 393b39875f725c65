/*
 * Code-behind for a WPF view that sets a frozen unit scale as its layout transform once loaded. It
 * overrides measuring so that children get unlimited space, each later child is limited to the
 * previous child's desired size, and the final size is rounded up to whole units.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.View
{
    /// <summary>
    /// Interaction logic for OnlineOfflineSelection.xaml
    /// </summary>
    public partial class OnlineOfflineSelection
    {
        public OnlineOfflineSelection()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler((object s, RoutedEventArgs e) =>
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                // The device transform is read only when the view is attached to a presentation
                // source that has a composition target.
                if(source != null && source.CompositionTarget != null)
                {
                    Matrix m = source.CompositionTarget.TransformToDevice;
                }
                // A 1 by 1 scale keeps the layout at its measured size; it is frozen only when
                // CanFreeze allows it.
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
                    // Each later child is measured within this size, e.g. 300x60 followed by a
                    // child wanting 120x20 ends at 120x20.
                    measureSpec = element.DesiredSize;
                }
            }

            // Ceiling is applied before the integer conversion, e.g. 80.1 x 20.6 becomes 81 x 21.
            Size measuredSize = new Size(Convert.ToInt32(Math.Ceiling(measureSpec.Width)), Convert.ToInt32(Math.Ceiling(measureSpec.Height)));
            return measuredSize;
        }
    }
}
