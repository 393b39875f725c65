/*
 * Modal password prompt: OK and Cancel set the dialog result on whichever form is currently
 * active, and the caller reads the entered text through GetPassword after the dialog closes.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace ParameterDispatcher
{
    public partial class PasswordDialog : Form
    {
        private static ResourceManager resourceManager = new ResourceManager( "REF541_3_5.Dyn_REF541_3_5", Assembly.GetExecutingAssembly() );

        public PasswordDialog()
        {
            InitializeComponent();
        }

        private void button1_Click( object sender, EventArgs e )
        {
            Form.ActiveForm.DialogResult = DialogResult.OK;
        }

        public string GetPassword()
        {
            // Returns the text box contents exactly as typed, with no validation.
            return this.PasswordText.Text;
        }

        private void button2_Click( object sender, EventArgs e )
        {
            Form.ActiveForm.DialogResult = DialogResult.Cancel;
        }
    }
}
