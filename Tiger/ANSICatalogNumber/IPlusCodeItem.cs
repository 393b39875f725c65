/*
 * Exposes four read-only string properties describing a plus-code item.
 */
namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
	internal interface IPlusCodeItem
	{
		string Category
		{
			get;
		}
		string Family
		{
			get;
		}
		string Option
		{
			get;
		}
		string Revision
		{
			get;
		}
	}
}
