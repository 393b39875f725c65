/*
 * Associates a product type string with a non-generic Hashtable of resources, both stored as
 * given.
 */
using System.Collections;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class ResourceData
    {
        private string _ProductType;
        /// <summary>
        /// Keys and values are untyped objects, so readers must cast each entry themselves.
        /// </summary>
        private Hashtable _Resources;

        public ResourceData(string t_productType,
                            Hashtable h_resources)
        {
            _ProductType = t_productType;
            _Resources = h_resources;
        }

        #region Properties
        public string ProductType
        {
            set { _ProductType = value; }
            get { return _ProductType; }
        }

        public Hashtable Resources
        {
            set { _Resources = value; }
            get { return _Resources; }
        }
        #endregion
    }
}
