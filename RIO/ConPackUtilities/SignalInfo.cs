/*
 * Describes one entry in an ACTCall's SignalDetails: its name, user-defined name, visibility,
 * direction value and inverted flag.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public class SignalInfo
    {
        public string Name { get; set; }
        public int Visibility { get; set; }
        public bool IsInverted { get; set; }
        public string UserDefinedName { get; set; }
        public int Direction { get; set; }
    }
}
