/*
 * Event signature raised when the order option selection changes.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel
{
  using System;
  public delegate void OrderOptionSelectionChanged(object sender, EventArgs e);
}
