using System;

namespace DRAVEVIO.FI.PropertyDefinitionsTiger
{
	/// <summary>
	/// Describes a Tiger device type: its revisions and the versions that belong to each.
	/// </summary>
	public interface IPropertyDescriptor
	{
		Type GetRevisionEnum();

		bool IsAnsi();

		String GetIedVersion(Object iedRevision);

		String GetConnPackVersion(Object iedRevision);

		String GetOrderCodeVersion(Object iedRevision);

		String GetProductVersion(Object iedRevision);
	}
}
