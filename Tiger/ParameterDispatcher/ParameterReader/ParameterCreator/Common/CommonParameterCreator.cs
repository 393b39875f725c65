/*
 * Turns parameter metadata (IMetaParameter, IMetaParameterType and their access and value entries)
 * into parameter type data: value choices, access layers, parameter type, limits, step, default
 * value, presentation format, category and multiplier. Derived creators call these protected
 * helpers and pass the results into an IParameterTypeDataContainer or ParameterTypeData; the class
 * keeps no state of its own beyond what its CommonLocalizer base holds. Text ids become display
 * text through GetLocalizedStringOrId from the base. Numbers are parsed with the invariant
 * culture. Most missing or unparsable values fall back to a neutral default, while unparsable enum
 * values, unknown parameter types and unknown categories in the per-access path throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.Typedata;
using ParameterDispatcher.ParameterReader.Typedata.Interfaces;

namespace ParameterDispatcher.ParameterReader.ParameterCreator.Common
{
  /// <summary>
  /// Abstract, so only derived creators use these helpers; both constructors hand their arguments
  /// straight to CommonLocalizer.
  /// </summary>
  internal abstract class CommonParameterCreator : CommonLocalizer
  {
    protected CommonParameterCreator(IPCMNavigatorStructureObject nso, IResourceManagerProvider resourcesProvider)
      : base(nso, resourcesProvider)
    {
    }

    /// <summary>
    /// Variant without a resource manager provider; how localization then resolves text is decided
    /// in CommonLocalizer.
    /// </summary>
    protected CommonParameterCreator(IPCMNavigatorStructureObject nso)
      : base(nso)
    {
    }

    /// <summary>
    /// Adds one ListElement per enum entry, pairing its localized text with its integer value, in
    /// the order the metadata lists them. Nothing is added when Values is null or has no enums.
    /// </summary>
    protected void AddValueChoices(IParameterTypeDataContainer parameterTypedata, IMetaParameterType metaParameter)
    {
      if (metaParameter.Values == null ||
          metaParameter.Values.Enums.IsEmpty())
      {
        return;
      }

      foreach (var enumValue in metaParameter.Values.Enums)
      {
        string description = GetLocalizedStringOrId(enumValue.TextId);
        long value;
        // Enum values must be plain invariant integers such as "3" or "-1". A value like "3.0" or
        // an empty string throws, and choices added earlier in the loop stay in the container.
        if (!long.TryParse(enumValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
          throw new ApplicationException("Failed to determine value for value choice.");          
        }

        ListElement listElement = new ListElement(description, value);
        parameterTypedata.AddValueChoice(listElement);
      }
    }

    /// <summary>
    /// Fallback for metadata with neither accesses nor cases: the parameter gets read-only, hidden
    /// access in all three categories so it still has access layers. When either list has entries,
    /// nothing happens.
    /// </summary>
    protected void AddDefaultAccessLayersIfTypedataIsBroken(ParameterTypeData parameterTypedata, IMetaParameter metaParameter)
    {
      if (metaParameter.Accesses.IsEmpty() && metaParameter.Cases.IsEmpty())
      {
        parameterTypedata.AddParameterAccesses(new List<ParameterAccess>
          {
            new ParameterAccess(ParameterCategory.Basic, IEDAccess.Read, false),
            new ParameterAccess(ParameterCategory.Advanced, IEDAccess.Read, false),
            new ParameterAccess(ParameterCategory.Expert, IEDAccess.Read, false)
          });
        // The description is localized so the message names the parameter as the user sees it,
        // next to its IEC 61850 name.
        new PCMToolMessage(string.Format(
          "Could not find any access layers for parameter {0} [{1}].This most likely means that typedata for this parameter is incorrect. Using default access layers.",
          GetLocalizedStringOrId(metaParameter.DescriptionId), parameterTypedata.IEC61850Name), Category.Information);
      }
    }

    /// <summary>
    /// A single access entry is expanded across all three categories, while several entries are
    /// taken one to one. With no entries, no layers are added.
    /// </summary>
    protected static void AddAccessLayers(IParameterTypeDataContainer parameterTypedata, IMetaParameterType metaParameter)
    {
      if (metaParameter.Accesses.IsEmpty())
      {
        return;
      }

      if (metaParameter.Accesses.Count == 1)
      {
        CreateCombinedAccesLayers(parameterTypedata, metaParameter);
      }
      else
      {
        CreateIndividualAccessLayers(parameterTypedata, metaParameter);
      }
    }

    /// <summary>
    /// Builds one ParameterAccess per metadata entry, keeping their order, and adds them in a
    /// single call. Each entry's category must be basic, advanced or expert; otherwise
    /// GetAccessCategory throws before anything is added.
    /// </summary>
    protected static void CreateIndividualAccessLayers(IParameterTypeDataContainer parameterTypedata, IMetaParameterType metaParameter)
    {
      List<ParameterAccess> parameterAccesses = new List<ParameterAccess>();

      foreach (IMetaAccess metaAccess in metaParameter.Accesses)
      {
        IEDAccess iedAccess = GetIedAccess(metaAccess);
        bool accessVisibility = GetAccessVisibility(metaAccess);
        ParameterCategory parameterCategory = GetAccessCategory(metaAccess);
        parameterAccesses.Add(new ParameterAccess(parameterCategory, iedAccess, accessVisibility));
      }

      parameterTypedata.AddParameterAccesses(parameterAccesses);
    }

    /// <summary>
    /// Matching is exact and case sensitive, so "Basic" is rejected just like an unknown word; a
    /// null category matches no case and also throws.
    /// </summary>
    protected static ParameterCategory GetAccessCategory(IMetaAccess metaAccess)
    {
      ParameterCategory? category = null;
      switch (metaAccess.Category)
      {
        case "basic": category = ParameterCategory.Basic;
          break;
        case "advanced": category = ParameterCategory.Advanced;
          break;
        case "expert": category = ParameterCategory.Expert;
          break;
      }
      if (!category.HasValue)
      {
        throw new Exception(string.Format("Unknown access layer category {0}.", metaAccess.Category));
      }

      return category.Value;
    }

    /// <summary>
    /// Expands the first access entry into all three layers with the same IED access; layers at or
    /// above the entry's category are visible and those below are hidden. For example an "advanced"
    /// entry gives Basic hidden and Advanced and Expert visible. The entry's Visible flag is not
    /// read here.
    /// </summary>
    protected static void CreateCombinedAccesLayers(IParameterTypeDataContainer parameterTypedata, IMetaParameterType metaParameter)
    {
      IMetaAccess metaAccess = metaParameter.Accesses.First();
      List<ParameterAccess> parameterAccesses = new List<ParameterAccess>();

      IEDAccess iedAccess = GetIedAccess(metaAccess);

      switch (metaAccess.Category)
      {
        case "basic":
          parameterAccesses.AddRange(new[]
            {
              new ParameterAccess(ParameterCategory.Basic, iedAccess, true),
              new ParameterAccess(ParameterCategory.Advanced, iedAccess, true),
              new ParameterAccess(ParameterCategory.Expert, iedAccess, true)
            });
          break;
        case "advanced":
          parameterAccesses.AddRange(new[]
            {
              new ParameterAccess(ParameterCategory.Basic, iedAccess, false),
              new ParameterAccess(ParameterCategory.Advanced, iedAccess, true),
              new ParameterAccess(ParameterCategory.Expert, iedAccess, true)
            });
          break;
        case "expert":
          parameterAccesses.AddRange(new[]
            {
              new ParameterAccess(ParameterCategory.Basic, iedAccess, false),
              new ParameterAccess(ParameterCategory.Advanced, iedAccess, false),
              new ParameterAccess(ParameterCategory.Expert, iedAccess, true)
            });
          break;
        // An unknown category only warns, leaving the list empty, and that empty list is still
        // passed to AddParameterAccesses.
        default:
          new PCMToolMessage(string.Format("Unknown access layer category {0}.", metaAccess.Category), Category.Warning);
          break;
      }

      parameterTypedata.AddParameterAccesses(parameterAccesses);
    }

    /// <summary>
    /// A missing Visible flag counts as visible.
    /// </summary>
    protected static bool GetAccessVisibility(IMetaAccess metaAccess)
    {
      if (!metaAccess.Visible.HasValue)
      {
        return true;
      }
      return metaAccess.Visible.Value;
    }

    /// <summary>
    /// Maps the metadata access text onto IED access. The Lockable and Protocol variants map like
    /// their plain forms, and every Write variant gives ReadWrite.
    /// </summary>
    protected static IEDAccess GetIedAccess(IMetaAccess metaAccess)
    {
      IEDAccess iedAccess = IEDAccess.None;

      // A null or empty access gives None without a warning.
      if (string.IsNullOrEmpty(metaAccess.Value))
      {
        return iedAccess;
      }

      switch (metaAccess.Value)
      {
        case "Read":
        case "ReadLockable":
        case "ReadProtocol":
          iedAccess = IEDAccess.Read;
          break;
        case "ReadWrite":
        case "ReadWriteLockable":
        case "ReadWriteProtocol":
          iedAccess = IEDAccess.ReadWrite;
          break;
        case "Write":
        case "WriteProtocol":
        case "WriteLockable":
          iedAccess = IEDAccess.ReadWrite;
          break;
        // HMI-only accesses and "None" keep IEDAccess.None without the warning that unknown values
        // get.
        case "ReadHmi":
        case "WriteHmi":
        case "ReadWriteHmi":
        case "ReadWriteHmiLockable":
        case "None":
          break;
        default:
          new PCMToolMessage(string.Format("Unknown IED access '{0}'. Using 'IEDAccess.None'.", metaAccess.Value), Category.Warning);
          break;
      }
      return iedAccess;
    }

    /// <summary>
    /// Gives an empty string, not null, when there is no Values, format or unit.
    /// </summary>
    protected string GetUnit(IMetaParameterType metaParameter)
    {
      if (metaParameter.Values == null ||
          metaParameter.Values.Format == null ||
          string.IsNullOrEmpty(metaParameter.Values.Format.Unit))
      {
        return string.Empty;
      }
      return GetLocalizedStringOrId(metaParameter.Values.Format.Unit);
    }

    /// <summary>
    /// Missing Values counts as a numerical parameter, just as a missing type string does in the
    /// overload below.
    /// </summary>
    protected static ParameterType GetParameterType(IMetaParameterType metaParameter)
    {
      if (metaParameter.Values == null)
      {
        return ParameterType.Numerical;
      }
      return GetParameterType(metaParameter.Values.Type);
    }

    /// <summary>
    /// Exact, case-sensitive match on the metadata type word; any other non-empty word throws.
    /// </summary>
    protected static ParameterType GetParameterType(string parameterType)
    {
      if (string.IsNullOrEmpty(parameterType))
      {
        return ParameterType.Numerical;
      }

      ParameterType? pt = null;
      switch (parameterType)
      {
        case "numerical": pt = ParameterType.Numerical;
          break;
        case "singleChoice": pt = ParameterType.SingleChoice;
          break;
        case "multiChoice": pt = ParameterType.MultipleChoice;
          break;
        case "string": pt = ParameterType.String;
          break;
        case "dataTime": pt = ParameterType.DateTime;
          break;
      }
      if (!pt.HasValue)
      {
        throw new ApplicationException("Could not determine parameter type.");
      }

      return pt.Value;
    }

    /// <summary>
    /// A missing format, a null id or an unknown id all give None.
    /// </summary>
    protected static PresentationFormat GetNativeRepresentation(IMetaParameter metaParameter)
    {
      PresentationFormat iedRepresentation = PresentationFormat.None;
      if (metaParameter.Values == null ||
          metaParameter.Values.Format == null)
      {
        return iedRepresentation;
      }

      switch (metaParameter.Values.Format.Id)
      {
        case "primary": iedRepresentation = PresentationFormat.Primary;
          break;
        case "pu": iedRepresentation = PresentationFormat.PerPowerOfTen;
          break;
        case "secondary": iedRepresentation = PresentationFormat.Secondary;
          break;
        case "percent": iedRepresentation = PresentationFormat.Percent;
          break;
        default:
          iedRepresentation = PresentationFormat.None;
          break;
      }
      return iedRepresentation;
    }

    /// <summary>
    /// The metadata name serves unchanged as native name, IEC 61850 name and address.
    /// </summary>
    protected static string GetNativeName(IMetaParameter metaParameter)
    {
      return metaParameter.Name;
    }

    /// <summary>
    /// A missing or unparsable minimum gives 0, so callers see 0 either way.
    /// </summary>
    protected static double GetMinimumValue(IMetaParameterType metaParameter)
    {
      if (metaParameter.Values == null ||
          metaParameter.Values.Min == null)
      {
        return 0;
      }
      double value;
      if (!double.TryParse(metaParameter.Values.Min, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
      {
        return 0;
      }
      return value;
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, the early return needs Values to be null or both
    /// Max and Length to be null. Max takes precedence; Length is used only when Max is null, so
    /// Length "20" with no Max gives 20.
    /// </summary>
    protected static double GetMaximumValue(IMetaParameterType metaParameter)
    {
      if (metaParameter.Values == null ||
          metaParameter.Values.Max == null &&
          metaParameter.Values.Length == null)
      {
        return 0;
      }
      string maxValue = metaParameter.Values.Max ?? metaParameter.Values.Length;

      double value;
      // A present but unparsable Max gives 0 without falling back to Length.
      if (!double.TryParse(maxValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
      {
        return 0;
      }
      return value;
    }

    protected static string GetIec61850Name(IMetaParameter metaParameter)
    {
      return metaParameter.Name;
    }

    /// <summary>
    /// Returns the raw format string, or null when there is none; GetNumericDefaultValue hands that
    /// null on to double.ToString.
    /// </summary>
    protected static string GetFormat(IMetaParameterType metaParameter)
    {
      if (metaParameter.Values != null &&
        metaParameter.Values.Format != null)
      {
        return metaParameter.Values.Format.Format;
      }
      return null;
    }

    protected string GetDesription(IMetaParameterType metaParameter)
    {
      if (string.IsNullOrEmpty(metaParameter.DescriptionId))
      {
        return string.Empty;
      }
      return GetLocalizedStringOrId(metaParameter.DescriptionId);
    }

    /// <summary>
    /// With cases, the raw DefaultValue string is returned unconverted. Otherwise the value type
    /// decides the conversion, and the result is a formatted string, the raw string or a long.
    /// </summary>
    protected static object GetDefaultValue(IMetaParameter metaParameter)
    {
      if (!metaParameter.Cases.IsEmpty())
      {
        return metaParameter.DefaultValue;
      }

      object defaultValue = null;

      switch (metaParameter.Values.Type)
      {
        case "numerical": defaultValue = GetNumericDefaultValue(metaParameter);
          break;
        case "string": defaultValue = GetStringDefaultValue(metaParameter);
          break;
        case "singleChoice":
        case "multiChoice": defaultValue = GetChoiceDefaultvalue(metaParameter);
          break;
        // Any other type, including "dataTime", yields null after the warning.
        default:
          new PCMToolMessage(string.Format("Unhandled value type \"{0}\" when determining the default value.", 
            metaParameter.Values.Type ?? "null"), Category.Warning);
          break;
      }
      return defaultValue;
    }

    /// <summary>
    /// Choice defaults parse as long, matching the long values AddValueChoices gives each choice; a
    /// missing or unparsable default becomes 0L.
    /// </summary>
    protected static object GetChoiceDefaultvalue(IMetaParameter metaParameter)
    {
      long value;
      if (!long.TryParse(metaParameter.DefaultValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
      {
        return 0L;
      }
      return value;
    }

    protected static object GetStringDefaultValue(IMetaParameter metaParameter)
    {
      string defaultValue = metaParameter.DefaultValue;
      return defaultValue;
    }

    protected static object GetNumericDefaultValue(IMetaParameter metaParameter)
    {
      string defaultValue = metaParameter.DefaultValue;
      // A missing format uses the general number format. The parsed number is formatted again with the invariant
      // culture, so "1.50" with format "0.0" becomes "1.5".
      var format = GetFormat(metaParameter);


      double d;
      if (!double.TryParse(defaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
      {
        return defaultValue; //If default value could not parse to float we return the value without parsing
      }

      // Example: default "2" with format "0.00" returns "2.00". The result is a string, never the
      // parsed double.
      var returnValue = d.ToString(format, CultureInfo.InvariantCulture);
      return returnValue;
    }

    protected string GetCaption(IMetaParameterType metaParameter)
    {
      if (string.IsNullOrEmpty(metaParameter.CaptionId))
      {
        return string.Empty;
      }
      return GetLocalizedStringOrId(metaParameter.CaptionId);
    }

    /// <summary>
    /// A missing or unparsable step gives 0.
    /// </summary>
    protected static double GetStep(IMetaParameterType metaParameter)
    {
      var values = metaParameter.Values;
      if (values == null ||
          values.Step == null)
      {
        return 0;
      }
      double stepValue;
      if (!double.TryParse(values.Step, NumberStyles.Float, CultureInfo.InvariantCulture, out stepValue))
      {
        return 0;
      }

      return stepValue;
    }

    /// <summary>
    /// Only the first access entry decides protection; later entries are ignored even if they are
    /// protected.
    /// </summary>
    protected static bool IsPasswordProtected(IMetaParameterType metaParameter)
    {
      if (metaParameter.Accesses.IsEmpty())
      {
        return false;
      }

      IMetaAccess wAccess = metaParameter.Accesses.First();

      return GetAccessProtection(wAccess);
    }

    /// <summary>
    /// Protected must parse as a boolean word such as "true" or "False" (bool.TryParse ignores
    /// case); anything else, including "1" or "yes", counts as unprotected.
    /// </summary>
    protected static bool GetAccessProtection(IMetaAccess access)
    {
      if (access == null ||
          access.Protected == null)
      {
        return false;
      }

      bool? b = null;
      bool value;
      if (bool.TryParse(access.Protected, out value))
      {
        b= value;
      }

      if (!b.HasValue)
      {
        return false;
      }
      return b.Value;
    }

    /// <summary>
    /// Always empty; the metadata is not read.
    /// </summary>
    protected static string GetOnlineHelpReference(IMetaParameter metaParameter)
    {
      return string.Empty;
    }

    /// <summary>
    /// Takes the data category from Values, or from the first case when there are no Values. With
    /// neither, the empty category maps to Setting.
    /// </summary>
    protected static ParameterFunction GetCategory(IMetaParameter metaParameter)
    {
      string category = string.Empty;
      if (metaParameter.Values != null)
      {
        category = metaParameter.Values.DataCategory;
      }
      else if (!metaParameter.Cases.IsEmpty())
      {
        VerifyCaseCategories(metaParameter);
        category = metaParameter.Cases.First().Values.DataCategory;
      }

      ParameterFunction pf = GetParameterFunctionEnum(category);

      return pf;
    }

    /// <summary>
    /// Conditional("DEBUG") removes calls to this method from builds without DEBUG, so mismatched
    /// case categories are checked only in debug builds, where they throw.
    /// </summary>
    [Conditional("DEBUG")]
    private static void VerifyCaseCategories(IMetaParameter metaParameter)
    {
      bool allEqual = metaParameter.Cases.AllEqual(c => c.Values.DataCategory);
      if (!allEqual)
      {
        throw new Exception("DataCategory is not same in all conditions!");
      }
    }

    /// <summary>
    /// Unknown or empty categories fall back to Setting, whereas the parameter type mapping throws
    /// on unknown words.
    /// </summary>
    protected static ParameterFunction GetParameterFunctionEnum(string category)
    {
      ParameterFunction pf = ParameterFunction.Setting;
      if (string.IsNullOrEmpty(category))
      {
        return pf;
      }
      switch (category)
      {
        case "settingGroup": pf = ParameterFunction.SettingGroup;
          break;
        case "setting": pf = ParameterFunction.Setting;
          break;
        case "IOData": pf = ParameterFunction.Io;
          break;
        case "recorded": pf = ParameterFunction.FaultData;
          break;
        case "configuration": pf = ParameterFunction.Configuration;
          break;
        default:
          break;
      }
      return pf;
    }

    /// <summary>
    /// Always DefaultUnit; the metadata is not read.
    /// </summary>
    protected static UnitConversionType GetUnitConversion(IMetaParameter metaParameter)
    {
      return UnitConversionType.DefaultUnit;
    }

    protected static string GetSpaAddess(IMetaParameter metaParameter)
    {
      return metaParameter.Name;
    }

    /// <summary>
    /// Only a unit of exactly "ms" gives Milli. Parameters with cases, or without a format or unit,
    /// get None.
    /// </summary>
    protected static ParameterMultiplier GetParameterMultiplier(IMetaParameter metaParameter)
    {
      var multiplyer = ParameterMultiplier.None;
      if (!metaParameter.Cases.IsEmpty())
      {
        return multiplyer;
      }

      IMetaParameterValues values = metaParameter.Values;
      if (values.Format == null ||
        values.Format.Unit == null)
      {
        return multiplyer;
      }

      switch (values.Format.Unit)
      {
        case "ms": multiplyer = ParameterMultiplier.Milli;
          break;
        default:
          multiplyer = ParameterMultiplier.None;
          break;
      }
      return multiplyer;
    }

    /// <summary>
    /// Unlike IsPasswordProtected, every access entry is checked, not just the first.
    /// </summary>
    protected static bool IsLockable(IMetaParameterType metaParameter)
    {
      if (metaParameter.Accesses.IsEmpty())
      {
        return false;
      }
      // Any access value containing "Lockable" marks the parameter lockable. A null Value here
      // counts as not lockable.
      bool isLockable = metaParameter.Accesses.Any(a => a.Value != null && a.Value.Contains("Lockable"));
      return isLockable;
    }
  }
}
