using System;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.GDEInterfaces.GDECapability
{
    /// <summary>
    /// This interface represents the capability of GDE properties i.e.
    /// what all settings are allowed in GDE (in the PCM). The GDE capability
    /// is typically plugged by the user in the PCM configuration (xml configuration file).
    /// Not all GDE properties are used in all scenario. That is why the GDE does not need to 
    /// rely on these properties as settings from CDS. However some other implementation of
    /// the GDE (called outside the PCM) may need these settings from a configuration
    /// setup (for example like PCM configuration setup). So this interface helps us to obtain the settings
    /// from a configuration file irrespective of the implementation (inside PCM or outside PCM)
    /// </summary>
    public interface IPCMGDEGUISettings
    {
        /// <summary>
        /// Toggle the complete Partial Read Write. This (in-turn) does, not allow
        /// the user to configure the value of the “Partial Read Write” option in
        /// the GDE Wizard Item page and the GDE configuration dialog
        /// </summary>
        Nullable<bool> DisablePartialReadWrite { get; }

        /// <summary>
        /// Maximum number of display page supported. This value represents the
        /// maximum display pages supported in the PCM GDE. This (in-turn) does
        /// not allow the user to add more display pages than what is specified
        /// </summary>
        int MaxDisplayPageSupported { get; }

        /// <summary>
        /// Supported symbol line widths. This represent the symbol width supported
        /// in the PCM GDE
        /// </summary>
        int[] SupportedLineWidths { get; }

        /// <summary>
        /// Default line width. This value represents the default symbol width
        /// supported in the PCM GDE.
        /// </summary>
        int DefaultLineWidth { get; }

        /// <summary>
        /// Toggle (enable/disable) the option to choose the IED template text font.
        /// This (in-turn) does, not allow the end user to configure/choose the IED
        /// template text font.
        /// </summary>
        Nullable<bool> DisableIEDTextFont { get; }

        /// <summary>
        /// Toggle (enable/disable) the ability to change the lint line width in the
        /// SLD toolbar. This (in-turn) does, not allow the end user to change the
        /// link line width.
        /// </summary>
        Nullable<bool> DisableLinkLineWidth { get; }

        /// <summary>
        /// Toggle (enable/disable) the option to choose the symbol library
        /// (in the GDE configuration dialog). This (in-turn) does, not allow
        /// the end user to configure/choose the symbol library.
        /// </summary>
        Nullable<bool> DisableSymbolLibraryOption { get; }

        /// <summary>
        /// Represents the type of terminology used in the GDE
        /// </summary>
        Terminology DefaultSymbolStandard { get; }

        /// <summary>
        /// Toggle (enable/disable) the option to choose the symbol size.
        /// This (in-turn) does, not allow the end user to configure/choose
        /// symbol size in the GDE
        /// </summary>
        Nullable<bool> DisableSymbolSize { get; }
    }


    /// <summary>
    /// This interface equally represents the interface of GDE properties whose 
    /// scope is restricted to rootObject levels 
    /// </summary>
    public interface IPCMGDEGUISetting_v2 : IPCMGDEGUISettings
    {
        /// <summary>
        /// Default template path for the GDE GUI template.
        /// </summary>
        string DefaultTemplatePath { get;}
    }

    /// <summary>
    /// Adds display-page layout and editing rules on top of the v2 settings. A caller holding only
    /// IPCMGDEGUISettings has to test for this interface before reading these values.
    /// </summary>
    public interface IPCMGDEGUISetting_v3 : IPCMGDEGUISetting_v2
    {
        /// <summary>
        /// Indicates whether to reverse the display page order. This is added to accommodate CPix1
        /// where display page is shown as side by side line pages. The logic is to place display page on the right side of the line page
        /// if there are two page and return true otherwise return false
        /// </summary>
        bool IsSideBySidePages{ get;}

        /// <summary>
        /// Indicates whether the display pages are read-only. Returned as a plain bool, so unlike
        /// the Nullable toggles in the base interface it cannot express "not configured".
        /// </summary>
        bool IsPagesReadOnly { get;}

        /// <summary>
        /// indicates whether can edit the caption of the page
        /// </summary>
        bool IsCaptionEditable { get;}

        /// <summary>
        /// indicates whether page size is fixed with page size of the topology (even though the settings is available to
        /// be changed)
        /// </summary>
        bool IsFixedDisplayPageSize{ get;}
    }

    /// <summary>
    /// New setting for CPix/RMU gridsize
    /// </summary>
    public interface IPCMGDEGUISetting_v4 : IPCMGDEGUISetting_v3
    {
        /// <summary>
        /// Set the gridSize for Cpix
        /// </summary>
        int GridSize { get; }
    }

    /// <summary>
    /// This interface is used to get the gui settings for the various roots and if any of these roots have a customized setting then the same is applied while making the interface call.
    /// </summary>
    public interface IPCMGDECapability
    {
        /// <summary>
        /// Returns the settings that apply to the given navigator object, with any customized
        /// setting for its root applied. The declared type is the base interface, so callers must
        /// cast to IPCMGDEGUISetting_v2, v3 or v4 to reach the later members, and must handle an
        /// implementation that does not provide them.
        /// </summary>
        IPCMGDEGUISettings GetGDEGUISettings(IPCMNavigatorStructureObject NavigatorStructureObject);
    }

    /// <summary>
    /// This interface is used to get the PCMGDEcapability interface.
    /// </summary>
    public interface IPCMGDECapabilityBroker
    {
        /// <summary>To fetch the IPCMGDECapability interface</summary>
        /// <returns>IPCMGDECapability interface</returns>
        IPCMGDECapability GetPCMGDECapability();
    }
}
