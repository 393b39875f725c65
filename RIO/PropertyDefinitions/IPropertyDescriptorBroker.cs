/*
 * Declares one method through which callers obtain an IPropertyDescriptor.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions
{
    public interface IPropertyDescriptorBroker
    {
        IPropertyDescriptor GetDescriptor();
    }
}
