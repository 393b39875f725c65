// Stand-in for the PCM host wizard frame's page list (DRAVEVIO.PCM.PCMConfigurationWizard): the frame's pages with
// the bold (current step) marks of its step list and whether its help tab shows.
using System.Collections.Generic;
using System.Linq;
using Crownwood.DotNetMagic.Controls;

namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
    public class AdvancedWizardPage
    {
        public AdvancedWizardPage(WizardPage page) { Page = page; }
        public WizardPage Page { get; }
        public bool BoldStart { get; set; }
    }

    public class AdvancedWizard
    {
        readonly WizardControl control;
        readonly Dictionary<WizardPage, AdvancedWizardPage> pages = new Dictionary<WizardPage, AdvancedWizardPage>();
        public AdvancedWizard(WizardControl control) { this.control = control; }
        /// <summary>Index of the page the step list marks bold.</summary>
        public int BoldStart { get; set; }
        public bool HelpTabShown { get; private set; } = true;
        public void ShowHelpTab(bool show) { HelpTabShown = show; }
        public IList<AdvancedWizardPage> Pages
        {
            get
            {
                return control.WizardPages.Select(p => { AdvancedWizardPage a; if (!pages.TryGetValue(p, out a)) pages[p] = a = new AdvancedWizardPage(p); return a; }).ToList();
            }
        }
    }
}
