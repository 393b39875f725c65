namespace DRAVEVIO.FI.PropertyDefinitionsTiger
{
	/// <summary>
	/// Supplies the descriptor for a device type.
	/// </summary>
	public interface IPropertyDescriptorBroker
	{
		IPropertyDescriptor GetDescriptor();
	}
}
