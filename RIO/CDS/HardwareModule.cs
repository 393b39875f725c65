/*
 * Describes one hardware module type: identity and layout values fixed by the constructor, two
 * bitmaps for binary inputs and outputs, and input and output channel lists that callers fill
 * afterwards through AddInputChannel and AddOutputChannel. The four channel descriptor properties
 * split those lists by each channel's own Direction and by whether IsBinaryChannel finds a boolean
 * data type. IsBinaryChannel decides that by asking TypeData's data type enums for the channel's
 * text. Channels must therefore be added before those properties are read, and TypeData must hold
 * a usable enum list whenever a list has channels. Bitmaps without a readable file, and the analog
 * and GOOSE bitmaps, are blank 40 by 40 images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Drawing;
using System.IO;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public class HardwareModule :
            IHardwareModuleType
    {
        private Guid _hwBlockTypeId;
        private string _hwBlockName;
        private string _hwBitMapFile;
        private string _hwBlockDescription;
        private IPCMCDSTypeData _disp;
        private int _hwBlockType;
        private int _group;
        private int _slotsRequired;
        private int _rearPanelNo;
        private string _version;
        private IFunctionBlockType _funcBlockType;
        /// <summary>
        /// Reached only through the explicit IHardwareModuleType.Group implementation; the int
        /// _group backs the public Group property instead.
        /// </summary>
        private HWModuleGroup _hwModuleGroup = default(HWModuleGroup);
        private string _variant;
        private string _internalTypeName;
        private bool _isNameEditable;
        private string _binaryInputBitMapPath;
        private string _binaryOutputBitMapPath;
        private Bitmap _biBitmap;
        private Bitmap _boBitmap;
        private List<IFBCreationRule> _creationRules = new List<IFBCreationRule>();
        /// <summary>
        /// Both lists keep insertion order. The direction-specific properties test each channel's
        /// own Direction, so an input channel whose Direction is Output appears only in
        /// ChannelTypeDescriptors.
        /// </summary>
        private List<IChannelType> _inputchannels = new List<IChannelType>();
        private List<IChannelType> _outputchannels = new List<IChannelType>();
        public HardwareModule(Guid hwBlockTypeId,
        string hwBlockName,
        string hwBitMapFile,
        string hwBlockDescription,
        IPCMCDSTypeData disp,
        int hwBlockType,
        int group,
        int slotsRequired,
        string version,
        IFunctionBlockType funcBlockType,
        HWModuleGroup hwModuleGroup,
        string variant,
        string internalTypeName,
        bool isNameEditable,
        string binaryInputBitmapPath,
        string binaryOutputBitmapPath)
        {
            _hwBlockTypeId = hwBlockTypeId;
            _hwBlockName = hwBlockName;
            _hwBitMapFile = hwBitMapFile;
            _hwBlockDescription = hwBlockDescription;
            _disp = disp;
            _hwBlockType = hwBlockType;
            // Every module starts on rear panel 1 whatever the constructor receives; only the
            // RearPanelNumber setter changes it.
            _rearPanelNo = 1;
            _group = group;
            _slotsRequired = slotsRequired;
            _version = version;
            _hwModuleGroup = hwModuleGroup;
            _variant = variant;
            _internalTypeName = internalTypeName;
            _isNameEditable = isNameEditable;

            _funcBlockType = funcBlockType;
            // File.Exists is false for a null, empty or missing path, so the module then gets a
            // blank 40 by 40 bitmap instead of throwing. An existing file is decoded once here,
            // and the same Bitmap instance is returned on every later read.
            if (File.Exists(binaryInputBitmapPath))
                _biBitmap =  new Bitmap(binaryInputBitmapPath);
            else
                _biBitmap = new Bitmap(40, 40);
            _binaryInputBitMapPath = binaryInputBitmapPath;
            if (File.Exists(binaryOutputBitmapPath))
                _boBitmap = new Bitmap(binaryOutputBitmapPath);
            else
                _boBitmap = new Bitmap(40, 40);
            _binaryOutputBitMapPath = binaryOutputBitmapPath;
        }

        #region IHardwareModuleType Members

        /// <summary>
        /// Each read filters the list anew and returns a new array, calling IsBinaryChannel once
        /// per channel. Any failure of the data type lookup propagates to the caller.
        /// </summary>
        public IChannelType[] AnalogInputChannelTypeDescriptors
        {
            get
            {
                return
                _inputchannels.Where(c => !IsBinaryChannel(c.DataType) && c.Direction == Direction.Input).ToArray();
            }
        }

        public IChannelType[] AnalogOutputChannelTypeDescriptors
        {
            get
            {
                return
                _outputchannels.Where(c => !IsBinaryChannel(c.DataType) && c.Direction == Direction.Output).ToArray();
            }
        }

        /// <summary>
        /// Example: a channel whose data type text is "BOOLEAN" or starts with "BOOLEAN-", and
        /// whose Direction is Input, lands here; one whose text is "INT32" lands in
        /// AnalogInputChannelTypeDescriptors instead.
        /// </summary>
        public IChannelType[] BinaryInputChannelTypeDescriptors
        {
            get
            {
                return
                _inputchannels.Where(c => IsBinaryChannel(c.DataType) && c.Direction == Direction.Input).ToArray();
            }
        }

        public IChannelType[] BinaryOutputChannelTypeDescriptors
        {
            get
            {
                return
                _outputchannels.Where(c => IsBinaryChannel(c.DataType) && c.Direction == Direction.Output).ToArray();
            }
        }

        /// <summary>
        /// Inputs come first and outputs after, each in the order added, with no filtering by
        /// direction or data type and no removal of duplicates.
        /// </summary>
        public IChannelType[] ChannelTypeDescriptors
        {
            get
            {
                List<IChannelType> allChannels = new List<IChannelType>();
                allChannels.AddRange(_inputchannels);
                allChannels.AddRange(_outputchannels);
                return allChannels.ToArray();
            }
        }

        /// <summary>
        /// Returns a new blank bitmap on every read, independent of this module's data.
        /// </summary>
        public Bitmap HwModuleBitmapAnalogInputs
        {
            get
            {
                return new Bitmap(40, 40);
            }
        }

        public Bitmap HwModuleBitmapAnalogOutputs
        {
            get
            {
                return new Bitmap(40, 40);
            }
        }

        /// <summary>
        /// The setter replaces the bitmap loaded in the constructor; the stored path keeps its old
        /// value.
        /// </summary>
        public Bitmap HwModuleBitmapBinaryInputs
        {
            get
            {
                return _biBitmap;
            }
            set
            {
                _biBitmap = value;
            }
        }

        public Bitmap HwModuleBitmapBinaryOutputs
        {
            get
            {
                return _boBitmap;
            }
            set
            {
                _boBitmap = value;
            }
        }

        public Bitmap HwModuleBitmapGoose
        {
            get
            {
                return new Bitmap(40, 40);
            }
        }

        /// <summary>
        /// Holds 1 until a caller sets another value; no range is enforced.
        /// </summary>
        public int RearPanelNumber
        {
            get
            {
                return _rearPanelNo;
            }
            set
            {
                _rearPanelNo = value;
            }
        }

        public int Type
        {
            get { return _hwBlockType; }
        }

        public int Group
        {
            get { return _group; }
        }

        public int SlotsRequired
        {
            get { return _slotsRequired; }
        }


        #endregion

        #region ICDSTypeDescriptor Members

        public string Description
        {
            get { return _hwBlockDescription; }
        }

        public string Name
        {
            get { return _hwBlockName; }
        }

        public IPCMCDSTypeData TypeData
        {
            get { return _disp; }
        }

        public Guid TypeObjectId
        {
            get { return _hwBlockTypeId; }
        }

        #endregion


        public void AddCreationRule(CreationRule rule)
        {
            _creationRules.Add(rule);
        }

        public void AddInputChannel(IChannelType chan)
        {
            _inputchannels.Add(chan);
        }

        public void AddOutputChannel(IChannelType chan)
        {
            _outputchannels.Add(chan);
        }

        #region IHardwareModuleType Members

        public string Version
        {
            get
            {
                return _version;
            }
        }

        #endregion

        #region IHardwareModuleType Members


        /// <summary>
        /// Unlike most values here, the function block type can be replaced after construction.
        /// </summary>
        public IFunctionBlockType FunctionType
        {
            get
            {
                return _funcBlockType;
            }
            set
            {
                _funcBlockType = value;
            }
        }

        #endregion

        #region IHardwareModuleType Members

        /// <summary>
        /// Through a HardwareModule-typed reference, Group resolves to the public int property.
        /// This HWModuleGroup value is reached only through an IHardwareModuleType reference.
        /// </summary>
        HWModuleGroup IHardwareModuleType.Group
        {
            get
            {
                return _hwModuleGroup;
            }
        }

        #endregion

        #region IHardwareModuleType Members


        public string VariantName
        {
            get
            {
                return _variant;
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

        /// <summary>
        /// Looks up the display text of a data type number in TypeData's enum list. A text that
        /// equals "BOOLEAN" or starts with "BOOLEAN-" counts as binary; anything else, such as
        /// "BOOLEANX" or "INT32", does not. The match is case-sensitive.
        /// </summary>
        private bool IsBinaryChannel(int dataType)
        {
            ITypeEnumList dataEnums = TypeData.DataTypeEnums;

            try
            {
                // A null text makes the following Equals call throw inside the try, so it takes
                // the same error path as a failed lookup.
                string desc = dataEnums.GetTextValue(dataType);
                if (desc.Equals("BOOLEAN")  || desc.StartsWith("BOOLEAN-" ))
                    return true;                                                
            }
            catch (Exception)
            {
                // A PCMToolMessage with the Error category is created, and then throw; rethrows
                // the original exception with its stack trace, so callers still see the failure.
                new PCMToolMessage("Could not check if channel is binary type", Category.Error);
                throw;
            }            
            return false;
        }
    }
}
