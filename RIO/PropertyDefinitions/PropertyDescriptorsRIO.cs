/*
 * Describes the RIO600 product. The constructor fills a table that maps each revision letter to
 * its IED and connectivity package versions. The default revision and type are the last member of
 * each nested enum. Revision-keyed lookups accept any object, turn its string form into a revision
 * and read that table entry. CurrentVersion and ProductTypes both follow the default revision.
 */
using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;
using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions
{
    /// <summary>
    /// Holds the versions tied to one revision. The type parameter named RIO600 can be any revision
    /// type, and subclasses decide how the order code version is formed.
    /// </summary>
    internal abstract class ProductRevisonInformation<RIO600>
	{
		private RIO600 _revision;
		private string _iedVersion;
		private string _connPackVersion;

		public abstract string OrderCodeVersion { get; }

		public ProductRevisonInformation(RIO600 revision, string iedVersion, string connPackVersion)
		{
			this._revision = revision;
			this._iedVersion = iedVersion;
			this._connPackVersion = connPackVersion;
		}

		public RIO600 Revision
		{
			get
			{
				return this._revision;
			}
		}

		public string IedVersion
		{
			get
			{
				return this._iedVersion;
			}
		}

		public string ConnPackVersion
		{
			get
			{
				return this._connPackVersion;
			}
		}
	}
	internal class IecProductRevisonInformation<RIO600> : ProductRevisonInformation<RIO600>
	{
		public IecProductRevisonInformation(RIO600 revision, string iedVersion, string connPackVersion): base(revision, iedVersion, connPackVersion)
		{
		}

		/// <summary>
		/// Uses the revision's ToString, so for the enum revision D this is the member name "D",
		/// not the number 4.
		/// </summary>
		public override string OrderCodeVersion
		{
			get
			{
				return this.Revision.ToString();
			}
		}
	}

	public class PropertyDescriptorsRIO : IPropertyDescriptor
    {
        public const int IEC101_104_MAX_INSTANCES = 0;
        public const bool ANSI = false;

        private const string _productName = "RIO600";
        private const string _defaultOrderCode = "---AA-LAG------------------------------";

        /// <summary>
        /// Every member of RIO600Revision needs an entry here, because each lookup below indexes
        /// this dictionary and throws KeyNotFoundException on a missing key.
        /// </summary>
        private readonly Dictionary<RIO600Revision, ProductRevisonInformation<RIO600Revision>> _revisions = new Dictionary<RIO600Revision, ProductRevisonInformation<RIO600Revision>>();
		private readonly RIO600Revision _defaultRevision;
		private readonly RIO600Type _defaultType;
		private readonly string _iedName;

		public PropertyDescriptorsRIO()
		{
			this._revisions[RIO600Revision.A] = new IecProductRevisonInformation<RIO600Revision>(RIO600Revision.A, "1.0", "1.0");
			this._revisions[RIO600Revision.B] = new IecProductRevisonInformation<RIO600Revision>(RIO600Revision.B, "1.1", "1.1");
			this._revisions[RIO600Revision.C] = new IecProductRevisonInformation<RIO600Revision>(RIO600Revision.C, "1.2", "1.2");
			this._revisions[RIO600Revision.D] = new IecProductRevisonInformation<RIO600Revision>(RIO600Revision.D, "1.5", "1.5");
			this._revisions[RIO600Revision.E] = new IecProductRevisonInformation<RIO600Revision>(RIO600Revision.E, "1.6", "1.6");
			this._revisions[RIO600Revision.F] = new IecProductRevisonInformation<RIO600Revision>(RIO600Revision.F, "1.7", "1.7");
			this._revisions[RIO600Revision.G] = new IecProductRevisonInformation<RIO600Revision>(RIO600Revision.G, "1.8", "1.8");

			// for DCR and revision changes
			this._defaultRevision = GetDefaultValue<RIO600Revision>();
			this._defaultType = GetDefaultValue<RIO600Type>();
			this._iedName = this._defaultType.ToString();
		}

		/// <summary>
		/// Enum.GetValues returns members sorted by underlying value, so this picks the highest
		/// one: G (7) for revisions and RIO600 (1) for types.
		/// </summary>
		private RIO600 GetDefaultValue<RIO600>()
		{
			Array values = Enum.GetValues(typeof(RIO600));
			return (RIO600)values.GetValue(values.Length - 1);
		}

		public Type GetTypeEnum()
		{
			return typeof(RIO600Type);
		}

		public Type GetRevisionEnum()
		{
			return typeof(RIO600Revision);
		}

		public object GetDefaultType()
		{
			return this._defaultType;
		}

		public object GetDefaultRevision()
		{
			return this._defaultRevision;
		}

		public bool IsAnsi()
		{
			return PropertyDescriptorsRIO.ANSI;
		}

		public string IedTypeName
		{
			get
			{
				return this._iedName;
			}
		}

		public string DefaultOrderCode
		{
			get
			{
				return PropertyDescriptorsRIO._defaultOrderCode;
			}
		}

		/// <summary>
		/// Reads the connectivity package version of the default revision; with G as the default
		/// this is "1.8".
		/// </summary>
		public string CurrentVersion
		{
			get
			{
				return this._revisions[this._defaultRevision].ConnPackVersion;
			}
		}

		/// <summary>
		/// Maps "1.3" and "1.4" to "1.8", and "2.1" and "2.5" to "2.0". Any other string, such as
		/// "1.7", is returned unchanged.
		/// </summary>
		public string GetDataVersion(string version)
		{
			string dataVersion = version;
			if (string.Compare(dataVersion, "1.3") == 0 || string.Compare(dataVersion, "1.4") == 0)
				dataVersion = "1.8";
			if (string.Compare(dataVersion, "2.1") == 0 || string.Compare(dataVersion, "2.5") == 0)
				dataVersion = "2.0";
			return dataVersion;
		}

		public string GetIedVersion(object revision)
		{
			return this._revisions[this.GetIedRevision(revision)].IedVersion;
		}

		public string GetConnPackVersion(object revision)
		{
			return this._revisions[this.GetIedRevision(revision)].ConnPackVersion;
		}

		public string GetOrderCodeVersion(object revision)
		{
			return this._revisions[this.GetIedRevision(revision)].OrderCodeVersion;
		}

		public string[] ProductTypes
		{
			get
			{
				// Holds a single entry built from the product name and CurrentVersion, for example
				// "RIO600_1.8".
				string[] retVal = new string[] { string.Format("{0}_{1}", PropertyDescriptorsRIO._productName , this.CurrentVersion) };
				return retVal;
			}
		}

		public int Iec101_104InstanceCount
		{
			get
			{
				return PropertyDescriptorsRIO.IEC101_104_MAX_INSTANCES;
			}
		}


		/// <summary>
		/// Enum.Parse accepts a member name such as "D" or a numeric string such as "4". A number
		/// outside 1 to 7 parses to an undefined value that then fails the dictionary lookup, and a
		/// null revision throws on ToString.
		/// </summary>
		private RIO600Revision GetIedRevision(object revision)
		{
			RIO600Revision iedRevision = (RIO600Revision)Enum.Parse(typeof(RIO600Revision), revision.ToString());
			return iedRevision;
		}

		/// <summary>
		/// Appending a member after G changes the default revision and CurrentVersion, so it needs
		/// a matching entry in the constructor's table.
		/// </summary>
		public enum RIO600Revision
        {
            A = 1,
			B = 2,
			C = 3,
			D = 4,
			E = 5,
			F = 6,
			G = 7
        }

        public enum RIO600Type
        {
			RIO600 = 1
        }
    }
}
