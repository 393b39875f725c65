// Stand-in for the Crownwood DotNetMagic wizard controls (Crownwood.DotNetMagic.Controls): a control that shows its
// pages one at a time between a header and a trailer with Back/Next/Finish/Cancel, and raises the page Enter/Leave
// and the button click events.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
    /// <summary>Button state: Default lets the wizard decide from the page position.</summary>
    public enum Status { Default, Yes, No, True = Yes, False = No, Enabled = Yes, Disabled = No }

    public class WizardPage : Panel
    {
        bool raising;
        public string CaptionTitle { get; set; }
        public string SubTitle { get; set; }
        public string Title { get; set; }
        public string ToolTip { get; set; }
        public bool FullPage { get; set; }
        public bool Selected { get; set; }
        public Color InactiveBackColor { get; set; }
        public Color InactiveTextBackColor { get; set; }
        public Color InactiveTextColor { get; set; }
        public Color SelectBackColor { get; set; }
        public Color SelectTextBackColor { get; set; }
        public Color SelectTextColor { get; set; }
        internal WizardControl Owner { get; set; }
        /// <summary>Position of the page in the wizard that shows it.</summary>
        public int Index { get { return Owner == null ? -1 : Owner.WizardPages.IndexOf(this); } }

        // Enter and Leave tell the page that it became (or stopped being) the wizard's current page.
        protected override void OnEnter(EventArgs e) { if (raising) base.OnEnter(e); }
        protected override void OnLeave(EventArgs e) { if (raising) base.OnLeave(e); }
        internal void RaiseEnter() { raising = true; try { base.OnEnter(EventArgs.Empty); } finally { raising = false; } }
        internal void RaiseLeave() { raising = true; try { base.OnLeave(EventArgs.Empty); } finally { raising = false; } }
    }

    public class WizardPageCollection : Collection<WizardPage>
    {
        readonly WizardControl owner;
        internal WizardPageCollection(WizardControl owner) { this.owner = owner; }
        public void AddRange(WizardPage[] pages) { foreach (WizardPage p in pages) Add(p); }
        protected override void InsertItem(int index, WizardPage page) { base.InsertItem(index, page); owner.PageAdded(page); }
        protected override void RemoveItem(int index) { WizardPage page = this[index]; base.RemoveItem(index); owner.PageRemoved(page); }
        protected override void ClearItems() { while (Count > 0) RemoveAt(Count - 1); }
    }

    public class WizardControl : UserControl
    {
        public delegate void WizardHandler(WizardPage wp, WizardControl wc);

        readonly Panel pageArea = new Panel { Dock = DockStyle.Fill };
        readonly Label titleLabel = new Label { Dock = DockStyle.Fill, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        readonly PictureBox picture = new PictureBox { Dock = DockStyle.Right, SizeMode = PictureBoxSizeMode.AutoSize };
        readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft };
        int selectedIndex = -1;
        WizardPage enteredPage;
        Status enableNext, enableBack, enableCancel, enableFinish, showNext, showBack, showFinish, showCancel;

        public event CancelEventHandler NextClick;
        public event CancelEventHandler BackClick;
        public event EventHandler FinishClick;
        public event EventHandler CancelClick;
        public event WizardHandler WizardPageEnter;
        public event WizardHandler WizardPageLeave;

        public WizardControl()
        {
            WizardPages = new WizardPageCollection(this);
            HeaderPanel = new Panel { Dock = DockStyle.Top, Height = 48, BackColor = SystemColors.Window };
            TrailerPanel = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            CancelButton = NewButton("Cancel", (s, e) => CancelClick?.Invoke(this, EventArgs.Empty));
            FinishButton = NewButton("Finish", (s, e) => FinishClick?.Invoke(this, EventArgs.Empty));
            NextButton = NewButton("Next >", (s, e) => Move(NextClick, +1));
            BackButton = NewButton("< Back", (s, e) => Move(BackClick, -1));
            HeaderPanel.Controls.Add(titleLabel);
            HeaderPanel.Controls.Add(picture);
            TrailerPanel.Controls.Add(buttons);
            Controls.Add(pageArea);
            Controls.Add(HeaderPanel);
            Controls.Add(TrailerPanel);
            UpdateButtons();
        }

        Button NewButton(string text, EventHandler click)
        {
            var b = new Button { Text = text, AutoSize = true };
            b.Click += click;
            buttons.Controls.Add(b);
            return b;
        }

        void Move(CancelEventHandler handler, int step)
        {
            var e = new CancelEventArgs();
            handler?.Invoke(this, e);
            int index = selectedIndex + step;
            if (!e.Cancel && index >= 0 && index < WizardPages.Count) SelectedIndex = index;
        }

        public Panel HeaderPanel { get; }
        public Panel TrailerPanel { get; }
        public Button BackButton { get; }
        public Button NextButton { get; }
        public Button FinishButton { get; }
        public Button CancelButton { get; }
        public WizardPageCollection WizardPages { get; }
        public string Title { get { return titleLabel.Text; } set { titleLabel.Text = value; } }
        public Image Picture { get { return picture.Image; } set { picture.Image = value; } }

        public Status EnableNextButton { get { return enableNext; } set { enableNext = value; UpdateButtons(); } }
        public Status EnableBackButton { get { return enableBack; } set { enableBack = value; UpdateButtons(); } }
        public Status EnableCancelButton { get { return enableCancel; } set { enableCancel = value; UpdateButtons(); } }
        public Status EnableFinishButton { get { return enableFinish; } set { enableFinish = value; UpdateButtons(); } }
        public Status ShowNextButton { get { return showNext; } set { showNext = value; UpdateButtons(); } }
        public Status ShowBackButton { get { return showBack; } set { showBack = value; UpdateButtons(); } }
        public Status ShowFinishButton { get { return showFinish; } set { showFinish = value; UpdateButtons(); } }
        public Status ShowCancelButton { get { return showCancel; } set { showCancel = value; UpdateButtons(); } }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex || value >= WizardPages.Count) return;
                if (enteredPage != null) { WizardPage left = enteredPage; enteredPage = null; left.RaiseLeave(); WizardPageLeave?.Invoke(left, this); }
                if (selectedIndex >= 0 && selectedIndex < WizardPages.Count) { WizardPages[selectedIndex].Selected = false; WizardPages[selectedIndex].Visible = false; }
                selectedIndex = value;
                if (selectedIndex >= 0) { WizardPages[selectedIndex].Selected = true; WizardPages[selectedIndex].Visible = true; }
                UpdateButtons();
                EnterSelectedPage();
            }
        }

        public WizardPage SelectedPage { get { return selectedIndex >= 0 ? WizardPages[selectedIndex] : null; } }

        // The current page is entered once the wizard is on screen.
        void EnterSelectedPage()
        {
            WizardPage page = SelectedPage;
            Form form = FindForm();
            if (page == null || page == enteredPage || form == null || !form.Visible) return;
            enteredPage = page;
            page.RaiseEnter();
            WizardPageEnter?.Invoke(page, this);
        }

        protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); if (Visible) EnterSelectedPage(); }

        internal void PageAdded(WizardPage page)
        {
            page.Owner = this;
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            pageArea.Controls.Add(page);
            if (selectedIndex < 0) SelectedIndex = 0; else UpdateButtons();
        }

        internal void PageRemoved(WizardPage page)
        {
            if (page.Parent == pageArea) pageArea.Controls.Remove(page);
            if (enteredPage == page) enteredPage = null;
            if (selectedIndex >= WizardPages.Count) { selectedIndex = -1; if (WizardPages.Count > 0) SelectedIndex = WizardPages.Count - 1; }
            UpdateButtons();
        }

        static bool State(Status s, bool automatic) { return s == Status.Default ? automatic : s == Status.Yes; }

        void UpdateButtons()
        {
            bool last = selectedIndex == WizardPages.Count - 1;
            BackButton.Enabled = State(enableBack, selectedIndex > 0);
            NextButton.Enabled = State(enableNext, !last);
            FinishButton.Enabled = State(enableFinish, last);
            CancelButton.Enabled = State(enableCancel, true);
            BackButton.Visible = State(showBack, true);
            NextButton.Visible = State(showNext, true);
            FinishButton.Visible = State(showFinish, true);
            CancelButton.Visible = State(showCancel, true);
        }
    }
}
