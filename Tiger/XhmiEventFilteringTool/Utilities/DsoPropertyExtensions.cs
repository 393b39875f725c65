using System.IO;
using System.Xml.Serialization;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.Utilities
{
    /// <summary>
    /// An object kept as a property of the IED in the tool's table: serialized to XML, stored as bytes.
    /// </summary>
    internal static class DsoPropertyExtensions
    {
        public static void SetCustomTypeDSOProperty<T>(this IPCMNavigatorStructureObject nso, string name, T value)
        {
            using (var stream = new MemoryStream())
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
                nso.Dso.AddValueToPropertyTable(ToolConstants.ToolName, name, stream.ToArray());
            }
        }

        public static T GetCustomTypeDSOProperty<T>(this IPCMNavigatorStructureObject nso, string name)
        {
            var bytes = (byte[])nso.Dso.GetPropertyValue(name, ToolConstants.ToolName);
            using (var stream = new MemoryStream(bytes))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
