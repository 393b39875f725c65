// Stand-in for the PCM host's parameter type data interfaces (DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer):
// what a parameter is (type, limits, format, unit, access, choices), as the packages' type data classes implement it.
using System;

namespace DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer
{
    public delegate void TypeDataEventHandler(IParameterTypeData typeData, string changeCausedBy);

    public interface IParameterTypeData
    {
        string NativeName { get; }
        string IEC61850Name { get; }
        string Caption { get; }
        string Description { get; }
        object DefaultValue { get; }
        ParameterType Type { get; }
        string Unit { get; }
        ParameterAccess[] Access { get; }
        string Format { get; }
        double MinimumValue { get; }
        double MaximumValue { get; }
        PresentationFormat NativeReperesentation { get; }
        string OnlineHelpReference { get; }
        double Step { get; }
        bool PassWordProtected { get; }
        ListElement[] ValueChoice { get; }
        string OwnerSettingGroup { get; }
        UnitConversionType UnitConversion { get; }
        string SpaAddress { get; }
        /// <summary>Set by the data server to the parameter this type data describes.</summary>
        IParameter Parameter { get; set; }
        event TypeDataEventHandler typeDataChanged;
    }

    public interface IParameterTypeData_v11 : IParameterTypeData
    {
        ParameterFunction Category { get; }
    }

    public interface IParameterTypeData_v12 : IParameterTypeData_v11
    {
        bool Lockable { get; }
    }

    public interface IParameterTypeData_v13 : IParameterTypeData_v12
    {
        ParameterMultiplier ParameterMultiplier { get; }
    }

    public interface IParameterTypeData_v14 : IParameterTypeData_v13
    {
        Guid TypeId { get; }
    }

    public interface IParameterTypeData_v15 : IParameterTypeData_v14
    {
        bool IsParameterVisibleInFunction { get; }
    }

    /// <summary>One choice of a choice parameter.</summary>
    public class ListElement
    {
        public ListElement(string name, long value) { Name = name; Value = value; }
        public string Name { get; }
        public long Value { get; }
    }

    /// <summary>What a user of one access level may do with a parameter.</summary>
    public class ParameterAccess
    {
        public ParameterAccess(ParameterCategory category, IEDAccess access, bool visible) { Category = category; Access = access; Visible = visible; }
        public ParameterCategory Category { get; }
        public IEDAccess Access { get; }
        public bool Visible { get; }
    }

    /// <summary>A node of a parameter menu tree; LinkedParameter names the parameter a leaf shows.</summary>
    public interface IParameterMenu
    {
        string Name { get; }
        string Caption { get; set; }
        string LinkedParameter { get; set; }
        IParameterMenu[] Menus { get; }
        IParameterMenu Parent { get; set; }
    }
}
