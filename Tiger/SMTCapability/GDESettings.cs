/*
 * Holds option values for the IPCMGDEGUISettings interface, and a subclass adds the extra values
 * of its v2 to v4 interfaces. Every property is a plain read/write pass-through to one field with
 * no validation, so any value not set keeps its default. The nullable flags, the array and the
 * template path start as null, the integers start at zero and the v4 booleans start as false.
 * DefaultSymbolStandard starts at the enum's zero value. One GDESettings_v4 instance satisfies the
 * base interface and all three versioned ones, so a caller can cast the same object to whichever
 * it needs.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.GDEInterfaces.GDECapability;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability
{
    internal class GDESettings : IPCMGDEGUISettings
    {
        private int _defaultLineWidth;
        private Terminology _defaultSymbolStandard;
        private bool? _disableIEDTextFont;
        private bool? _disableLinkLineWidth;
        private bool? _disablePartialReadWrite;
        private bool? _disableSymbolLibraryOption;
        private bool? _disableSymbolSize;
        private int _maxDisplayPageSupported;
        /// <summary>
        /// The array is stored and returned by reference, so later changes to its elements by any
        /// holder show through this property. DefaultLineWidth is never checked against it.
        /// </summary>
        private int[] _supportedLineWidths;

        public int DefaultLineWidth
        {
            get { return _defaultLineWidth; }
            set { _defaultLineWidth = value; }
        }

        public Terminology DefaultSymbolStandard
        {
            get { return _defaultSymbolStandard; }
            set { _defaultSymbolStandard = value; }
        }

        public bool? DisableIEDTextFont
        {
            get { return _disableIEDTextFont; }
            set { _disableIEDTextFont = value; }
        }

        public bool? DisableLinkLineWidth
        {
            get { return _disableLinkLineWidth; }
            set { _disableLinkLineWidth = value; }
        }

        public bool? DisablePartialReadWrite
        {
            get { return _disablePartialReadWrite; }
            set { _disablePartialReadWrite = value; }
        }

        public bool? DisableSymbolLibraryOption
        {
            get { return _disableSymbolLibraryOption; }
            set { _disableSymbolLibraryOption = value; }
        }

        public bool? DisableSymbolSize
        {
            get { return _disableSymbolSize; }
            set { _disableSymbolSize = value; }
        }

        public int MaxDisplayPageSupported
        {
            get { return _maxDisplayPageSupported; }
            set { _maxDisplayPageSupported = value; }
        }

        public int[] SupportedLineWidths
        {
            get { return _supportedLineWidths; }
            set { _supportedLineWidths = value; }
        }
    }

    /// <summary>
    /// Adds six fields on top of the base values and lists the v2 and v3 interfaces as well, so one
    /// object answers all of them.
    /// </summary>
    internal class GDESettings_v4 : GDESettings, IPCMGDEGUISetting_v4, IPCMGDEGUISetting_v3, IPCMGDEGUISetting_v2
    {
        private string _defaultTemplatePath;
        private bool _isCaptionEditable;
        private bool _isFixedDisplayPageSize;
        private bool _isPagesReadOnly;
        private bool _isSideBySidePages;
        private int _displayGridSize;

        public string DefaultTemplatePath
        {
            get
            {
                return _defaultTemplatePath;
            }
            set
            {
                _defaultTemplatePath = value;
            }
        }

        public bool IsCaptionEditable
        {
            get
            {
                return _isCaptionEditable;
            }
            set
            {
                _isCaptionEditable = value;
            }
        }

        public bool IsFixedDisplayPageSize
        {
            get
            {
                return _isFixedDisplayPageSize;
            }
            set
            {
                _isFixedDisplayPageSize = value;
            }
        }

        public bool IsPagesReadOnly
        {
            get
            {
                return _isPagesReadOnly;
            }
            set
            {
                _isPagesReadOnly = value;
            }
        }

        public bool IsSideBySidePages
        {
            get
            {
                return _isSideBySidePages;
            }
            set
            {
                _isSideBySidePages = value;
            }
        }

        /// <summary>
        /// Backed by _displayGridSize, which stays zero until a caller assigns a size.
        /// </summary>
        public int GridSize
        {
            get
            {
                return _displayGridSize;
            }
            set
            {
                _displayGridSize = value;
            }
        }
    }
}
