/*
 * Holds plain string data for one entry in an ACTCall's OPs list: s, t, EG and the target's name
 * and internal name.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public class OP
    {
        #region Rewiritten OP
        public string s { get; set; }
        public string t { get; set; }
        #endregion

        public string EG { get; set; }
        public string TargetFBName { get; set; }
        public string TargetFBInternalName { get; set; }

    }
}
