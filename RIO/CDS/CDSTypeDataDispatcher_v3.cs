/*
 * Adds user-defined name types and an execution order capability value on top of the RIO
 * dispatcher. Initialization runs the base setup first and only then creates the user-defined name
 * table, so the table is null until InitializeTypeData completes.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces;
using System.Collections;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public class CDSTypeDataDispatcher_v3 : CDSTypeDataDispatcherRIO, IPCMCDSTypeData_v3
    {
        #region IPCMCDSTypeData Members
        /// <summary>
        /// Returns true on success and never returns false, because any failure leaves by
        /// exception. The rethrown Exception carries the original message and inner exception, but
        /// not the original exception object or its type, so handlers for specific exception types
        /// will not match.
        /// </summary>
        public override bool InitializeTypeData(IPCMNavigatorStructureObject nso)
        {
            bool retVal = false;
            try
            {
                base.InitializeTypeData(nso);
                _UserDefinedNameTypes = Get_UserDefinedNameTypes();

                retVal = true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

            return retVal;
        }

        #endregion

        #region IPCMCDSTypeData_v2 Members

        private Hashtable _UserDefinedNameTypes = null;
        /// <summary>
        /// Always returns a new, empty table.
        /// </summary>
        private Hashtable Get_UserDefinedNameTypes()
        {
            Hashtable udnTypes = new Hashtable();
            return udnTypes;
        }

        public System.Collections.Hashtable UserDefinedNameTypes
        {
            get { return _UserDefinedNameTypes; }
        }

        /// <summary>
        /// Fixed value 4, independent of any loaded data.
        /// </summary>
        public int ExtendedExecutionOrderCapability
        {
            get { return 4; }
        }

        #endregion
    }
}
