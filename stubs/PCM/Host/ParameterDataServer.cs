// Stand-in for the PCM host's parameter data server (the service tool "ParameterDataServer"): the parameters of the
// navigator objects held in memory, each with its stored and its edited value; setting a value raises the change
// events the packages subscribe to. Filled by PCMHost and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.Host
{
    public class ParameterDataServer : IParameterDataServer, IPCMTool
    {
        public string Caption { get { return "ParameterDataServer"; } }
        public string Name { get { return Caption; } }
        public DRAVEVIO.PCM.PCMInterfaces.PCMToolType Type { get { return DRAVEVIO.PCM.PCMInterfaces.PCMToolType.Service; } }
        readonly Dictionary<IPCMNavigatorStructureObject, List<StoredParameter>> parameters = new Dictionary<IPCMNavigatorStructureObject, List<StoredParameter>>();

        /// <summary>Adds a parameter to a navigator object; its stored and edited values start at <paramref name="value"/>.</summary>
        public IParameter Add(IPCMNavigatorStructureObject owner, string name, object value, IParameterTypeData typeData = null)
        {
            List<StoredParameter> list;
            if (!parameters.TryGetValue(owner, out list)) parameters[owner] = list = new List<StoredParameter>();
            var p = new StoredParameter(this, owner, name, value, typeData);
            list.Add(p);
            return p;
        }

        StoredParameter Find(IPCMNavigatorStructureObject nso, string name, bool searchBelow)
        {
            List<StoredParameter> list;
            var p = parameters.TryGetValue(nso, out list) ? list.FirstOrDefault(x => x.Name == name) : null;
            if (p == null && searchBelow)
                foreach (var child in nso.GetAllNodesOnObject())
                    if ((p = Find(child, name, true)) != null) break;
            return p;
        }

        StoredParameter Get(IPCMNavigatorStructureObject nso, string name)
        {
            var p = Find(nso, name, false);
            if (p == null) throw new ArgumentException("Parameter " + name + " not found on " + nso.Caption);
            return p;
        }

        public IParameter GetParameter(IPCMNavigatorStructureObject nso, string name) { return Get(nso, name); }
        public IParameter GetParameter(IPCMNavigatorStructureObject nso, string name, bool searchBelow) { return Find(nso, name, searchBelow); }
        public IEditedParameter GetEditedParameter(IPCMNavigatorStructureObject nso, string name) { return Get(nso, name).Edited; }
        public IEditedParameter GetEditedParameter(IPCMNavigatorStructureObject nso, string name, bool searchBelow) { return Find(nso, name, searchBelow)?.Edited; }

        public IParameter[] GetParameters(IPCMNavigatorStructureObject nso)
        {
            List<StoredParameter> list;
            return parameters.TryGetValue(nso, out list) ? list.ToArray() : new IParameter[0];
        }

        public IEditedParameter[] GetEditedParameters(IPCMNavigatorStructureObject nso)
        {
            return GetParameters(nso).Cast<StoredParameter>().Select(p => (IEditedParameter)p.Edited).ToArray();
        }

        class StoredParameter : IParameter
        {
            object value;
            public StoredParameter(ParameterDataServer server, IPCMNavigatorStructureObject owner, string name, object value, IParameterTypeData typeData)
            {
                ParameterDataServer = server; Owner = owner; Name = name; TypeData = typeData; this.value = value;
                Edited = new EditedParameter(this, value);
            }
            public string Name { get; }
            public EditedParameter Edited { get; }
            public IParameterTypeData TypeData { get; }
            public IParameterDataServer ParameterDataServer { get; }
            public IPCMNavigatorStructureObject Owner { get; }
            public event ParameterEventHandler parameterChanged;
            public object GetValue() { return value; }
            public void SetValue(object newValue)
            {
                object old = value;
                value = newValue;
                parameterChanged?.Invoke(Name, Owner, old, newValue, Environment.UserName, Environment.MachineName);
            }
        }

        class EditedParameter : IEditedParameter
        {
            readonly StoredParameter stored;
            object value;
            public EditedParameter(StoredParameter stored, object value) { this.stored = stored; this.value = value; }
            public IParameterTypeData TypeData { get { return stored.TypeData; } }
            public IParameterDataServer ParameterDataServer { get { return stored.ParameterDataServer; } }
            public IPCMNavigatorStructureObject Owner { get { return stored.Owner; } }
            public event ParameterEventHandler parameterChanged { add { stored.parameterChanged += value; } remove { stored.parameterChanged -= value; } }
            public event EditedParameterEventHandler editedParameterChanged;
            public object GetValue() { return value; }
            public void SetValue(object newValue)
            {
                object old = value;
                value = newValue;
                editedParameterChanged?.Invoke(stored.Name, Owner, old, newValue, Environment.UserName, Environment.MachineName);
            }
            public void Save() { stored.SetValue(value); }
        }
    }
}
