using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using System;
using System.Text;
using System.Resources;
using System.Reflection;
using System.ComponentModel;


namespace DRAVEVIO.PCM.ObjectTypes.RIO
{
    /// <summary>
    /// PropertyHandler, to show properties on object property dialog in PST as well 
    /// as in ConnPack.
    /// </summary>
    public class PropertyHandler
    {
        #region fields
        private IPCMKernel kernel = null;
        /// <summary>
        /// The type name comes from the loader constant, so every handler starts as "RIO600" until
        /// IEDType is set.
        /// </summary>
        private string typeRIO = ProductPropertyDescriptorLoader.Name;
        /// <summary>
        /// This runs DefaultRevision for every new handler, and that builds a fresh
        /// PropertyDefinitions descriptor each time.
        /// </summary>
        private string revisionRIO = ProductPropertyDescriptorLoader.DefaultRevision();

        private string orderCodeRIO = string.Empty;
        private string productTypeCodeRIO = string.Empty;
        private string configurationVersion = string.Empty;
        private string connpackVersion = "1.8";
        private string connpackBuild = "";

        /// <summary>
        /// The MacAddress setter rejects invalid input, so this initial value stays until a valid
        /// address is assigned.
        /// </summary>
        private string _macAddress = "00-00-00-00-00-00";
        #endregion
        #region constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_kernel"></param>
        public PropertyHandler(IPCMKernel _kernel)
        {
            // The kernel is only stored here; nothing in this class checks it for null.
            kernel = _kernel;
        }
        #endregion

        #region localization

        /// <summary>
        /// The base name must match the embedded Dyn_ObjectType resource. If it does not, every
        /// category lookup fails.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager
    = new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ObjectType.Dyn_ObjectType", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Extended LocalizableCategoryAttribute so that the localization on each property
        /// will be enabled.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        internal class LocalizableCategoryAttribute : CategoryAttribute
        {
            public LocalizableCategoryAttribute(string name)
                : base(name)
            {
            }

            /// <summary>
            /// The lookup uses the current UI culture. If the key is missing, GetString returns
            /// null and CategoryAttribute falls back to the raw key, such as "CaLbl_Hardware".
            /// </summary>
            protected override string GetLocalizedString(string val)
            {
                return resourceManager.GetString(val);
            }
        }

        #endregion

        #region Properties

        #region general
        /// <summary>
        /// Property holding the IED type. Category Hardware
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        [LocalizableCategoryAttribute("CaLbl_Hardware"),
        GlobalizedProperty("PrLbl_IEDType", Table = "Dyn_ObjectType.resx")]
        public string IEDType
        {
            get { return typeRIO; }
            set { typeRIO = value; }
        }

        /// <summary>
        /// Write only property setting the configuration version. Category Hardware
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        [LocalizableCategoryAttribute("CaLbl_Hardware"),
        GlobalizedProperty("PrLbl_ConfigurationVersion", Table = "Dyn_ObjectType.resx")]
        public string ConfigurationVersion
        {
            // There is no getter, so the property grid cannot show this value. It can only be
            // assigned from code.
            set { configurationVersion = value; }
        }

        /// <summary>
        /// Property holding the revision. Category Hardware
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [LocalizableCategoryAttribute("CaLbl_Hardware"),
        GlobalizedProperty("PrLbl_Revision", Table = "Dyn_ObjectType.resx")]
        public string RevisionRIO
        {
            get { return revisionRIO; }
            set { revisionRIO = value; }
        }

        /// <summary>
        /// Readonly property showing the ordercode. Category OrderCode
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [ReadOnly(true)]
        [LocalizableCategoryAttribute("CaLbl_OrderCode"),
        GlobalizedProperty("PrLbl_OrderCode", Table = "Dyn_ObjectType.resx")]
        public string OrderCode
        {
            get { return orderCodeRIO; }
            set { orderCodeRIO = value; }
        }

        /// <summary>
        /// Readonly property showing the composition code. Category OrderCode
        /// </summary>
        [Browsable(true)]
        [ReadOnly(true)]
        [LocalizableCategoryAttribute("CaLbl_OrderCode"),
        GlobalizedProperty("PrLbl_OrderCode", Table = "Dyn_ObjectType.resx")]
        public string CompositionCode { get; set; }

        /// <summary>
        /// Readonly property showing the product type code. Category OrderCode
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        [LocalizableCategoryAttribute("CaLbl_OrderCode"),
        GlobalizedProperty("PrLbl_ProductTypeCode", Table = "Dyn_ObjectType.resx")]
        public string ProductTypeCode
        {
            get { return productTypeCodeRIO; }
            set { productTypeCodeRIO = value; }
        }

        /// <summary>
        /// Readonly property showing the connectivity package revision.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string ConPackRevision
        {
            // This version is fixed in the field initializer, and the class offers no setter to
            // change it.
            get { return connpackVersion; }
        }

        /// <summary>
        /// Readonly property showing the connectivity package build.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string ConPackBuild
        {
            get { return connpackBuild; }
        }
        #endregion general

        #region Communication

        /// <summary>
        /// Gets or sets the MAC address. Invalid values are ignored.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [LocalizableCategoryAttribute("CaLbl_Adresses"),
        GlobalizedProperty("PrLbl_MacAddress", Table = "Dyn_ObjectType.resx")]
        public string MacAddress
        {
            get { return this._macAddress; }
            set
            {
                // An invalid value is dropped silently with no exception, so the previous address
                // stays in place. Callers wanting feedback must validate first.
                if (ConPackUtilitiesRIO.IsValidMAC(value))
                {
                    this._macAddress = value;
                }
            }
        }
        #endregion
        #endregion
    }
}
