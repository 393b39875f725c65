/*
 * Holds one IED type's id, numeric type, name, description, internal type name, editability flag
 * and the type data dispatcher it belongs to, all fixed at construction, together with its bitmap,
 * which is loaded once when the object is created.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    public class IEDType : IIEDType
    {
        private Guid _typeId;
        private int _type;
        private string _name;
        private string _description;
        private IPCMCDSTypeData _disp;
        private string _iedBitmapPath;
        private string _internalTypeName;
        private bool _isNameEditable;
        private System.Drawing.Bitmap _bitmap = null;

        /// <summary>
        /// The bitmap is loaded from iedBitmapPath during construction, so a missing or unreadable
        /// image file makes the constructor throw instead of failing later at IedBitmap.
        /// </summary>
        public IEDType(Guid typeId, int type, string name, string description, IPCMCDSTypeData disp, string iedBitmapPath, string internalTypeName, bool isNameEditable)
        {
            _typeId = typeId;
            _type = type;
            _name = name;
            _description = description;
            _disp = disp;
            _iedBitmapPath = iedBitmapPath;
            _internalTypeName = internalTypeName;
            _isNameEditable = isNameEditable;

            _bitmap = new System.Drawing.Bitmap(iedBitmapPath);
        }

        #region IIEDType Members

        /// <summary>
        /// Returns the same Bitmap instance on every call, so all callers share one image object.
        /// </summary>
        public System.Drawing.Bitmap IedBitmap
        {
            get { return _bitmap; }
        }

        #endregion

        #region ICDSTypeDescriptor Members

        public int Type
        {
            get { return _type; }
        }


        public string Description
        {
            get { return _description; }
        }


        public string Name
        {
            get { return _name; }
        }


        public IPCMCDSTypeData TypeData
        {
            get
            {
                return _disp;
            }
        }

        public Guid TypeObjectId
        {
            get
            {
                return _typeId;
            }
        }

        #endregion

        #region ICDSTypeDescriptor Members


        public string InternalTypeName
        {
            get { return _internalTypeName; }
        }

        #endregion

        public bool IsNameEditable { get { return _isNameEditable; } }
    }
}
