// Stand-in for the PCM host's parameter data server interfaces (DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer):
// the server hands out the stored and the edited parameters of a navigator object by name.
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer
{
    public delegate void ParameterEventHandler(string nativeName, IPCMNavigatorStructureObject nso, object oldValue, object newValue, string userName, string machineName);
    public delegate void EditedParameterEventHandler(string nativeName, IPCMNavigatorStructureObject nso, object oldValue, object newValue, string userName, string machineName);

    public interface IParameterDataServer
    {
        IParameter GetParameter(IPCMNavigatorStructureObject nso, string name);
        IParameter GetParameter(IPCMNavigatorStructureObject nso, string name, bool searchBelow);
        IParameter[] GetParameters(IPCMNavigatorStructureObject nso);
        IEditedParameter GetEditedParameter(IPCMNavigatorStructureObject nso, string name);
        IEditedParameter GetEditedParameter(IPCMNavigatorStructureObject nso, string name, bool searchBelow);
        IEditedParameter[] GetEditedParameters(IPCMNavigatorStructureObject nso);
    }

    /// <summary>A stored parameter value of a navigator object.</summary>
    public interface IParameter
    {
        object GetValue();
        void SetValue(object value);
        IParameterTypeData TypeData { get; }
        IParameterDataServer ParameterDataServer { get; }
        IPCMNavigatorStructureObject Owner { get; }
        event ParameterEventHandler parameterChanged;
    }

    /// <summary>The edited (not yet saved) value of a parameter.</summary>
    public interface IEditedParameter : IParameter
    {
        void Save();
        event EditedParameterEventHandler editedParameterChanged;
    }
}
