/*
 * Hosts a WPF user control inside a Windows Forms control and reports how many device pixels it
 * wants. The View setter places the WPF control into an ElementHost that fills this control.
 * GetDesiredSize first stores the current device transform in a field, then scales the WPF
 * control's desired size by it and rounds each side up to whole pixels. The transform comes from
 * the WPF control's own presentation source when it has one, otherwise from a temporary window
 * source.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Forms.Integration;
using System.Windows.Interop;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Controls
{
    public class CommonPageControl : System.Windows.Forms.UserControl
    {
        System.Windows.Controls.UserControl view;
        /// <summary>
        /// Set by GetDesiredSize and read by GetElementPixelSize, so it must be assigned before any
        /// pixel conversion.
        /// </summary>
        System.Windows.Media.Matrix transFormationMatrix;
        
        ElementHost elemHost;
        private System.ComponentModel.IContainer components = null;
        public CommonPageControl()
        {
            InitializeComponent();
        }

        #region Properties

        public System.Windows.Controls.UserControl View
        {
            get
            {
                return view;
            }
            set
            {
                view = value;
                // Layout is suspended so that swapping the hosted child causes a single layout
                // pass when ResumeLayout runs.
                elemHost.SuspendLayout();
                elemHost.Child = value;
                elemHost.ResumeLayout();
            }
        }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Requires View to be set. Example: a desired size of 100.3 x 50 units under a 1.25 scale
        /// becomes 125.375 x 62.5, which rounds up to 126 x 63 pixels.
        /// </summary>
        public System.Drawing.Size GetDesiredSize()
        {
            // Refreshed on every call so the stored transform matches the display the control is
            // on now.
            transFormationMatrix = GetTransformationMatrix();
            System.Windows.Size pixelSize = GetPixelSize(View.DesiredSize);

            return new System.Drawing.Size(Convert.ToInt32(Math.Ceiling(pixelSize.Width)),
                    Convert.ToInt32(Math.Ceiling(pixelSize.Height)));

        }

        public System.Windows.Media.Matrix GetTransformationMatrix()
        {
            // A default Matrix is the identity, so sizes pass through unscaled if no source
            // provides a transform.
            System.Windows.Media.Matrix result = new System.Windows.Media.Matrix();

            System.Windows.PresentationSource presSource
                    = System.Windows.PresentationSource.FromVisual(View);

            if (presSource != null && presSource.CompositionTarget != null)
            {
                result = presSource.CompositionTarget.TransformToDevice;
            }
            else
            {
                // The temporary HwndSource is only used to read a device transform and is disposed
                // straight after.
                using (var source = new HwndSource(new HwndSourceParameters()))
                {
                    // CompositionTarget will be null if there is no visual (yet)
                    if (source.CompositionTarget != null)
                    {
                        result = source.CompositionTarget.TransformToDevice;
                    }
                }
            }

            return result;
        }

        private System.Windows.Size GetPixelSize(System.Windows.Size withoutTransform)
        {
            
            return GetElementPixelSize(withoutTransform);
        }

        private System.Windows.Size GetElementPixelSize(System.Windows.Size desiredSize)
        {
            // Multiplying a vector applies only the scale and skew parts of the matrix, never its
            // offset, which suits a size.
            System.Windows.Vector pixelVector = System.Windows.Vector.Multiply((System.Windows.Vector)desiredSize, transFormationMatrix);
            return (System.Windows.Size)pixelVector;
        }

 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Methods

        #region Component Designer generated code
        
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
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
