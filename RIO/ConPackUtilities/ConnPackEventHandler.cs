using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>Handler of the ConnPackEvent of the utilities and the dispatchers.</summary>
    public delegate void ConnPackEventHandler(object sender, EventArgs e);
}
