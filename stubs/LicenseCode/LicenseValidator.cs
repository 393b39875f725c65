// Stands in for the LicenseCode library's licence validation of an order code (the library is not in the code base).
// The licence check stays in force: without the library's licence data no order code is valid.
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model
{
    public interface IIEDProperty
    {
    }

    public static class IEDPropertiesFactory
    {
        public static IIEDProperty CreateIEDProperty(IPCMNavigatorStructureObject nso)
        {
            return new IEDProperty(nso);
        }

        private class IEDProperty : IIEDProperty
        {
            public IEDProperty(IPCMNavigatorStructureObject nso) { Nso = nso; }
            public IPCMNavigatorStructureObject Nso { get; private set; }
        }
    }

    public static class LicenseValidator
    {
        public static bool IsValid(IIEDProperty iedProperty, string orderCode)
        {
            return false;
        }
    }
}
