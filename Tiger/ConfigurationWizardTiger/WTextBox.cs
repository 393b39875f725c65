using System.Windows.Forms;

namespace DRAVEVIO.FI.ConfigurationWizardTiger {
  public class WTextBox : TextBox
  {
    public delegate void PasteEvent();

    /// <summary>
    /// Subscribing replaces normal pasting entirely; a handler that does nothing leaves the box
    /// unchanged on paste.
    /// </summary>
    public event PasteEvent OnPasteEvent = null;

    public WTextBox()
    {

    }

    /// <summary>
    /// Intercepts WM_PASTE before the base TextBox sees it. Paste via Ctrl+V, Shift+Insert or the
    /// context menu all arrive as this message, so one check covers every route.
    /// </summary>
    protected override void WndProc ( ref Message m )
    {
      if (m.Msg == 0x0302) // WM_PASTE
      {
        if (null != OnPasteEvent)
        {
          OnPasteEvent();
          // Returning without calling base swallows the paste, so the clipboard text never reaches
          // the box; the subscriber owns inserting any text.
          return;
        }
      }
      // With no subscriber the paste falls through to default handling, so the control behaves
      // like a plain TextBox until something attaches.
      base.WndProc(ref m);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // WTextBox
      // 
      this.ResumeLayout(false);

    }
  }
}
