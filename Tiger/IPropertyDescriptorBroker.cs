/*
 * ApplicationUpdate casts an IED's object type to this interface to get its descriptor.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    public interface IPropertyDescriptorBroker
    {
        IPropertyDescriptor GetDescriptor();
    }
}
