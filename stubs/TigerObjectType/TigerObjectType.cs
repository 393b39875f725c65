// Stand-in for the object type the host creates for a Tiger IED: its name and structure type, and the property
// descriptor of the IED type (given by the run, e.g. the package's PropertyDescriptorsREF615RA). Its assembly is
// installed in the Tiger package folder.
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Host
{
    public class TigerObjectType : IPCMObjectType, IPropertyDescriptorBroker
    {
        readonly IPropertyDescriptor descriptor;

        public TigerObjectType(string name, IPropertyDescriptor descriptor)
        {
            Name = name; Description = name; this.descriptor = descriptor;
        }

        public string Name { get; }
        public DataStructureObjectType Type { get { return DataStructureObjectType.IED; } }
        public string Description { get; }
        public IPropertyDescriptor GetDescriptor() { return descriptor; }
    }
}
