/*
 * Declares one method turning a list of plus-code items into strings.
 */
using System.Collections.Generic;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
	internal interface IPlusCodeSource
	{
		List<string> GetPlusCodes(List<IPlusCodeItem> p_parentList);
	}
}
