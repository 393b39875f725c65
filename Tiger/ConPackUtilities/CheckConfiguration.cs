/*
 * Estimates the processor load of a device configuration and reports the outcome as tool messages.
 * Each calculation collects the non-system function block type names from the configuration data
 * server and finds the CPU entry in LoadEstimations.xml from the order code. It then sums the
 * execution times of blocks whose names start with an estimation entry's name and compares the sum
 * against a hardware limit. The v2 methods also split the load between B1 and B2 using the device
 * file's tACT FB nodes, and add system and general overheads. Overloads with an out
 * EstimationResults fill that value, which AddLoadEstimationData then writes as PROP elements into
 * the device file, so a calculation has to run before the write.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
  using DRAVEVIO.PCM.PCMInterfaces;
  using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
  using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
  using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
  using DRAVEVIO.PCM.PCMInterfaces.Communication;

  using DRAVEVIO.PCM.Utility.Exceptions;
  using DRAVEVIO.PCM.Utility.Logging;

  using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Properties;
  using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Xml;

  /// <summary>
  /// Holds no fields, so calls share no state; each calculation reloads the estimation file and
  /// queries the configuration afresh. The bool returned by the calculations is true only when an
  /// error or an over-limit warning was issued.
  /// </summary>
  public static class CheckConfiguration
  {
    /// <summary>
    /// Adds the max and the mean execution time of every block/entry match into totalTime, and the
    /// margins into totalMargin. Example: block "ABC1" matches entry "ABC" with max 10, mean 4 and
    /// margin 2, so totalTime is 14 and maxLoad is 16. With a limit of 20 that gives 70% and a
    /// pass. With a limit of 15, 14 &lt;= 15 but 16 &gt; 15, so the margin message is created and
    /// false is returned.
    /// </summary>
    public static bool CalculateAET(IPCMNavigatorStructureObject nso)
    {
      XmlDocument estimationsDocument = new XmlDocument();
      // With no resolver, loading does not fetch external DTDs or entities referenced by the file.
      estimationsDocument.XmlResolver = null;

      XmlNode cpuComponent;
      XmlNodeList componentAttributes;
      XmlAttributeCollection attributes;

      List<string> cdsFunctionBlocks = new List<string>();

      int execTime = 0;
      int meanTime = 0;
      int margin = 0;
      int totalMargin = 0;
      int totalTime = 0;
      int validation = 0;
      int maxLoad = 0;

      string filePath = GetLoadEstimations(nso);
      string cpuVersion = string.Empty;
      bool retVal = false;

      // The list keeps duplicates, so two instances of the same block type are each added to the
      // totals.
      cdsFunctionBlocks = GetConfigurationData(nso);

      if (File.Exists(filePath) == true)
      {
        estimationsDocument.Load(filePath);
        // Yields an empty string when no CPU entry matches the IED's order code; the lookup below
        // then usually finds no AFL component.
        cpuVersion = GetCPUVersion(estimationsDocument, nso);

        // The CPU id is concatenated straight into the XPath; the AFL component's children are the
        // per-block estimation entries.
        cpuComponent = estimationsDocument.SelectSingleNode("/LoadEstimations/CPU[@id='" + cpuVersion + "']/Component[@type='AFL']");

        if (cpuComponent != null)
        {
          componentAttributes = cpuComponent.ChildNodes;
          foreach (string fb in cdsFunctionBlocks)
          {
            foreach (XmlNode attribute in componentAttributes)
            {
              attributes = attribute.Attributes;
              // Case-insensitive prefix test: the block name must begin with the entry name. The
              // inner loop does not break, so a block that begins with several entry names is
              // counted once per matching entry.
              if (fb.StartsWith(attributes["name"].Value, StringComparison.InvariantCultureIgnoreCase))
              {
                execTime = Convert.ToInt32(attributes["max_execution_time"].Value);
                meanTime = Convert.ToInt32(attributes["mean_execution_time"].Value);
                margin = Convert.ToInt32(attributes["margin"].Value);
                totalMargin = totalMargin + margin;
                // The max and the mean times are both added, so totalTime is their sum over all
                // matches, not either one alone.
                totalTime = totalTime + execTime + meanTime;
              }
            }
          }
        }
        else
        {
          // An AFL component that is missing ends the check with an error and returns true before
          // any limit is read.
          new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
          retVal = true;
          return retVal;
        }
        // maxLoad is used only to choose the band below; the percentage shown uses totalTime
        // without margins.
        maxLoad = totalTime + totalMargin;
        // The limit is the "limit" attribute of the last child of the HW component for the same
        // CPU id.
        validation = Convert.ToInt32(estimationsDocument.SelectSingleNode("/LoadEstimations/CPU[@id='" + cpuVersion + "']/Component[@type='HW']").LastChild.Attributes["limit"].Value);
      }
      else
      {
        new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
        new PCMToolMessage("LoadEstimations.xml file is missing from the ConnPack installation folder.", Category.Debug);
        retVal = true;
        return retVal;
      }
      // Example: totalTime 14 and limit 20 give 14 / 20 * 100 = 70, which is rounded to the
      // nearest whole number.
      double percentage = Math.Round(((double)totalTime / validation) * 100);
      // The three bands are: time over the limit gives a warning and returns true; time within the
      // limit but time plus margin over it gives a message; time plus margin within the limit
      // passes.
      if (totalTime > validation)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoadLimit, percentage), Category.Warning, String.Empty, nso.Caption);
        retVal = true;
      }
      else if (totalTime <= validation && maxLoad > validation)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoadMargin, percentage), Category.Message, String.Empty, nso.Caption);
      }
      else if (maxLoad <= validation)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoad, percentage), Category.Result, String.Empty, nso.Caption);
        new PCMToolMessage("Configuration check passed.", Category.Debug);
      }
      return retVal;
    }

    /// <summary>
    /// Same calculation and bands as the overload above, but it also records the parts in
    /// estimationResults. The validation field is 1 for pass, 2 for within margin and 3 for over
    /// the limit, and stays 0 on the early error returns.
    /// </summary>
    public static bool CalculateAET(IPCMNavigatorStructureObject nso, out EstimationResults estimationResults)
    {
      XmlDocument estimationsDocument = new XmlDocument();
      estimationsDocument.XmlResolver = null;

      XmlNode cpuComponent;
      XmlNodeList componentAttributes;
      XmlAttributeCollection attributes;

      List<string> cdsFunctionBlocks = new List<string>();

      int execTime = 0;
      int meanTime = 0;
      int margin = 0;
      int totalMargin = 0;
      int totalTime = 0;
      // Every field is set before any return, so the out value is definitely assigned even when
      // the method exits early on an error.
      estimationResults.meanET = 0;
      estimationResults.maxET = 0;
      estimationResults.totalET = 0;
      estimationResults.margin = 0;
      estimationResults.maxLoad = 0;
      estimationResults.hwLimit = 0;
      estimationResults.validation = 0;
      estimationResults.percentage = 0;

      string filePath = GetLoadEstimations(nso);
      string cpuVersion = string.Empty;
      bool retVal = false;

      cdsFunctionBlocks = GetConfigurationData(nso);

      if (File.Exists(filePath) == true)
      {
        estimationsDocument.Load(filePath);
        cpuVersion = GetCPUVersion(estimationsDocument, nso);

        cpuComponent = estimationsDocument.SelectSingleNode("/LoadEstimations/CPU[@id='" + cpuVersion + "']/Component[@type='AFL']");

        if (cpuComponent != null)
        {
          componentAttributes = cpuComponent.ChildNodes;
          foreach (string fb in cdsFunctionBlocks)
          {
            foreach (XmlNode attribute in componentAttributes)
            {
              attributes = attribute.Attributes;
              if (fb.StartsWith(attributes["name"].Value, StringComparison.InvariantCultureIgnoreCase))
              {
                execTime = Convert.ToInt32(attributes["max_execution_time"].Value);
                meanTime = Convert.ToInt32(attributes["mean_execution_time"].Value);
                margin = Convert.ToInt32(attributes["margin"].Value);
                // Mean and max times are kept apart here; totalET later holds their combined sum,
                // the same value as totalTime.
                estimationResults.meanET = estimationResults.meanET + meanTime;
                estimationResults.maxET = estimationResults.maxET + execTime;
                totalMargin = totalMargin + margin;
                totalTime = totalTime + execTime + meanTime;
              }
            }
          }
        }
        else
        {
          new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
          retVal = true;
          return retVal;
        }

        estimationResults.totalET = totalTime;
        estimationResults.margin = totalMargin;
        estimationResults.maxLoad = totalTime + totalMargin;
        // Read from the HW component's last child, the same source the first overload uses for its
        // limit.
        estimationResults.hwLimit = Convert.ToInt32(estimationsDocument.SelectSingleNode("/LoadEstimations/CPU[@id='" + cpuVersion + "']/Component[@type='HW']").LastChild.Attributes["limit"].Value);
      }
      else
      {
        new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
        new PCMToolMessage("LoadEstimations.xml file is missing from the ConnPack installation folder.", Category.Debug);
        retVal = true;
        return retVal;
      }
      // The percentage is stored with the results so that AddLoadEstimationData can write it back
      // as the Percentage PROP.
      double percentage = Math.Round(((double)totalTime / estimationResults.hwLimit) * 100);
      estimationResults.percentage = percentage;
      if (totalTime > estimationResults.hwLimit)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoadLimit, percentage), Category.Warning, String.Empty, nso.Caption);
        // The validation codes are written unchanged into the device file's Validation PROP.
        estimationResults.validation = 3;
        retVal = true;
      }
      else if (totalTime <= estimationResults.hwLimit && estimationResults.maxLoad > estimationResults.hwLimit)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoadMargin, percentage), Category.Message, String.Empty, nso.Caption);
        estimationResults.validation = 2;
      }
      else if (estimationResults.maxLoad <= estimationResults.hwLimit)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoad, percentage), Category.Result, String.Empty, nso.Caption);
        new PCMToolMessage("Configuration check passed.", Category.Debug);
        estimationResults.validation = 1;
      }
      return retVal;
    }

    /// <summary>
    /// Counts only blocks that also appear as a tACT FB in the device file, and uses only max
    /// execution times. Their times and margins go to B1, B2 or both, taken from the FB's EGD
    /// attribute. The busier of B1 and B2 is kept, then system measurements, setting-group-change
    /// time and safety time are added. Example: B1 40, B2 30, system 15, sgc 3 and safety 2 give
    /// 60. A limit of 60 yields the margin message at 100%, while a limit of 57 (59.85 at 105%)
    /// yields a warning.
    /// </summary>
    public static bool CalculateAET_v2(IPCMNavigatorStructureObject nso)
    {
      XmlDocument estimationsDocument = new XmlDocument();
      estimationsDocument.XmlResolver = null;

      XmlNode cpuComponent;
      XmlNodeList generalComponentAttributes, systemComponetAttributes, applicationComponentAttributes;
      // Reads the FB entries of the device file's tACT private section; XMLHandler resolves the
      // local and tACT prefixes.
      XmlNodeList actNodes = XMLHandler.GetXPathNodes(ConPackUtilities.GetADFilePath(nso), @"/local:SCL/local:IED/local:Private[@type = 'tACT']/tACT:FB");
      List<string> cdsFunctionBlocks = new List<string>();

      int actb1Time = 0, actb2Time = 0;
      int actb1Margin = 0, actb2Margin = 0, maxMargin = 0;
      int totalTime = 0;
      int applmeasurements = 0;
      int validation = 0;
      int maxLoad = 0;
      int sgcTime = 0, safetyTime = 0;

      string filePath = GetLoadEstimations(nso);
      string cpuVersion = string.Empty;
      bool retVal = false;

      cdsFunctionBlocks = GetConfigurationData(nso);

      if (File.Exists(filePath) == true)
      {
        estimationsDocument.Load(filePath);
        cpuVersion = GetCPUVersion(estimationsDocument, nso);

        cpuComponent = estimationsDocument.SelectSingleNode("/LoadEstimations/CPU[@id='" + cpuVersion + "']/Component[@type='AFL']");

        if (cpuComponent != null)
        {
          applicationComponentAttributes = cpuComponent.ChildNodes;
          foreach (string fb in cdsFunctionBlocks)
          {
            foreach (XmlNode attribute in applicationComponentAttributes)
            {
              if (fb.StartsWith(attribute.Attributes["name"].Value, StringComparison.InvariantCultureIgnoreCase))
              {
                // The break after the first FB whose FD matches means each block/entry pair is
                // charged once, even when several FB nodes share that FD.
                foreach (XmlNode act in actNodes)
                {
                  if (act.Attributes["FD"] != null)
                  {
                    // Unlike the prefix test on the estimation entry, this needs the whole block
                    // name to equal FD, ignoring case.
                    if (string.Compare(fb, act.Attributes["FD"].Value, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                      if (act.Attributes["EGD"].Value == "B1")
                      {
                        actb1Time = actb1Time + Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
                        actb1Margin = actb1Margin + Convert.ToInt32(attribute.Attributes["margin"].Value);
                      }
                      else if (act.Attributes["EGD"].Value == "B2")
                      {
                        actb2Time = actb2Time + Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
                        actb2Margin = actb2Margin + Convert.ToInt32(attribute.Attributes["margin"].Value);
                      }
                      else
                      {
                        actb1Time = actb1Time + Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
                        actb1Margin = actb1Margin + Convert.ToInt32(attribute.Attributes["margin"].Value);
                        actb2Time = actb2Time + Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
                        actb2Margin = actb2Margin + Convert.ToInt32(attribute.Attributes["margin"].Value);
                      }
                      break;
                    }
                  }
                }
              }
            }
          }
          // On a tie the B2 branch is taken, so equal times use B2's margin.
          if (actb1Time > actb2Time)
          {
            maxMargin = actb1Margin;
            totalTime = actb1Time;
          }
          else
          {
            maxMargin = actb2Margin;
            totalTime = actb2Time;
          }
        }
        else
        {
          new PCMToolMessage("AFL node is missing from LoadEstimations.xml.", Category.Debug);
          new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
          retVal = true;
          return retVal;
        }

        cpuComponent = estimationsDocument.SelectSingleNode("/LoadEstimations/CPU[@id='" + cpuVersion + "']/Component[@type='Configurations']");

        if (cpuComponent != null)
        {
          systemComponetAttributes = cpuComponent.ChildNodes;
          foreach (XmlNode attribute in systemComponetAttributes)
          {
            // Compares the three characters starting at index 1 of "conf" and of the order code.
            // For example, "XABCY" and "ZABC9" both give "ABC" and match. Each string needs at
            // least four characters, or Substring throws ArgumentOutOfRangeException.
            if (string.Compare(attribute.Attributes["conf"].Value.Substring(1, 3), ((string)nso.Dso.GetPropertyValue("OrderCode")).Substring(1, 3), StringComparison.InvariantCultureIgnoreCase) == 0)
            {
              applmeasurements = Convert.ToInt32(attribute.Attributes["system_measurements"].Value);
              totalTime = totalTime + applmeasurements;
              validation = Convert.ToInt32(attribute.Attributes["hw_limit"].Value);
              // The first matching configuration wins. If none matches, validation stays 0, no
              // system time is added, and the 105% test below is then met by any total.
              break;
            }
          }
        }
        else
        {
          new PCMToolMessage("System measurements node is missing from LoadEstimations.xml.", Category.Debug);
          new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
          retVal = true;
          return retVal;
        }

        cpuComponent = estimationsDocument.SelectSingleNode("/LoadEstimations/CPU[@id='" + cpuVersion + "']/Component[@type='General']");

        if (cpuComponent != null)
        {
          generalComponentAttributes = cpuComponent.ChildNodes;
          foreach (XmlNode attribute in generalComponentAttributes)
          {
            // Entries with other names are ignored, and a missing entry leaves its time at 0; a
            // repeated name keeps its last value.
            if (attribute.Attributes["name"].Value == "Setting_group_change")
            {
              sgcTime = Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
            }
            else if (attribute.Attributes["name"].Value == "Safety_margin")
            {
              safetyTime = Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
            }
          }
        }
        else
        {
          new PCMToolMessage("General node is missing from LoadEstimations.xml.", Category.Debug);
          new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
          retVal = true;
          return retVal;
        }

        // The general overheads are added after the B1/B2 choice, so they count once and not once
        // for each side.
        totalTime = totalTime + sgcTime + safetyTime;
        maxLoad = totalTime + maxMargin;
      }
      else
      {
        new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
        new PCMToolMessage("LoadEstimations.xml file is missing from the ConnPack installation folder.", Category.Debug);
        retVal = true;
        return retVal;
      }
      double percentage = Math.Round(((double)totalTime / validation) * 100);
      // Warning only from 105% of the limit: with a limit of 100, a total of 104 gives the margin
      // message and a total of 105 gives the warning.
      if (totalTime >= validation * 1.05)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoadLimit, percentage), Category.Warning, String.Empty, nso.Caption);
        retVal = true;
      }
      else if (totalTime >= validation)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoadMargin, percentage), Category.Message, String.Empty, nso.Caption);
      }
      else if (totalTime < validation)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoad, percentage), Category.Result, String.Empty, nso.Caption);
        new PCMToolMessage("Configuration check passed.", Category.Debug);
      }
      return retVal;
    }

    /// <summary>
    /// Same calculation and bands as the v2 overload above. It fills totalET, margin, maxLoad,
    /// hwLimit, percentage and validation; meanET and maxET keep the zero set at the start.
    /// </summary>
    public static bool CalculateAET_v2(IPCMNavigatorStructureObject nso, out EstimationResults estimationResults)
    {
      XmlDocument estimationsDocument = new XmlDocument();
      estimationsDocument.XmlResolver = null;

      XmlNode cpuComponent;
      XmlNodeList generalComponentAttributes, systemComponetAttributes, applicationComponentAttributes;
      // FB nodes are read before the estimation file is checked, so the device file is parsed even
      // when the estimation file is missing.
      XmlNodeList actNodes = XMLHandler.GetXPathNodes(ConPackUtilities.GetADFilePath(nso), @"/local:SCL/local:IED/local:Private[@type = 'tACT']/tACT:FB");
      List<string> cdsFunctionBlocks = new List<string>();

      estimationResults.meanET = 0;
      estimationResults.maxET = 0;
      estimationResults.totalET = 0;
      estimationResults.margin = 0;
      estimationResults.maxLoad = 0;
      estimationResults.hwLimit = 0;
      estimationResults.validation = 0;
      estimationResults.percentage = 0;
      int actb1Time = 0, actb2Time = 0;
      int actb1Margin = 0, actb2Margin = 0, maxMargin = 0;
      int totalTime = 0;
      int sgcTime = 0, safetyTime = 0;

      string filePath = GetLoadEstimations(nso);
      string cpuVersion = string.Empty;
      bool retVal = false;

      cdsFunctionBlocks = GetConfigurationData(nso);

      if (File.Exists(filePath) == true)
      {
        estimationsDocument.Load(filePath);
        cpuVersion = GetCPUVersion(estimationsDocument, nso);

        cpuComponent = estimationsDocument.SelectSingleNode("/LoadEstimations/CPU[@id='" + cpuVersion + "']/Component[@type='AFL']");

        if (cpuComponent != null)
        {
          applicationComponentAttributes = cpuComponent.ChildNodes;
          foreach (string fb in cdsFunctionBlocks)
          {
            foreach (XmlNode attribute in applicationComponentAttributes)
            {
              if (fb.StartsWith(attribute.Attributes["name"].Value, StringComparison.InvariantCultureIgnoreCase))
              {
                foreach (XmlNode act in actNodes)
                {
                  if (act.Attributes["FD"] != null)
                  {
                    if (string.Compare(fb, act.Attributes["FD"].Value, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                      if (act.Attributes["EGD"].Value == "B1")
                      {
                        actb1Time = actb1Time + Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
                        actb1Margin = actb1Margin + Convert.ToInt32(attribute.Attributes["margin"].Value);
                      }
                      else if (act.Attributes["EGD"].Value == "B2")
                      {
                        actb2Time = actb2Time + Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
                        actb2Margin = actb2Margin + Convert.ToInt32(attribute.Attributes["margin"].Value);
                      }
                      else
                      {
                        actb1Time = actb1Time + Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
                        actb1Margin = actb1Margin + Convert.ToInt32(attribute.Attributes["margin"].Value);
                        actb2Time = actb2Time + Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
                        actb2Margin = actb2Margin + Convert.ToInt32(attribute.Attributes["margin"].Value);
                      }
                      // Stops at the first FB with a matching FD so duplicate FB nodes do not
                      // double the load.
                      break;
                    }
                  }
                }
              }
            }
          }
          // The margin follows the side with the larger time, not the larger margin.
          if (actb1Time > actb2Time)
          {
            maxMargin = actb1Margin;
            totalTime = actb1Time;
          }
          else
          {
            maxMargin = actb2Margin;
            totalTime = actb2Time;
          }
        }
        else
        {
          new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
          retVal = true;
          return retVal;
        }

        cpuComponent = estimationsDocument.SelectSingleNode("/LoadEstimations/CPU[@id='" + cpuVersion + "']/Component[@type='Configurations']");

        if (cpuComponent != null)
        {
          systemComponetAttributes = cpuComponent.ChildNodes;
          foreach (XmlNode attribute in systemComponetAttributes)
          {
            if (string.Compare(attribute.Attributes["conf"].Value.Substring(1, 3), ((string)nso.Dso.GetPropertyValue("OrderCode")).Substring(1, 3), StringComparison.InvariantCultureIgnoreCase) == 0)
            {
              totalTime = totalTime + Convert.ToInt32(attribute.Attributes["system_measurements"].Value);
              // hwLimit comes from the matching configuration entry, not from the HW component
              // used by the first two methods.
              estimationResults.hwLimit = Convert.ToInt32(attribute.Attributes["hw_limit"].Value);
              break;
            }
          }
        }
        else
        {
          new PCMToolMessage("System measurements node is missing from LoadEstimations.xml.", Category.Debug);
          new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
          retVal = true;
          return retVal;
        }

        cpuComponent = estimationsDocument.SelectSingleNode("/LoadEstimations/CPU[@id='" + cpuVersion + "']/Component[@type='General']");

        if (cpuComponent != null)
        {
          generalComponentAttributes = cpuComponent.ChildNodes;
          foreach (XmlNode attribute in generalComponentAttributes)
          {
            if (attribute.Attributes["name"].Value == "Setting_group_change")
            {
              sgcTime = Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
            }
            else if (attribute.Attributes["name"].Value == "Safety_margin")
            {
              safetyTime = Convert.ToInt32(attribute.Attributes["max_execution_time"].Value);
            }
          }
        }
        else
        {
          new PCMToolMessage("General node is missing from LoadEstimations.xml.", Category.Debug);
          new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
          retVal = true;
          return retVal;
        }

        totalTime = totalTime + sgcTime + safetyTime;
        // totalET includes system measurements and the general overheads; margin is only the
        // margin of the chosen B1 or B2 side.
        estimationResults.totalET = totalTime;
        estimationResults.maxLoad = totalTime + maxMargin;
        estimationResults.margin = maxMargin;

      }
      else
      {
        new PCMToolMessage(Resources.LoadEstimateError, Category.Error);
        new PCMToolMessage("LoadEstimations.xml file is missing from the ConnPack installation folder.", Category.Debug);
        retVal = true;
        return retVal;
      }
      // A limit of 0, left when no configuration matched, makes this division give infinity or NaN
      // rather than throw, because the operands are doubles.
      double percentage = Math.Round(((double)totalTime / estimationResults.hwLimit) * 100);
      estimationResults.percentage = percentage;
      // The codes match the first overload's: 3 at 105% of the limit or more, 2 from 100% up to
      // 105%, and 1 below 100%.
      if (totalTime >= estimationResults.hwLimit * 1.05)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoadLimit, percentage), Category.Warning, String.Empty, nso.Caption);
        estimationResults.validation = 3;
        retVal = true;
      }
      else if (totalTime >= estimationResults.hwLimit)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoadMargin, percentage), Category.Message, String.Empty, nso.Caption);
        estimationResults.validation = 2;
      }
      else if (totalTime < estimationResults.hwLimit)
      {
        new PCMToolMessage(string.Format(Resources.ConfLoad, percentage), Category.Result, String.Empty, nso.Caption);
        new PCMToolMessage("Configuration check passed.", Category.Debug);
        estimationResults.validation = 1;
      }
      return retVal;
    }

    /// <summary>
    /// Checks if the given order number is supported for calculation
    /// </summary>
    public static bool IsSupported(IPCMNavigatorStructureObject nso)
    {
      // The key is the first two characters of the order code plus the two characters at
      // VER_INFO_LOC. For example, "AB" with "CD" at that offset gives "ABCD".
      string baseType = ((string)nso.Dso.GetPropertyValue("OrderCode")).Substring(0, 2);
      string pfunType = ((string)nso.Dso.GetPropertyValue("OrderCode")).Substring(ConPackUtilities.VER_INFO_LOC, 2);
      string orderCodeWithoutLangPkg = baseType + pfunType;

      // A four-character key equal to any of these entries, ignoring case, makes the method return
      // false; every other key returns true.
      List<string> notSupported = new List<string>() {
        "HBXA",
        "HBXB",
        "HBXC",
        "HBXD",
        "HB1D",
        "HB1E",
        "HBXE",
        "HBXF",
        "KBXA",
        "KBXB",
        "KBXC",
        "KBXD",
        "KB1D",
        "KB1E",
        "KBXE",
        "KBXF",
        "LBXA",
        "LBXB",
        "LBXC",
        "LBXD",
        "LB1D",
        "LB1E",
        "LBXE",
        "LBXF",
        "HAXE",
        "1AXE",
        "HA2E",
        "1A2E"
      };

      foreach (string type in notSupported)
      {
        // Uses current-culture comparison, unlike the invariant comparisons in the calculations.
        if (string.Compare(orderCodeWithoutLangPkg, type, StringComparison.CurrentCultureIgnoreCase) == 0)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Builds the first two order-code characters plus the version from GetOrderCodeVersion and
    /// scans the children of /LoadEstimations for the first whose second attribute contains that
    /// text. It returns that node's first attribute. Example: "AB" plus "12" gives "AB12", which
    /// matches a node whose second attribute is "AB12,CD34". Attributes are read by position, so
    /// their order in the file matters.
    /// </summary>
    private static string GetCPUVersion(XmlDocument estimationsDocument, IPCMNavigatorStructureObject nso)
    {
      XmlNodeList documentNodes;
      string versionString = string.Empty;
      string baseType = ((string)nso.Dso.GetPropertyValue("OrderCode")).Substring(0, 2);
      string appType = ConPackUtilities.GetOrderCodeVersion(nso);
      string orderCodeApplPkg = baseType + appType;

      documentNodes = estimationsDocument.SelectSingleNode("/LoadEstimations").ChildNodes;
      foreach (XmlNode node in documentNodes)
      {
        // This is a substring test, so a key can match anywhere inside a longer list of codes.
        if (node.Attributes[1].Value.Contains(orderCodeApplPkg))
        {
          versionString = node.Attributes[0].Value;
          break;
        }
      }

      // No exception is raised on a miss; the empty result goes back to the caller, and only a
      // debug message records it.
      if (String.IsNullOrEmpty(versionString))
      {
        new PCMToolMessage("Could not match the CPU version of the IED with the file.", Category.Debug);
      }

      return versionString;
    }

    private static string GetLoadEstimations(IPCMNavigatorStructureObject nso)
    {
      string path = string.Empty;

      // The folder of the assembly that defines the runtime type of nso.PCMObjectType; this method
      // does not check that the file exists, the callers do.
      path = Path.GetDirectoryName(Assembly.GetAssembly(nso.PCMObjectType.GetType()).Location);
      // When that assembly's parent folder is PCMFrame, the file is taken from two levels up
      // instead; otherwise from the assembly folder itself.
      if (string.Compare(Directory.GetParent(path).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
      {
        path = Path.Combine(Directory.GetParent(path).Parent.FullName, "LoadEstimations.xml");
      }
      else
      {
        path = Path.Combine(path, "LoadEstimations.xml");
      }

      return path;
    }

    /// <summary>
    /// Gets the configuration data server through the kernel's service lookup and takes the root
    /// IED of nso. For each application in order it appends the InternalTypeName of every function
    /// whose type descriptor is not a system function. Duplicates and order are kept, so the
    /// calculations count each instance.
    /// </summary>
    private static List<string> GetConfigurationData(IPCMNavigatorStructureObject nso)
    {
      IPCMConfigurationDataServer cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
      List<string> cdsFunctionBlocks = new List<string>();
      var ied = cds.GetRootIEDObject(nso);
      ied.Applications.ForEach(application => cdsFunctionBlocks.AddRange(ied.GetFunctions(application).Where(functionBlock => !functionBlock.GetTypeDescriptor().IsSystemFunction).Select(functionBlock => (functionBlock.GetTypeDescriptor().InternalTypeName))));

      return cdsFunctionBlocks;
    }

    /// <summary>
    /// Writes the estimation results into the tACT private section of the IED whose type equals
    /// PCMObjectType.Name in the given device file. When no CONFIG exists, it creates one with
    /// eight PROP Name/Value children. Otherwise it updates the Value of the existing PROPs by
    /// Name, leaving unknown names untouched and adding none that are missing. The file is saved
    /// back to the same path in both branches.
    /// </summary>
    public static void AddLoadEstimationData(IPCMNavigatorStructureObject nso, string deviceFile, EstimationResults estimationResults)
    {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.XmlResolver = null;
      XmlNode privateNode, configNode;

      string privateXpath = "/default:SCL/default:IED[@type='" + nso.PCMObjectType.Name + "']/default:Private[@type='tACT']";
      xmlDoc.Load(deviceFile);

      XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
      // Binds the "default" prefix to the SCL namespace so the unprefixed SCL elements can be
      // matched in the XPath.
      nsmgr.AddNamespace("default", @"http://www.iec.ch/61850/2003/SCL");
      nsmgr.AddNamespace("tACT", @"tACT.dravevio.com");

      privateNode = xmlDoc.SelectSingleNode(privateXpath, nsmgr);

      configNode = xmlDoc.SelectSingleNode(privateXpath + "/tACT:CONFIG", nsmgr);

      if (configNode == null)
      {
        // CONFIG takes the prefix and namespace of the private node's first child, so it lands in
        // the same namespace as the existing FB entries; the private node must therefore already
        // have a child.
        XmlElement child = xmlDoc.CreateElement(privateNode.FirstChild.Prefix, "CONFIG", privateNode.FirstChild.NamespaceURI);

        // AppendChild returns the same element, so after these two lines privateNode refers to the
        // new CONFIG and the PROPs are added beneath it.
        privateNode = privateNode.AppendChild(child);
        privateNode = child;

        XmlElement grandChild = xmlDoc.CreateElement(privateNode.Prefix, "PROP", privateNode.NamespaceURI);
        grandChild.SetAttribute("Name", "MeanET");
        grandChild.SetAttribute("Value", estimationResults.meanET.ToString());

        privateNode.AppendChild(grandChild);

        XmlElement grandChild2 = xmlDoc.CreateElement(privateNode.Prefix, "PROP", privateNode.NamespaceURI);
        grandChild2.SetAttribute("Name", "MaxET");
        grandChild2.SetAttribute("Value", estimationResults.maxET.ToString());

        privateNode.AppendChild(grandChild2);

        XmlElement grandChild3 = xmlDoc.CreateElement(privateNode.Prefix, "PROP", privateNode.NamespaceURI);
        grandChild3.SetAttribute("Name", "TotalET");
        grandChild3.SetAttribute("Value", estimationResults.totalET.ToString());

        privateNode.AppendChild(grandChild3);

        XmlElement grandChild4 = xmlDoc.CreateElement(privateNode.Prefix, "PROP", privateNode.NamespaceURI);
        grandChild4.SetAttribute("Name", "Margin");
        grandChild4.SetAttribute("Value", estimationResults.margin.ToString());

        privateNode.AppendChild(grandChild4);

        XmlElement grandChild5 = xmlDoc.CreateElement(privateNode.Prefix, "PROP", privateNode.NamespaceURI);
        grandChild5.SetAttribute("Name", "MaxLoad");
        grandChild5.SetAttribute("Value", estimationResults.maxLoad.ToString());

        privateNode.AppendChild(grandChild5);

        XmlElement grandChild6 = xmlDoc.CreateElement(privateNode.Prefix, "PROP", privateNode.NamespaceURI);
        grandChild6.SetAttribute("Name", "Limit");
        grandChild6.SetAttribute("Value", estimationResults.hwLimit.ToString());

        privateNode.AppendChild(grandChild6);

        XmlElement grandChild7 = xmlDoc.CreateElement(privateNode.Prefix, "PROP", privateNode.NamespaceURI);
        grandChild7.SetAttribute("Name", "Percentage");
        // The double is formatted with the current culture, so a fractional value's decimal
        // separator depends on the machine's settings.
        grandChild7.SetAttribute("Value", estimationResults.percentage.ToString());

        privateNode.AppendChild(grandChild7);

        XmlElement grandChild8 = xmlDoc.CreateElement(privateNode.Prefix, "PROP", privateNode.NamespaceURI);
        grandChild8.SetAttribute("Name", "Validation");
        grandChild8.SetAttribute("Value", estimationResults.validation.ToString());

        privateNode.AppendChild(grandChild8);

        xmlDoc.Save(deviceFile);
      }
      else
      {
        // Matches PROPs by their Name attribute; each child needs Name and Value attributes.
        foreach (XmlNode node in configNode.ChildNodes)
        {
          if (node.Attributes["Name"].Value == "MeanET")
          {
            node.Attributes["Value"].Value = estimationResults.meanET.ToString();
          }
          else if (node.Attributes["Name"].Value == "MaxET")
          {
            node.Attributes["Value"].Value = estimationResults.maxET.ToString();
          }
          else if (node.Attributes["Name"].Value == "TotalET")
          {
            node.Attributes["Value"].Value = estimationResults.totalET.ToString();
          }
          else if (node.Attributes["Name"].Value == "Margin")
          {
            node.Attributes["Value"].Value = estimationResults.margin.ToString();
          }
          else if (node.Attributes["Name"].Value == "MaxLoad")
          {
            node.Attributes["Value"].Value = estimationResults.maxLoad.ToString();
          }
          else if (node.Attributes["Name"].Value == "Limit")
          {
            node.Attributes["Value"].Value = estimationResults.hwLimit.ToString();
          }
          else if (node.Attributes["Name"].Value == "Percentage")
          {
            node.Attributes["Value"].Value = estimationResults.percentage.ToString();
          }
          else if (node.Attributes["Name"].Value == "Validation")
          {
            node.Attributes["Value"].Value = estimationResults.validation.ToString();
          }
        }
        xmlDoc.Save(deviceFile);
      }
    }

    /// <summary>
    /// Starts from 50 and reads LD0.LLN0.HzSetE.setVal only when the device is online over IP; a
    /// first value of "2" gives 60. Any exception creates a PCMToolException with SysFreqFail and
    /// returns the frequency held at that point. EndSession runs in every case, including when the
    /// device was offline and no session began.
    /// </summary>
    private static double GetSystemFrequency(IPCMNavigatorStructureObject nso)
    {
      List<string> references = new List<string>();
      CommunicationHelper communicationHelper = new CommunicationHelper(nso);
      PCMParameterDescription[] paramResult;
      double freq = 50;
      try
      {
        references.Add("LD0.LLN0.HzSetE.setVal");

        if (communicationHelper.IsDeviceOnline(nso, CommunicationHelper.CommunicationProtocol.IP) == true)
        {
          communicationHelper.BeginSession(nso);
          paramResult = communicationHelper.ReadParameter(nso, references, 5);
          if (paramResult[0].Value.ToString().Equals("2"))
          {
            freq = 60;
          }
        }
      }
      catch (Exception)
      {
        new PCMToolException(Resources.SysFreqFail, Category.Message);
      }
      finally
      {
        communicationHelper.EndSession();
      }

      return freq;
    }
  }
}
