/*
 * Base of MetaParameter and MetaCase holding their shared texts, value description and access
 * entries, plus many optional definition fields with no logic; nullable members stay null until
 * set.
 */
using System.Collections.Generic;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Metadata
{
    /// <summary>
    /// What a commonSA:Parameter and each of its commonSA:Case elements carry, plus the
    /// definition form members both interfaces declare.
    /// </summary>
    public abstract class MetaParameterType : IMetaParameterType
    {
        private readonly List<IMetaAccess> _accesses = new List<IMetaAccess>();

        public string CaptionId { get; set; }
        public string DescriptionId { get; set; }
        public IMetaParameterValues Values { get; set; }
        /// <summary>
        /// Returns the live list, so entries added through this collection and through AddAccess
        /// end up in the same place; MetaCase also exposes it as IEnumerable.
        /// </summary>
        public ICollection<IMetaAccess> Accesses { get { return _accesses; } }

        /// <summary>
        /// Entries are stored unchecked; MetaAccess.IsValid is a separate test.
        /// </summary>
        public void AddAccess(MetaAccess access)
        {
            _accesses.Add(access);
        }

        /// <summary>
        /// From here on, plain settable values that nothing in this class reads.
        /// </summary>
        public string Alias { get; set; }
        public string Reference { get; set; }
        public IMetaParameterType Type { get; set; }
        public string Unit { get; set; }
        public string Format { get; set; }
        public string Default { get; set; }
        public string MaxValue { get; set; }
        public string MinValue { get; set; }
        public double? Multiplier { get; set; }
        public double? Step { get; set; }
        public string NativeValueRepresentation { get; set; }
        public string NativeName { get; set; }
        public bool? PasswordProtected { get; set; }
        public bool? PluginSupported { get; set; }
        public bool? Locked { get; set; }
        public int? SPAGid { get; set; }
        public int? SPAStart { get; set; }
        public int? SPALength { get; set; }
        public int? Category { get; set; }
        public string OwnerSettingGroup { get; set; }
        public string IEC61850Name { get; set; }
        public string ParameterHelpID { get; set; }
        public string Guid { get; set; }
    }
}
