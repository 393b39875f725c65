/*
 * Describes the value domain of a parameter or case; limits, step and length stay raw strings, so
 * any numeric parsing is left to the code reading them.
 */
using System.Collections.Generic;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Metadata
{
    public class MetaParameterValues : IMetaParameterValues
    {
        private readonly List<MetaEnumValue> _enums = new List<MetaEnumValue>();

        public string Type { get; set; }
        public string DataCategory { get; set; }
        public string Min { get; set; }
        public string Max { get; set; }
        public string Step { get; set; }
        public string Length { get; set; }
        public MetaValueFormat Format { get; set; }
        public IEnumerable<MetaEnumValue> Enums { get { return _enums; } }

        /// <summary>
        /// Enums keep the order in which they are added.
        /// </summary>
        public void AddEnum(MetaEnumValue enumValue)
        {
            _enums.Add(enumValue);
        }
    }
}
