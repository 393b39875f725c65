// Stand-in for the PCM host's verbs (menu commands) of an object (DRAVEVIO.PCM.PCMInterfaces): a verb has a text, a check
// and sub-verbs; the host calls the handlers with the selected navigator object.
using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public class PCMVerb
    {
        public PCMVerb(string text) { Text = text; }
        public string Text { get; set; }
        public bool Checked { get; set; }
        public PCMVerbCollection PCMVerbs { get; } = new PCMVerbCollection();
        public object Tag { get; set; }
        public event EventHandler<PCMVerbEventArgs> Click;
        public void PerformClick(IPCMNavigatorStructureObject nso) { Click?.Invoke(this, new PCMVerbEventArgs(nso)); }
    }

    public class PCMVerbCollection : List<PCMVerb> { }

    public class PCMVerbEventArgs : EventArgs
    {
        public PCMVerbEventArgs(IPCMNavigatorStructureObject nso) { Nso = nso; }
        public IPCMNavigatorStructureObject Nso { get; }
    }
}
