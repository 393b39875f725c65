using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// The REF615R PD implementation. This class is reponsible to provide all necessary information about type (IED, VMP).
    /// </summary>
    [PropertyDescriptor]
    public class PropertyDescriptorsREF615RA : IPropertyDescriptor_v2
    {
        #region Variables
        /// <summary>
        /// Indicates if this IED is ANSI complient.
        /// </summary>
        public const bool ANSI = true;

        /// <summary>
        /// Maximum number of IEC 101/104 instances.
        /// </summary>
        public const int IEC101_104_MAX_INSTANCES = 0;

        /// <summary>
        /// IED name.
        /// </summary>
        private const string IedName = "REF615R";

        /// <summary>
        /// ProductPackName:
        /// Name of the distinct IED connectivity package. If this name is wrong, the object will not be crated correctly!
        /// In general, for IEDs, this entry shall match the entry in COM.ProductPacks
        /// </summary>
        private const string _productName = "REF615R";


        /// <summary>
        /// The default order code.
        /// </summary>
        private const string _defaultOrderCode = "HWFAAAAANBE1BAN1XE";

        /// <summary>
        /// The default revision of the IED
        /// </summary>
        private readonly Revision _defaultRevision;

        /// <summary>
        /// The default type of the IED
        /// </summary>
        private readonly Type _defaultType;

        /// <summary>
        /// IED name.
        /// </summary>
        private readonly string _iedName;

        /// <summary>
        /// Available revisions.
        /// </summary>
        private readonly Dictionary<Revision, ProductRevisonInformation<Revision>> _revisions
            = new Dictionary<Revision, ProductRevisonInformation<Revision>>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyDescriptorsREF615RA"/> class.
        /// </summary>
        public PropertyDescriptorsREF615RA()
        {
            // Every Revision member must have an entry here, because all version lookups index
            // this dictionary directly.
            _revisions[Revision.E] = new AnsiProductRevisonInformation<Revision>(Revision.E, "4.0", "4.0");

            // The default is taken from the enum declaration, not from _revisions, so adding a
            // later member to Revision without a matching _revisions entry makes CurrentVersion
            // and the version getters throw KeyNotFoundException.
            _defaultRevision = this.GetDefaultValue<Revision>();
            _defaultType = this.GetDefaultValue<Type>();
            // _iedName comes from the Type member name, while IedTypeName returns the IedName
            // constant, so the two stay equal only while the member is named REF615R.
            _iedName = _defaultType.ToString();
        }

        /// <summary>
        /// Get default enumeration value. It is last entry of the enumeration class.
        /// </summary>
        /// <typeparam name="T">Type of enumeration.</typeparam>
        /// <returns></returns>
        private T GetDefaultValue<T>()
        {
            // Enum.GetValues returns values sorted by their numeric value, not in declaration
            // order. The default is the member with the largest number, so a new revision needs a
            // higher value than E = 1 to become the default.
            Array rtnvals = Enum.GetValues(typeof(T));

            // An enum with no members gives Length 0, so index -1 throws. Revision and Type must
            // each keep at least one member.
            return (T)rtnvals.GetValue(rtnvals.Length - 1);
        }
        #endregion

        #region IPropertyDescriptor Members

        /// <summary>
        /// Get the type of the enum that contains the IED types.
        /// </summary>
        /// <returns>type of the enumeration that contains the IED types</returns>
        public System.Type GetTypeEnum()
        {
            return typeof(Type);
        }

        /// <summary>
        /// Get the type of the enum that contains the product revisions.
        /// </summary>
        /// <returns>type of the enumeration that contains the product revisions</returns>
        public System.Type GetRevisionEnum()
        {
            return typeof(Revision);
        }

        /// <summary>
        /// Value from enumeration specified in GetTypeEnum().
        /// </summary>
        /// <returns>value from the enumeration specified in GetTypeEnum()</returns>
        public object GetDefaultType()
        {
            return _defaultType;
        }

        /// <summary>
        /// Value from enumeration specified in GetRevisionEnum().
        /// </summary>
        /// <returns>value from the enumeration specified in GetRevisionEnum()</returns>
        public object GetDefaultRevision()
        {
            return _defaultRevision;
        }

        /// <summary>
        /// Indicates if this IED is ANSI complient.
        /// </summary>
        /// <returns>if this IED is ANSI complient</returns>
        public bool IsAnsi()
        {
            return ANSI;
        }

        /// <summary>
        /// Whether the configuration wizard has the configuration selection page for this IED type: not for ANSI
        /// types, whose configuration follows from the catalog number.
        /// </summary>
        public bool IsConfigselecPage()
        {
            return !ANSI;
        }

        /// <summary>
        /// Gets the IED type name.
        /// </summary>
        /// <value>The IED type name.</value>
        public string IedTypeName
        {
            get { return IedName; }
        }

        /// <summary>
        /// Gets the default order code.
        /// </summary>
        /// <value>The default order code.</value>
        public string DefaultOrderCode
        {
            get
            {
                return _defaultOrderCode;
            }
        }

        /// <summary>
        /// Gets the current version.
        /// </summary>
        /// <value>The current version.</value>
        public string CurrentVersion
        {
            get
            {
                // Returns the ConnPackVersion of the default revision, which for E is "4.0".
                return _revisions[_defaultRevision].ConnPackVersion;
            }
        }

        /// <summary>
        /// This is the skele version of data version
        /// </summary>
        /// <param name="version">version</param>
        /// <returns>skele data version</returns>
        public string GetDataVersion(string version)
        {
            return version;
        }

        /// <summary>
        /// This is the skele version of IED version
        /// </summary>
        /// <param name="revision">revision</param>
        /// <returns>skele IED version</returns>
        public string GetIedVersion(Object revision)
        {
            // Throws for any revision that parses but has no entry in _revisions.
            return _revisions[GetIedRevision(revision)].IedVersion;
        }

        /// <summary>
        /// This is the skele version of CFM version
        /// </summary>
        /// <param name="revision">revision</param>
        /// <returns>skele CFM version</returns>
        public string GetConnPackVersion(object revision)
        {
            return _revisions[GetIedRevision(revision)].ConnPackVersion;
        }

        /// <summary>
        /// This is the skele version of order code version
        /// </summary>
        /// <param name="revision">revision</param>
        /// <returns>skele order code version</returns>
        public string GetOrderCodeVersion(object revision)
        {
            return _revisions[GetIedRevision(revision)].OrderCodeVersion;
        }

        /// <summary>
        /// Get the list of supported product types. We can have more then one product type in one CFM. To enable this, we have to
        /// provide also old product version(s).
        /// </summary>
        /// <value>The product types.</value>
        public string[] ProductTypes
        {
            get
            {
                // Example: IedName "REF615R" with CurrentVersion "4.0" gives the single entry
                // "REF615R_4.0". A new array is built on every read, so callers can change it
                // without affecting this descriptor.
                return new string[] { string.Format("{0}_{1}", IedName, CurrentVersion) };
            }
        }

        /// <summary>
        /// Gets the number of IEC 101/104 instances.
        /// </summary>
        /// <value>0</value>
        public int Iec101_104InstanceCount
        {
            get
            {
                return IEC101_104_MAX_INSTANCES;
            }
        }
        #endregion

        #region Helper methods/properties
        /// <summary>
        /// Get IED revision from generic value.
        /// </summary>
        /// <param name="revision">IED revision specified in GetRevisionEnum().</param>
        /// <returns>IED revision.</returns>
        private Revision GetIedRevision(object revision)
        {
            // Accepts the enum value itself or its name, since either ToString gives the member
            // name. A numeric string such as "1" also parses. A name not in Revision makes
            // Enum.Parse throw, and a null revision throws before parsing.
            return (Revision)Enum.Parse(typeof(Revision), revision.ToString());
        }
        #endregion

        #region Enums
        /// <summary>
        /// List of possible product revisions.
        /// </summary>
        public enum Revision
        {
            /// <summary>
            /// SW version 4.0
            /// </summary>
            E = 1
        }

        /// <summary>
        /// List of possible IED types.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// REF615R IED
            /// </summary>
            REF615R = 1,
        }
        #endregion
    }
}
