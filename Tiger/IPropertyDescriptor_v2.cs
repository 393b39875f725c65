namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// Second version of the device type descriptor; the configuration wizards take the IED's version
    /// information from it.
    /// </summary>
    public interface IPropertyDescriptor_v2 : IPropertyDescriptor
    {
    }
}
