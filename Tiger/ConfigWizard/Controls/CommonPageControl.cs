using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using UserControl = System.Windows.Controls.UserControl;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Controls
{
    /// <summary>
    /// This control hosts a WPF control and performs common operations required by the WPF control so that the integration with the host is smooth.
    /// </summary>
    public class CommonPageControl : System.Windows.Forms.UserControl
    {
        private UserControl view;
        private Matrix transFormationMatrix;
        private ElementHost elemHost;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonPageControl" /> class.
        /// </summary>
        public CommonPageControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the view that should be displayed in this control.
        /// </summary>
        public UserControl View
        {
            get { return this.view; }

            set
            {
                // The field is set before hosting so View returns the new value. Layout is
                // suspended so the host lays out once for the swap. Passing null empties the host.
                this.view = value;
                this.elemHost.SuspendLayout();
                this.elemHost.Child = value;
                this.elemHost.ResumeLayout();
            }
        }

        /// <summary>
        /// Returns the desired size of the Page by querying the child of this user control. This function must be called after the Page that this
        /// Page control is on has been shown, else, you will end up in an invalid state.
        /// </summary>
        /// <returns>Desired size in integers.</returns>
        public System.Drawing.Size GetDesiredSize()
        {
            // The matrix is refreshed on each call because GetElementPixelSize reads this field.
            // For example, at 144 DPI the matrix scales by 1.5, so 401 x 300 DIP becomes 601.5 x
            // 450 and is returned as 602 x 450.
            this.transFormationMatrix = this.GetTransformationMatrix();
            // View must be set, or this throws NullReferenceException.
            System.Windows.Size pixelResult = this.GetPixelSize(this.View.DesiredSize);
            // Rounding up keeps the page from being smaller than the content's fractional pixel
            // size.
            System.Drawing.Size desiredSize = new System.Drawing.Size(Convert.ToInt32(Math.Ceiling(pixelResult.Width)), Convert.ToInt32(Math.Ceiling(pixelResult.Height)));
            return desiredSize;
        }

        /// <summary>
        /// Gets the transformation matrix used to convert DIPs to Pixels, if the page has been placed inside some control hierarchy. Else, 
        /// returns an empty matrix.
        /// </summary>
        /// <returns>Transformation matrix.</returns>
        /// <remarks>
        /// This method should only be called if the view is already part of a presentation source which we get by calling 
        /// <c> System.Windows.Interop.HwndSource.FromDependencyObject(DependencyObject).</c>If we aren't already in a presentation source, since there 
        /// will not be a visual tree with instantiated child objects, we cannot determine parameters like pixel per inch using which I de-scale the 
        /// DesiredSize to get the size in pixels, in which I can calculate the WizardPageSize to be passed to DotNetMagic.
        /// </remarks>
        public Matrix GetTransformationMatrix()
        {
            // A new Matrix is the identity, so when no composition target exists, DIPs pass
            // through unscaled as pixels.
            Matrix transformationMatrix = new Matrix();
            var presentationSource = System.Windows.PresentationSource.FromVisual(this.View);
            if (presentationSource != null && presentationSource.CompositionTarget != null)
            {
                transformationMatrix = presentationSource.CompositionTarget.TransformToDevice;
            }
            else
            {
                // When the view is not yet in a presentation source, a throwaway window supplies
                // the device transform. It is disposed at once so no window remains.
                using (var temporarySource = new System.Windows.Interop.HwndSource(new System.Windows.Interop.HwndSourceParameters()))
                {
                    if (temporarySource.CompositionTarget != null)
                    {
                        transformationMatrix = temporarySource.CompositionTarget.TransformToDevice;
                    }
                }
            }

            return transformationMatrix;
        }

        private System.Windows.Size GetPixelSize(System.Windows.Size withoutTransform)
        {
            return this.GetElementPixelSize(withoutTransform);
        }

        private System.Windows.Size GetElementPixelSize(System.Windows.Size desiredSize)
        {
            // Transforming a Vector applies scale but ignores the matrix offset. A negative
            // component, such as one from a mirroring transform, would make the cast back to Size
            // throw.
            System.Windows.Vector sizeVector = (System.Windows.Vector)desiredSize;
            Vector result = this.transFormationMatrix.Transform(sizeVector);
            return (System.Windows.Size)result;
        }

        #region IDisposable implementation

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Cheduled for TFS#125214")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Diagnostics.Trace.TraceError(System.String,System.Object[])", Justification = "Cheduled for TFS#125214")]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Designer generated code
        // ReSharper disable RedundantNameQualifier
        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Scheduled for TFS#125214")]
        private void InitializeComponent()
        {
            this.elemHost = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elemHost
            // 
            this.elemHost.AutoSize = true;
            this.elemHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elemHost.Location = new System.Drawing.Point(0, 0);
            this.elemHost.Name = "elemHost";
            this.elemHost.Size = new System.Drawing.Size(5252, 5252);
            this.elemHost.TabIndex = 0;
            this.elemHost.Text = "elementHost1";
            this.elemHost.Child = null;
            // 
            // CommonPageControl
            // 
            this.AutoSize = true;
            this.Controls.Add(this.elemHost);
            this.Name = "CommonPageControl";
            this.Size = new System.Drawing.Size(5252, 5252);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
