/*
 * Holds the identity, type code and name-editing flag of an IED type, plus one bitmap read from
 * iedBitmapPath when the object is built and then handed out unchanged.
 */
using System;
using System.Drawing;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public class IEDType :
            IIEDType
    {
        private Guid _typeId;

        private int _type;

        private string _name;

        private string _description;

        private IPCMCDSTypeData _disp;

        private string _iedBitmapPath;

        private string _internalTypeName;

        private bool _isNameEditable;

        /// <summary>
        /// Starts null, but the constructor either assigns it or throws, so a constructed object
        /// always has a bitmap.
        /// </summary>
        Bitmap _bitmap = null;

        public IEDType(Guid typeId,
                       int type,
                       string name,
                       string description,
                       IPCMCDSTypeData disp,
                       string iedBitmapPath,
                       string internalTypeName,
                       bool isNameEditable)
        {
            _typeId = typeId;
            _type = type;
            _name = name;
            _description = description;
            _disp = disp;
            _iedBitmapPath = iedBitmapPath;
            _internalTypeName = internalTypeName;
            _isNameEditable = isNameEditable;
            // The image is loaded eagerly with no existence check or fallback, unlike the blank 40
            // by 40 images in HardwareModule and HousingType. A null path, or a file that is
            // missing or not a readable image, makes the constructor throw.
            _bitmap = new Bitmap(iedBitmapPath);
        }

        #region IIEDType Members

        public Bitmap IedBitmap
        {
            get
            {
                // Every read returns the same Bitmap instance, so a caller that disposes or draws
                // on it affects all later readers.
                return _bitmap;
            }
        }

        public int Type
        {
            get
            {
                return _type;
            }
        }

        #endregion

        #region ICDSTypeDescriptor Members

        public string Description
        {
            get
            {
                return _description;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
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

        public string InternalTypeName
        {
            get
            {
                return _internalTypeName;
            }
        }

        public bool IsNameEditable
        {
            get
            {
                return _isNameEditable;
            }
        }
    }
}
