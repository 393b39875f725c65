/*
 * Holds a single-line-diagram type as a plain property bag. The identity and description fields
 * can be set freely. The two lists are created empty in the constructor and cannot be replaced,
 * only filled by callers through the references the getters return.
 */
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public class SldType : ISLDType
    {
        #region Constructors

        // Constructor
        public SldType()
        {
            SLDSymbolTypes = new List<ISLDSymbolWidgetType>();
            Categories = new List<ISLDCategory>();
        }

        #endregion Constructors

        #region Public Properties

        public List<ISLDCategory> Categories { get; private set; }
        public List<ISLDSymbolWidgetType> SLDSymbolTypes { get; private set; }
        public string Description { get; set; }
        public string InternalTypeName { get; set; }
        public bool IsNameEditable { get; set; }
        public string Name { get; set; }
        public IPCMCDSTypeData TypeData { get; set; }
        public Guid TypeObjectId { get; set; }

        #endregion Public Properties
    }
}
