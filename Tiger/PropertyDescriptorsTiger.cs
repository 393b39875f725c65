/*
 * Nests two enums, each with a single member explicitly set to 1.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
	public class PropertyDescriptorsTiger
	{
		public PropertyDescriptorsTiger()
		{
		}

		public enum TigerRevision { A = 1 } ;

		public enum TigerType { RED615 = 1 };
	}
}
