/*
 * Holds a display type's identity, name, description, character and display geometry, measurement
 * and text limits, LED count, symbol size and optional font types. All are fixed at construction
 * and returned unchanged through the IDisplayType properties. The two constructors take the same
 * values; the longer one also stores the font types, while the shorter leaves DisplayFontTypes
 * null.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    public class DisplayType : IDisplayType
    {
        /// <summary>
        /// Type data the display belongs to, handed back through TypeData.
        /// </summary>
        private IPCMCDSTypeData _disp;
        /// <summary>
        /// Identity of this display type, returned as TypeObjectId.
        /// </summary>
        private Guid _disTypeID;
        private string _disName;
        private string _disDescription;
        /// <summary>
        /// Character and display geometry; the getters return these numbers as given, with no unit
        /// or range check.
        /// </summary>
        private int _disCharacterHeight;
        private int _disCharacterWidth;
        private int _disDisplayHeight;
        private int _disDisplayWidth;
        private int _disDisplayXOffset;
        private int _disDisplayYOffset;
        /// <summary>
        /// Measurement and text limits, stored as given with no check between them.
        /// </summary>
        private int _disMeasCharHeight;
        private int _disMeasCharWidth;
        private int _disMeasMaxChars;
        private int _disMeasNameMaxChars;
        private int _disMeasUnitMaxChars;
        private int _disMeasValueMaxChars;
        private int _disNoOfLEDs;
        private int _disSymbolSize;
        private int _disTextMaxChars;
        /// <summary>
        /// Raw integer type code, returned by Type without mapping to any enum.
        /// </summary>
        private int _disType;
        private string _internalTypeName;
        private bool _isNameEditable;

        /// <summary>
        /// Set only by the longer constructor; otherwise it stays null.
        /// </summary>
        IDisplayFontType[] _displayFontTypes;

        /// <summary>
        /// Copies each argument into its field with no validation, so null strings or negative
        /// sizes pass through.
        /// </summary>
        public DisplayType(IPCMCDSTypeData disp,
            Guid disTypeID,
            string disName,
            string disDescription,
            int disCharacterHeight,
            int disCharacterWidth,
            int disDisplayHeight,
            int disDisplayWidth,
            int disDisplayXOffset,
            int disDisplayYOffset,
            int disMeasCharHeight,
            int disMeasCharWidth,
            int disMeasMaxChars,
            int disMeasNameMaxChars,
            int disMeasUnitMaxChars,
            int disMeasValueMaxChars,
            int disNoOfLEDs,
            int disSymbolSize,
            int disTextMaxChars,
            int disType,
            string internalTypeName,
            bool isNameEditable)
        {

            _disp = disp;
            _disTypeID = disTypeID;
            _disName = disName;
            _disDescription = disDescription;
            _disCharacterHeight = disCharacterHeight;
            _disCharacterWidth = disCharacterWidth;
            _disDisplayHeight = disDisplayHeight;
            _disDisplayWidth = disDisplayWidth;
            _disDisplayXOffset = disDisplayXOffset;
            _disDisplayYOffset = disDisplayYOffset;
            _disMeasCharHeight = disMeasCharHeight;
            _disMeasCharWidth = disMeasCharWidth;
            _disMeasMaxChars = disMeasMaxChars;
            _disMeasNameMaxChars = disMeasNameMaxChars;
            _disMeasUnitMaxChars = disMeasUnitMaxChars;
            _disMeasValueMaxChars = disMeasValueMaxChars;
            _disNoOfLEDs = disNoOfLEDs;
            _disSymbolSize = disSymbolSize;
            _disTextMaxChars = disTextMaxChars;
            _disType = disType;
            _internalTypeName = internalTypeName;
            _isNameEditable = isNameEditable;

        }

        /// <summary>
        /// Makes the same assignments as the shorter constructor plus the font types, so a new
        /// field must be set in both.
        /// </summary>
        public DisplayType(IPCMCDSTypeData disp,
            Guid disTypeID,
            string disName,
            string disDescription,
            int disCharacterHeight,
            int disCharacterWidth,
            int disDisplayHeight,
            int disDisplayWidth,
            int disDisplayXOffset,
            int disDisplayYOffset,
            int disMeasCharHeight,
            int disMeasCharWidth,
            int disMeasMaxChars,
            int disMeasNameMaxChars,
            int disMeasUnitMaxChars,
            int disMeasValueMaxChars,
            int disNoOfLEDs,
            int disSymbolSize,
            int disTextMaxChars,
            int disType,
            string internalTypeName,
            bool isNameEditable, IDisplayFontType[] displayFontTypes)
        {

            _disp = disp;
            _disTypeID = disTypeID;
            _disName = disName;
            _disDescription = disDescription;
            _disCharacterHeight = disCharacterHeight;
            _disCharacterWidth = disCharacterWidth;
            _disDisplayHeight = disDisplayHeight;
            _disDisplayWidth = disDisplayWidth;
            _disDisplayXOffset = disDisplayXOffset;
            _disDisplayYOffset = disDisplayYOffset;
            _disMeasCharHeight = disMeasCharHeight;
            _disMeasCharWidth = disMeasCharWidth;
            _disMeasMaxChars = disMeasMaxChars;
            _disMeasNameMaxChars = disMeasNameMaxChars;
            _disMeasUnitMaxChars = disMeasUnitMaxChars;
            _disMeasValueMaxChars = disMeasValueMaxChars;
            _disNoOfLEDs = disNoOfLEDs;
            _disSymbolSize = disSymbolSize;
            _disTextMaxChars = disTextMaxChars;
            _disType = disType;
            _internalTypeName = internalTypeName;
            _isNameEditable = isNameEditable;

            // The caller's array is kept as is, not copied, so later changes to it show through
            // DisplayFontTypes.
            _displayFontTypes = displayFontTypes;

        }

        #region IDisplayType Members

        public int CharacterHeight
        {
            get { return _disCharacterHeight; }
        }

        public int CharacterWidth
        {
            get { return _disCharacterWidth; }
        }

        public int DisplayHeight
        {
            get { return _disDisplayHeight; }
        }

        public int DisplayWidth
        {
            get { return _disDisplayWidth; }
        }

        public int DisplayXOffset
        {
            get { return _disDisplayXOffset; }
        }

        public int DisplayYOffset
        {
            get { return _disDisplayYOffset; }
        }

        public int MeasCharHeight
        {
            get { return _disMeasCharHeight; }
        }

        public int MeasCharWidth
        {
            get { return _disMeasCharWidth; }
        }

        public int MeasMaxChars
        {
            get { return _disMeasMaxChars; }
        }

        public int MeasNameMaxChars
        {
            get { return _disMeasNameMaxChars; }
        }

        public int MeasUnitMaxChars
        {
            get { return _disMeasUnitMaxChars; }
        }

        public int MeasValueMaxChars
        {
            get { return _disMeasValueMaxChars; }
        }

        public int NoOfLEDs
        {
            get { return _disNoOfLEDs; }
        }

        public int SymbolSize
        {
            get { return _disSymbolSize; }
        }

        public int TextMaxChars
        {
            get { return _disTextMaxChars; }
        }

        public int Type
        {
            get { return _disType; }
        }

        public string Description
        {
            get { return _disDescription; }
        }

        public string Name
        {
            get { return _disName; }
        }

        public IPCMCDSTypeData TypeData
        {
            get { return _disp; }
        }

        public Guid TypeObjectId
        {
            get { return _disTypeID; }
        }

        //Y164
        public IDisplayFontType[] DisplayFontTypes
        {
            // Null when the shorter constructor was used; check before iterating.
            get { return _displayFontTypes; }
        }

        //UDN66623 - removed 'fonts' string as the path is being built in the ConGen
        public string LHMIFontsPath
        {
            // Returns a constant, whatever the constructor arguments.
            get { return ""; }
        }

        //S260460, Display Type palette to work without file paths
        public string InternalTypeName
        {
            // Stored as given by the constructor.
            get { return _internalTypeName; }
        }

        public bool IsNameEditable
        {
            get { return _isNameEditable; }
        }

        #endregion
    }
}
