/*
 * Loads a list of conversion function type names from the type data document when the object is
 * built, and uses it to decide which signals carry an internal address. A signal qualifies only
 * when its function block is an RIO600 template block and the signal's own type name is not in
 * that list.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using System.Windows.Forms;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.SCLHandlerCommon;
using DRAVEVIO.PCM.Utility.Exceptions;

using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    public class SCLTypeData_2 : SCLTypeDataRIO, ISCLTypeData_v2
    {
        public SCLTypeData_2(IPCMNavigatorStructureObject nso,
                      ref List<string> l_SclDispTempFolders, XmlDocument ad_doc, XmlDocument ad_doc_type_data)
            : base(nso, ref l_SclDispTempFolders, ad_doc, ad_doc_type_data)
        {
            ConPackUtilitiesRIO objConPackUtilities = new ConPackUtilitiesRIO();
            // This is the list HasInternalAddress checks signal type names against; the helper
            // object is needed only for this call.
            conversionFunctions = objConPackUtilities.GetConversionFunctions(ref ad_doc_type_data);
            objConPackUtilities = null;
        }

        public bool HasInternalAddress(ISignal signal)
        {
            // A missing signal, function block or block type descriptor counts as having no
            // internal address, so the caller gets false instead of an exception.
            if (signal == null || signal.FBlock == null || signal.FBlock.GetTypeDescriptor() == null)
                return false;
            bool conversionFunction = conversionFunctions.Contains(signal.GetTypeDescriptor().InternalTypeName);
            if (signal.FBlock.GetTypeDescriptor().LogicType != RIOLogicTypes.RIO600_TEMPLATE_BLOCK || conversionFunction)
            {
                return false;
            }
            else
                return true;
        }
    }
}
