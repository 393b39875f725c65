/*
 * Holds one call's names, instance number, execution order, worksheet and visibility data, plus
 * its OPs and SignalDetails lists. The constructor starts both lists empty so callers can add to
 * them at once. CompareExecOrder sorts calls by ExecOrder, and OverideInstance compares inst with
 * the value ConPackUtilitiesRIO.GetFbInstNo returns for Name.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public class ACTCall
    {
        public string Name { get; set; }
        public string InternalName { get; set; }
        public int inst { get; set; }
        public string WorkSheetInfo { get; set; }
        public int Visibility { get; set; }
        public int ExecOrder { get; set; }
        public bool IsGlue { get; set; }
        public string UserDefinedName { get; set; }
        public string EG { get; set; }
        public List<OP> OPs { get; set; }
        public List<SignalInfo> SignalDetails { get; set; }
        
        #region new property
        /// <summary>
        /// To check if the instance number of Block has been modified
        /// </summary>
        public bool OverideInstance
        {
            get
            {
                // Computed on every read, so it follows later changes to Name or inst; it is true
                // whenever the two numbers differ.
                if (ConPackUtilitiesRIO.GetFbInstNo(Name) == inst) return false;
                else return true;
            }
        }
        #endregion

        #region contructor
        public ACTCall()
        {
            OPs = new List<OP>();
            SignalDetails = new List<SignalInfo>();
        }
        #endregion
        #region comparer
        /// <summary>
        /// Fits List&lt;ACTCall&gt;.Sort and orders ascending by ExecOrder, for example orders 3,
        /// 1, 2 become 1, 2, 3.
        /// </summary>
        public static Comparison<ACTCall> CompareExecOrder = (
            delegate(ACTCall call1, ACTCall call2)
            {
                return call1.ExecOrder.CompareTo(call2.ExecOrder);
            });
        #endregion
    }
}
