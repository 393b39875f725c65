/*
 * Holds an order-code option's id and description with two dependency lists: free-form option
 * strings, and order-number field types mapped from known factor names. Callers fill the lists
 * through AddOptions and AddFactor, then read them back through GetOptions and GetFactor.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class OrderCodeOptions
    {
        public OrderCodeOptions()
        {
            dependencyOptions = new List<string>();
            dependencyFactor = new List<OrderNumber.FieldType>();
        }
        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "AIM" adds Aio but "aim" adds nothing. Unknown
        /// names are ignored, and repeated names add duplicates. A null argument throws.
        /// </summary>
        public void AddFactor(string paramStr)
        {
            if (paramStr.Equals("FunctionalApps"))
            {
                dependencyFactor.Add(OrderNumber.FieldType.FunctionalApp);
            }
            if (paramStr.Equals("AIM"))
            {
                dependencyFactor.Add(OrderNumber.FieldType.Aio);
            }
            if (paramStr.Equals("CommSerial"))
            {
                dependencyFactor.Add(OrderNumber.FieldType.CommSerial);
            }
            if (paramStr.Equals("CommEthernet"))
            {
                dependencyFactor.Add(OrderNumber.FieldType.CommEthernet);
            }
        }

        public void AddOptions(string opt)
        {
            dependencyOptions.Add(opt);
        }
        /// <summary>
        /// ToArray returns a new array, so changing it leaves the stored options untouched.
        /// </summary>
        public string[] GetOptions()
        {
            return dependencyOptions.ToArray();
        }
        /// <summary>
        /// Returns the stored list itself, so anything the caller adds or removes changes this
        /// object's factors.
        /// </summary>
        public List<OrderNumber.FieldType> GetFactor()
        {
            return dependencyFactor;
        }

        private string id;
        private string description;
        private List<OrderNumber.FieldType> dependencyFactor;
        private List<string> dependencyOptions;
    }
}
