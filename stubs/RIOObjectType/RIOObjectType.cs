// Stand-in for the RIO object type (034 ObjectTypeRIO), the class the host creates for a RIO IED and registers as its
// object type descriptor. Like ObjectTypeRIO it names the IED type and hands out the package's property descriptor (035);
// it stays for the PCMHost commands that run without a display (ObjectTypeRIO's import helper holds a file dialog, which
// needs one). AssignPackageType gives an IED the real ObjectTypeRIO as the host does. The host installs this assembly beside the package assembly (<package>/PCMFrame/CD_assemblies),
// so code that finds the package data from the object type's assembly finds it where the package is installed.
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Host
{
    public class RIOObjectType : IPCMObjectType, IPropertyDescriptorBroker
    {
        readonly IPropertyDescriptor descriptor = new PropertyDescriptorsRIO();

        public string Name { get { return "RIO600"; } }
        public DataStructureObjectType Type { get { return DataStructureObjectType.IED; } }
        public string Description { get { return "RIO600"; } }
        public PCMVerbCollection Verbs { get; } = new PCMVerbCollection();
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso) { return Verbs; }
        public void Initialize(IPCMKernel kernel) { }
        public System.ComponentModel.PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso) { return System.ComponentModel.TypeDescriptor.GetProperties(this); }
        public IPropertyDescriptor GetDescriptor() { return descriptor; }

        /// <summary>Makes nso a RIO IED of this object type, as the host does when it creates one.</summary>
        public static void Assign(NavigatorStructureObject ied)
        {
            var type = new RIOObjectType();
            ied.PCMObjectType = type;
            ied.Kernel.AddObjectTypeDescriptorInstance(type.Name, type);
        }

        /// <summary>
        /// Makes nso a RIO IED of the package's own object type (034 ObjectTypeRIO), as the host does: the type is
        /// created, initialised with the kernel and registered as the IED type's object type descriptor.
        /// </summary>
        public static DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO AssignPackageType(NavigatorStructureObject ied)
        {
            var type = new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO();
            ((IPCMObjectType)type).Initialize(ied.Kernel);
            ied.PCMObjectType = type;
            ied.Kernel.AddObjectTypeDescriptorInstance(type.Name, type);
            return type;
        }
    }
}
