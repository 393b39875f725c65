/*
 * Nested enums number RIO600 revisions A, B, C from 1, and device types.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO
{
    public class PropertyDescriptorsRIO
    {
        public enum RIO600Revision
        {
            A =1,
            B,
            C
        }
        public enum RIO600Type
        {
            RIO600 = 1,
        }
    }
}
