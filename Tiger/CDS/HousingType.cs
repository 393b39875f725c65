/*
 * Describes one housing type. Constructor arguments fix its slot count, contiguity flag, identity
 * and bitmap paths, while module types and valid slot configurations are appended afterwards
 * through AddModuleType and AddHousingConfiguration. The getters hand out copies of those lists,
 * so adding is the only way to change them. Front and rear bitmaps are not cached: each read loads
 * the file again, or returns a blank 40x40 bitmap when the path is empty or the file is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System.Drawing;
using System.IO;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    public class HousingType :
            IHousingType
    {
        /// <summary>
        /// Both lists keep insertion order and accept duplicates.
        /// </summary>
        private List<IHardwareModuleType> _moduleTypes = new List<IHardwareModuleType>();
        private List<ISlotConfigurationDescriptor> _validConfigurations = new List<ISlotConfigurationDescriptor>();

        private string _frontBitmapPath;

        private string _rearBitmapPath;

        /// <summary>
        /// Read back through IsContiguous and fixed at construction.
        /// </summary>
        private bool _isContiguos;

        private int _numberOfSlots;

        private int _type;

        private string _description;

        private string _name;

        private IPCMCDSTypeData _disp;

        private Guid _typeOID;

        private string _internalTypeName;

        private bool _isNameEditable;

        public HousingType(string frontBitmapPath,
                           string rearBitmapPath,
                           bool isContiguos,
                           int numberOfSlots,
                           int type,
                           string description,
                           string name,
                           IPCMCDSTypeData disp,
                           Guid typeOID,
                           string internalTypeName,
                           bool isNameEditable)
        {

            _frontBitmapPath = frontBitmapPath;
            _rearBitmapPath = rearBitmapPath;
            _isContiguos = isContiguos;
            _numberOfSlots = numberOfSlots;
            _type = type;
            _description = description;
            _name = name;
            _disp = disp;
            _typeOID = typeOID;
            _internalTypeName = internalTypeName;
            _isNameEditable = isNameEditable;
        }
        #region IHousingType Members

        public Bitmap FrontBitmap
        {
            get
            {
                // Reads the file on every access, so two reads give two distinct Bitmap objects;
                // IsNullOrEmpty short-circuits before File.Exists for a null or empty path.
                if (!string.IsNullOrEmpty(_frontBitmapPath) && File.Exists(_frontBitmapPath))
                    return new Bitmap(_frontBitmapPath);
                else
                    return new Bitmap(40, 40);
            }
        }

        public bool IsContiguous
        {
            get
            {
                return _isContiguos;
            }
        }

        /// <summary>
        /// Returns a new array on each read, so changes to it do not reach _moduleTypes.
        /// </summary>
        public IHardwareModuleType[] ModuleTypes
        {
            get
            {
                return _moduleTypes.ToArray();
            }
        }

        public int NumberOfSlots
        {
            get
            {
                return _numberOfSlots;
            }
        }

        /// <summary>
        /// Same per-read loading and 40x40 fallback as FrontBitmap, using the rear path.
        /// </summary>
        public Bitmap RearBitmap
        {
            get
            {
                if (!string.IsNullOrEmpty(_rearBitmapPath) && File.Exists(_rearBitmapPath))
                    return new Bitmap(_rearBitmapPath);
                else
                    return new Bitmap(40, 40);
            }
        }

        public int Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Copies _validConfigurations into a new non-generic ArrayList on each read, so callers
        /// get elements typed as object and must cast them to ISlotConfigurationDescriptor; edits
        /// to the returned list are not kept.
        /// </summary>
        public System.Collections.ArrayList ValidHousingConfigurations
        {
            get
            {
                return new System.Collections.ArrayList(_validConfigurations);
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
                return _typeOID;
            }
        }

        #endregion

        public void AddModuleType(IHardwareModuleType hwtype)
        {
            _moduleTypes.Add(hwtype);
        }

        /// <summary>
        /// The only way to add a configuration, since ValidHousingConfigurations returns a copy.
        /// </summary>
        public void AddHousingConfiguration(ISlotConfigurationDescriptor scd)
        {
            _validConfigurations.Add(scd);
        }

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
