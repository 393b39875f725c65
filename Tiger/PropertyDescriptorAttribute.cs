using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// Marks the class that describes a device type (its <see cref="IPropertyDescriptor"/>).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PropertyDescriptorAttribute : Attribute
    {
    }
}
