/*
 * Standard sender/EventArgs delegates signalling selection changes of the main code, option code
 * and order option.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel
{
    public delegate void MainCodeSelectionChanged(object sender, EventArgs e);

    public delegate void OptionCodeSelectionChanged(object sender, EventArgs e);

    public delegate void OrderOptionSelectionChanged(object sender, EventArgs e);
}
