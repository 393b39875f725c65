/*
 * Extends the base type data dispatcher for the v3 interface: initialization runs the base setup
 * and then fills a user-defined name type table, and it reports a fixed execution order capability
 * value.
 */
using System;
using System.Collections;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;


namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    public class CDSTypeDataDispatcher_v3 : CDSTypeDataDispatcher, IPCMCDSTypeData_v3
    {
        /// <summary>
        /// Returns true only when both steps finish; any failure is rethrown as a plain Exception
        /// carrying the original message and inner exception, so callers never receive false.
        /// </summary>
        public override bool InitializeTypeData(IPCMNavigatorStructureObject nso)
        {
            bool success = false;
            try
            {
                base.InitializeTypeData(nso);
                _UserDefinedNameTypes = Get_UserDefinedNameTypes();
                success = true;
            }
            catch (System.Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

            return success;
        }


        private Hashtable _UserDefinedNameTypes = null;
        /// <summary>
        /// Always returns a new empty table.
        /// </summary>
        private Hashtable Get_UserDefinedNameTypes()
        {
            Hashtable _userDefinedNameTypes = new Hashtable();

            return _userDefinedNameTypes;
        }



        /// <summary>
        /// Null until InitializeTypeData has completed.
        /// </summary>
        public Hashtable UserDefinedNameTypes
        {
            get
            {
                return _UserDefinedNameTypes;
            }
        }

        public int ExtendedExecutionOrderCapability
        {
            get
            {
                return 4;
            }
        }

    }
}
