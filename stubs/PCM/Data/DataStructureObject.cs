// Stand-in for the PCM host's data structure object (DRAVEVIO.PCM.Data): property tables held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.Data
{
    public class PropertySpec
    {
        public string Name { get; }
        public Type Type { get; }
        public PropertySpec(string name, Type type) { Name = name; Type = type; }
        public object DefaultValue { get; set; }
        /// <summary>The attributes the host shows the property with (e.g. Browsable); an object type may change them.</summary>
        public Attribute[] Attributes { get; set; } = { System.ComponentModel.BrowsableAttribute.Yes };
    }

    /// <summary>The host's view of a data structure object (what object types read of it).</summary>
    public interface IDataStructureObject
    {
        bool HasProperty(string name);
        object GetPropertyValue(string name);
        object GetPropertyTable();
    }

    /// <summary>A property table as the host's property grid edits it, with the object that owns it.</summary>
    public class PropertyTable
    {
        public PropertyTable(IDataStructureObject owner) { Owner = owner; }
        public IDataStructureObject Owner { get; }
    }

    public class PropertyBag
    {
        public string Name { get; }
        public List<PropertySpec> Properties { get; } = new List<PropertySpec>();
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>(StringComparer.Ordinal);
        public PropertyBag(string name) { Name = name; }
    }

    /// <summary>Property tables of one navigator object; the default table holds properties given without a table.</summary>
    public class DataStructureObject : IDataStructureObject
    {
        public const string DefaultTable = "";
        readonly Dictionary<string, PropertyBag> tables = new Dictionary<string, PropertyBag>(StringComparer.Ordinal);

        public DataStructureObject(DataStructureObjectType type) : this(type, Guid.NewGuid()) { }
        public DataStructureObject(DataStructureObjectType type, Guid guid)
        {
            DataStructureObjectType = type; GuidValue = guid;
            tables[DefaultTable] = new PropertyBag(DefaultTable);
        }

        public DataStructureObjectType DataStructureObjectType { get; set; }
        public Guid GuidValue { get; }
        public ArrayList DataStructureTypeCollection { get; } = new ArrayList();

        PropertyBag Table(string table) { PropertyBag bag; return tables.TryGetValue(table ?? DefaultTable, out bag) ? bag : null; }

        public bool HasPropertyTable(string table) { return Table(table) != null; }
        public void CreatePropertyTable(string table) { if (!HasPropertyTable(table)) tables[table] = new PropertyBag(table); }
        public PropertyBag GetPropertyTable(string table) { return Table(table); }
        public object GetPropertyTable() { return Table(DefaultTable); }

        public bool HasProperty(string name) { return HasProperty(name, DefaultTable); }
        public bool HasProperty(string name, string table)
        {
            var bag = Table(table);
            return bag != null && (bag.Values.ContainsKey(name) || bag.Properties.Exists(p => p.Name == name));
        }

        public object GetPropertyValue(string name) { return GetPropertyValue(name, DefaultTable); }
        public object GetPropertyValue(string name, string table)
        {
            var bag = Table(table);
            object value;
            if (bag == null || !(bag.Values.TryGetValue(name, out value) || bag.Properties.Exists(p => p.Name == name)))
                throw new ArgumentException("Property '" + name + "' not found in table '" + table + "'");
            return value;
        }

        public void SetPropertyValue(string name, object value) { SetPropertyValue(name, DefaultTable, value); }
        public void SetPropertyValue(string name, string table, object value)
        {
            if (!HasPropertyTable(table)) CreatePropertyTable(table);
            Table(table).Values[name] = value;
        }

        public void AddValueToPropertyTable(string table, string name, object value)
        {
            if (!HasPropertyTable(table)) CreatePropertyTable(table);
            var bag = Table(table);
            if (!bag.Properties.Exists(p => p.Name == name)) bag.Properties.Add(new PropertySpec(name, value == null ? typeof(object) : value.GetType()));
            bag.Values[name] = value;
        }

        public PropertySpec GetPropertySpec(string name) { return Table(DefaultTable).Properties.Find(p => p.Name == name); }
        public void CreatePropertySpec(PropertySpec spec) { CreatePropertySpec(spec, DefaultTable); }
        public void CreatePropertySpec(PropertySpec spec, string table)
        {
            if (!HasPropertyTable(table)) CreatePropertyTable(table);
            var bag = Table(table);
            if (!bag.Properties.Exists(p => p.Name == spec.Name)) bag.Properties.Add(spec);
        }
        public void CreatePropertySpec(PropertySpec spec, string table, object value)
        {
            CreatePropertySpec(spec, table);
            SetPropertyValue(spec.Name, table, value);
        }
        public void DeletePropertySpec(string name) { DeletePropertySpec(name, DefaultTable); }
        public void DeletePropertySpec(string name, string table)
        {
            var bag = Table(table);
            if (bag == null) return;
            bag.Properties.RemoveAll(p => p.Name == name);
            bag.Values.Remove(name);
        }
    }
}
