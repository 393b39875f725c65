// Stand-in for the PCM host's globalized property support (DRAVEVIO.PCM.PCMInterfaces): an object whose browsable
// properties are shown under display names looked up in its resource manager by their GlobalizedProperty key.
using System;
using System.ComponentModel;
using System.Linq;
using System.Resources;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    [AttributeUsage(AttributeTargets.Property)]
    public class GlobalizedPropertyAttribute : Attribute
    {
        public GlobalizedPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Table { get; set; }
    }

    public class GlobalizedObject
    {
        readonly ResourceManager resourceManager;
        public GlobalizedObject(ResourceManager resourceManager) { this.resourceManager = resourceManager; }

        /// <summary>The browsable properties, each named by the text of its GlobalizedProperty key.</summary>
        public PropertyDescriptorCollection GetProperties()
        {
            var props = TypeDescriptor.GetProperties(this, new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>()
                .Select(p => (PropertyDescriptor)new GlobalizedPropertyDescriptor(p, resourceManager));
            return new PropertyDescriptorCollection(props.ToArray());
        }

        class GlobalizedPropertyDescriptor : PropertyDescriptor
        {
            readonly PropertyDescriptor inner;
            readonly string displayName;
            public GlobalizedPropertyDescriptor(PropertyDescriptor inner, ResourceManager rm) : base(inner)
            {
                this.inner = inner;
                var key = inner.Attributes.OfType<GlobalizedPropertyAttribute>().FirstOrDefault();
                displayName = (key == null ? null : rm.GetString(key.Name)) ?? inner.DisplayName;
            }
            public override string DisplayName { get { return displayName; } }
            public override Type ComponentType { get { return inner.ComponentType; } }
            public override bool IsReadOnly { get { return inner.IsReadOnly; } }
            public override Type PropertyType { get { return inner.PropertyType; } }
            public override bool CanResetValue(object component) { return inner.CanResetValue(component); }
            public override object GetValue(object component) { return inner.GetValue(component); }
            public override void ResetValue(object component) { inner.ResetValue(component); }
            public override void SetValue(object component, object value) { inner.SetValue(component, value); }
            public override bool ShouldSerializeValue(object component) { return inner.ShouldSerializeValue(component); }
        }
    }
}
