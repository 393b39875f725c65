/*
 * Lists five validation outcomes; Valid is the default zero value.
 */
namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
	internal enum ValidationState
	{
		Valid,
		InvalidCombination,
		OptionNotAvailable,
		InvalidCatalogNumber,
		Error
	}
}
