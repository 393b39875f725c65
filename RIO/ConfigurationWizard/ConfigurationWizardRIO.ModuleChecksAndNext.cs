/*
 * Validates an IED's hardware composition against sensor-module, point and channel limits, reads
 * one identification parameter over a communication session, and drives the wizard's Next
 * navigation. CheckModulesInIED loads the composition XML, downloading it when the given path does
 * not exist, and derives the IED version from the order code. It then calls
 * CheckSensorModulesInLimitInIED, GetPointsCount and GetChannelCount, which sum per-module values
 * from a product-type file located relative to an assembly. wizardControl_NextClick advances
 * SelectedIndex by per-page offsets from the online or offline offset arrays and pushes each left
 * index onto backIndex. It records the first order code in the InitOrderCode property through
 * SetOldOrderCodeProperty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using Microsoft.Win32;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IDisposable, IProgressReportingDispatcher
    {
        /// <summary>
        /// To get the values of Points/Channel count to check with the maximum point support of CPM 
        /// </summary>
        public bool CheckModulesInIED(IPCMNavigatorStructureObject nso, string tempFileLocation)
        {
            int pointsCount = 0;
            int channelCount = 0;
            XmlDocument xDoc = null;
            string contextPath = string.Empty;
            string filePath = string.Empty;
            bool isModuleinIED = false;
            string slotOne = string.Empty;
            Version IEDversion = new Version(1, 0);
            try
            {
                // When the given path does not exist, the composition file is downloaded and
                // tempFileLocation is replaced through the out parameter, so later loads read the
                // downloaded copy.
                if (!File.Exists(tempFileLocation))
                {
                    conpackUtilities.DownloadHWComposFile(nso, out tempFileLocation);
                }
                xDoc = new XmlDocument();
                xDoc.PreserveWhitespace = false;
                xDoc.Load(tempFileLocation);

                // Reads the Position entry with id -2, which decides which limit set applies
                // below. If the node is absent, hwn is null, the property access throws, and the
                // catch returns false.
                XmlNode hwn = xDoc.SelectSingleNode("/IED/HWComposition/Position[@id='" + "-2" + "']");
                slotOne = hwn.InnerText;

                // A five-character entry is cut to its first three characters, so it can be
                // compared with EMPTY_COMPOSITION_STRING below. Entries of any other length are
                // compared unchanged.
                if (slotOne.Length == 5)
                {
                    slotOne = slotOne.Substring(0, 3);
                }

                string IEDOrdercode = conpackUtilities.GetOrderCodeFrmHWCompos(nso);
                // The version comes from the order code. A string that Version.Parse cannot read
                // throws into the catch, and the method returns false.
                IEDversion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(IEDOrdercode));

                if (!File.Exists(tempFileLocation))
                {
                    conpackUtilities.DownloadHWComposFile(nso, out tempFileLocation);
                }

                // Only IEDs below version 1.6 get the sensor-module count check. From 1.6 on that
                // check is treated as passed, and the point and channel checks still run.
                if (IEDversion < new Version(1, 6))
                {
                    isModuleinIED = CheckSensorModulesInLimitInIED(tempFileLocation);
                }
                else
                {
                    isModuleinIED = true;
                }

                if (isModuleinIED)
                {
                    // An empty position -2 selects the SINGLE_PSM_LIMITED_* limits. Any other
                    // content selects MAX_POINTS and the fixed 40-channel limit.
                    if (string.Compare(slotOne, EMPTY_COMPOSITION_STRING, System.StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Below version 1.2 the single-supply case is judged by channel count, and
                        // from 1.2 on by point count. For example, version 1.1 goes to
                        // GetChannelCount, and 1.2 goes to GetPointsCount.
                        if (IEDversion < new Version(1, 2))
                        {
                            channelCount = GetChannelCount(nso, xDoc);
                            // A zero count is reported as "no modules". The helpers also return 0
                            // when the product-type file is missing or any error occurs, so those
                            // cases produce the same message.
                            if (channelCount != 0)
                            {
                                // The limit is exclusive of equality: a count equal to
                                // SINGLE_PSM_LIMITED_CHANNELS passes, and one more fails.
                                if (channelCount > SINGLE_PSM_LIMITED_CHANNELS)
                                {
                                    isModuleinIED = false;
                                    new PCMToolMessage(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("channelLimitExceededForSinglePowerSupply"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                    MessageBox.Show(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("channelLimitExceededForSinglePowerSupply"), string.Format(resourceManager.GetString("wizardControl.Title"), ((nso.Dso.GetPropertyValue("Caption").ToString()))), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                    isModuleinIED = true;
                            }
                            else
                            {
                                isModuleinIED = false;
                                new PCMToolMessage(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("noModules"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                MessageBox.Show(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("noModules"), string.Format(resourceManager.GetString("wizardControl.Title"), ((nso.Dso.GetPropertyValue("Caption").ToString()))), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else
                        {
                            pointsCount = GetPointsCount(nso, xDoc);
                            if (pointsCount != 0)
                            {
                                // As with channels, a point count equal to
                                // SINGLE_PSM_LIMITED_POINT passes, and anything above it fails.
                                if (pointsCount > SINGLE_PSM_LIMITED_POINT)
                                {
                                    isModuleinIED = false;
                                    new PCMToolMessage(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("powerLoadSupportedBySinglePowerSupply"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                    MessageBox.Show(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("powerLoadSupportedBySinglePowerSupply"), string.Format(resourceManager.GetString("wizardControl.Title"), ((nso.Dso.GetPropertyValue("Caption").ToString()))), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                    isModuleinIED = true;
                            }
                            else
                            {
                                isModuleinIED = false;
                                new PCMToolMessage(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("noModules"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                MessageBox.Show(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("noModules"), string.Format(resourceManager.GetString("wizardControl.Title"), ((nso.Dso.GetPropertyValue("Caption").ToString()))), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                    else
                    {
                        // With position -2 filled, versions 1.2 and later must first pass the
                        // MAX_POINTS check. Older versions skip straight to the channel check,
                        // with isModuleinIED set true.
                        if (IEDversion >= new Version(1, 2))
                        {
                            pointsCount = GetPointsCount(nso, xDoc);
                            if (pointsCount != 0)
                            {
                                if (pointsCount > MAX_POINTS)
                                {
                                    isModuleinIED = false;
                                    new PCMToolMessage(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("powerLoadSupportedByBothPowerSupplies"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                    MessageBox.Show(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("powerLoadSupportedByBothPowerSupplies"), string.Format(resourceManager.GetString("wizardControl.Title"), ((nso.Dso.GetPropertyValue("Caption").ToString()))), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                    isModuleinIED = true;
                            }
                            else
                            {
                                isModuleinIED = false;
                                new PCMToolMessage(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("noModules"), DRAVEVIO.PCM.Utility.Logging.Category.Exception);
                                MessageBox.Show(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("noModules"), string.Format(resourceManager.GetString("wizardControl.Title"), ((nso.Dso.GetPropertyValue("Caption").ToString()))), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else
                        {
                            isModuleinIED = true;
                        }
                        // The channel check runs only when the point check passed, so one failing
                        // composition shows at most one message box.
                        if (isModuleinIED)
                        {
                            channelCount = GetChannelCount(nso, xDoc);
                            if (channelCount != 0)
                            {
                                // Here the channel limit is the fixed literal 40. For example, 40
                                // channels pass and 41 fail with the morethan40Channels message.
                                if (channelCount > 40)
                                {
                                    isModuleinIED = false;
                                    new PCMToolMessage(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("morethan40Channels"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                    MessageBox.Show(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("morethan40Channels"), string.Format(resourceManager.GetString("wizardControl.Title"), ((nso.Dso.GetPropertyValue("Caption").ToString()))), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                    isModuleinIED = true;
                            }
                            else
                            {
                                isModuleinIED = false;
                                new PCMToolMessage(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("noModules"), DRAVEVIO.PCM.Utility.Logging.Category.Exception);
                                MessageBox.Show(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("noModules"), string.Format(resourceManager.GetString("wizardControl.Title"), ((nso.Dso.GetPropertyValue("Caption").ToString()))), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
                else
                {
                    // Reached only when the sensor-module check failed for a pre-1.6 IED.
                    // isModuleinIED is already false here.
                    new PCMToolMessage(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("maxSensorModuleSupport"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                    MessageBox.Show(resourceManager.GetString("invalidComposInIED") + resourceManager.GetString("maxSensorModuleSupport"), string.Format(resourceManager.GetString("wizardControl.Title"), ((nso.Dso.GetPropertyValue("Caption").ToString()))), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            catch (Exception ex)
            {
                // Any exception during loading, parsing or counting rejects the composition. It is
                // only logged, and no message box is shown.
                isModuleinIED = false;
                new PCMToolMessage("CheckModulesInIED:" + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            finally
            {
                xDoc = null;
            }
            return isModuleinIED;
        }

        /// <summary>
        /// Counts every Position element anywhere in the file whose text starts with "F", ignoring
        /// case, and passes at two or fewer. For example, entries "F..", "f.." and "A.." give 2 and
        /// pass, while three "F" entries fail. A load failure is logged and returns false.
        /// </summary>
        private bool CheckSensorModulesInLimitInIED(string hwComposFilePath)
        {
            bool withinLimit = false;
            XDocument xDoc = null;
            IEnumerable<XElement> results;

            try
            {
                xDoc = XDocument.Load(hwComposFilePath);
                results = xDoc.Descendants("Position").Where(node => node.Value.StartsWith("F", StringComparison.InvariantCultureIgnoreCase));
                if (results.Count() <= 2)
                {
                    withinLimit = true;
                }
            }
            catch (Exception ex)
            {
                withinLimit = false;
                new PCMToolMessage("GetNoOfSensorModules: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            return withinLimit;
        }
        /// <summary>
        /// Sums channel counts over positions with id above 0. It builds a table from the
        /// product-type file that maps a module character to its channel count, then looks up the
        /// first character of each non-empty composition entry. Every failure path yields 0.
        /// </summary>
        private int GetChannelCount(IPCMNavigatorStructureObject nso, XmlDocument xDoc)
        {
            int channelCount = 0;
            string dirname = String.Empty;
            String sourceDir = String.Empty;
            String sourceFolder;
            string ProductTypeCode;
            FileInfo sourceDir1;
            Hashtable htChannel = new Hashtable();
            XmlDocument srcDoc = null;
            XmlNodeList xnl;
            try
            {
                // The product-type file is found from the location of the assembly that defines
                // the parent IED's object type descriptor.
                dirname = nso.Kernel.GetObjectTypeDescriptorInstance(GetParentIEDNso(nso).PCMObjectType.Name).GetType().Assembly.Location.ToString();
                // GetParent gives the assembly's folder, and the two Parent steps climb two more
                // levels. For example, X/a/b/c/lib.dll resolves to X/a, and ProductTypeCode is
                // then combined with that as a file name.
                sourceDir = Directory.GetParent(dirname).Parent.Parent.FullName;
                ProductTypeCode = ConPackUtilitiesRIO.OrderNumber.Get_ProductType(nso);
                sourceDir1 = new FileInfo(Path.Combine(sourceDir, ProductTypeCode));
                string Version1 = conpackUtilities.GetOrderCodeFrmHWCompos(nso);

                if (!string.IsNullOrEmpty(Version1))
                {
                    // The order code is reduced to the value matched against the
                    // CommunicationModule attribute. If the order code is empty, Version1 stays
                    // empty and the query matches only an empty attribute.
                    Version1 = ConPackUtilitiesRIO.GetVersion(Version1);
                }

                if (sourceDir1.Exists)
                {
                    srcDoc = new XmlDocument();
                    srcDoc.PreserveWhitespace = false;
                    srcDoc.Load(sourceDir1.FullName);
                    xnl = ConPackUtilities.XMLHandler.GetXPathNodes(srcDoc, "/ProductTypeCode/Configurations/Configuration[@CommunicationModule='" + Version1 + "']/IOModules/IOModule");
                    foreach (XmlNode xn in xnl)
                    {
                        // Each IOModule's char maps to its channel attribute. For a duplicate
                        // char, the first occurrence wins and later ones are ignored.
                        if (!htChannel.ContainsKey(xn.Attributes["char"].Value))
                        { htChannel.Add(xn.Attributes["char"].Value, xn.Attributes["channel"].Value); }
                    }
                    xnl = ConPackUtilities.XMLHandler.GetXPathNodes(xDoc, "/IED/HWComposition");
                    foreach (XmlNode xn1 in xnl)
                    {
                        foreach (XmlNode xnc in xn1.ChildNodes)
                        {
                            // Positions with id 0 or below, including -2, are skipped, as are
                            // empty entries. A non-numeric id makes int.Parse throw, and the whole
                            // count becomes 0.
                            if (int.Parse(xnc.Attributes["id"].Value) > 0 && string.Compare(xnc.InnerText, EMPTY_COMPOSITION_STRING, System.StringComparison.InvariantCultureIgnoreCase) != 0)
                            {
                                // A character missing from the table returns null from the
                                // Hashtable, and Convert.ToInt32(null) gives 0, so unknown modules
                                // add nothing. For example, two modules with channel values 8 and
                                // 4 give 12.
                                channelCount = channelCount + Convert.ToInt32(htChannel[xnc.InnerText.Substring(0, 1)]);
                            }
                        }
                    }
                }
                else
                {
                    // A missing product-type file yields 0, which CheckModulesInIED reports as "no
                    // modules".
                    channelCount = 0;
                    new PCMToolMessage("Error getting the Channel Count in IED !", DRAVEVIO.PCM.Utility.Logging.Category.Error);
                }
            }
            catch (Exception ex)
            {
                channelCount = 0;
                new PCMToolMessage("GetChannelCount : " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                new PCMToolMessage("Error getting the Channel Count in IED !", DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            finally
            {
                srcDoc = null;
            }
            return channelCount;
        }

        /// <summary>
        /// Sums point counts the same way as GetChannelCount, except for two differences. The
        /// per-character table is taken from the IOModules that follow the OrderCode element whose
        /// Name pattern matches the IED order code. Position id 0 is counted as well.
        /// </summary>
        private int GetPointsCount(IPCMNavigatorStructureObject nso, XmlDocument xDoc)
        {
            int pointCount = 0;
            string dirname = String.Empty;
            String sourceDir = String.Empty;
            String sourceFolder;
            string ProductTypeCode;
            FileInfo sourceDir1;
            Hashtable htPoints = new Hashtable();
            XmlDocument srcDoc = null;
            XmlNodeList xnl;
            try
            {
                dirname = nso.Kernel.GetObjectTypeDescriptorInstance(GetParentIEDNso(nso).PCMObjectType.Name).GetType().Assembly.Location.ToString();
                sourceDir = Directory.GetParent(dirname).Parent.Parent.FullName;
                ProductTypeCode = ConPackUtilitiesRIO.OrderNumber.Get_ProductType(nso);
                sourceDir1 = new FileInfo(Path.Combine(sourceDir, ProductTypeCode));
                string IEDOrdercode = conpackUtilities.GetOrderCodeFrmHWCompos(nso);
                string Version1 = string.Empty;

                if (!string.IsNullOrEmpty(IEDOrdercode))
                {
                    Version1 = ConPackUtilitiesRIO.GetVersion(IEDOrdercode);
                }

                if (sourceDir1.Exists)
                {
                    srcDoc = new XmlDocument();
                    srcDoc.PreserveWhitespace = false;
                    srcDoc.Load(sourceDir1.FullName);

                    // Get the OrderCode value from the conpack OrderNumber file
                    xPath = "//ProductTypeCode/Configurations/Configuration[@CommunicationModule='" + Version1 + "']/OrderCode";
                    // Collects every OrderCode of the configuration for this communication module.
                    // The query string is kept in the xPath member, so it is left set after the
                    // call.
                    xnl = ConPackUtilities.XMLHandler.GetXPathNodes(srcDoc, xPath);

                    // Below logic is to handle the # sign occurrence in the existing order number file
                    List<Regex> listorderCodeExp = new List<Regex>();
                    string orderCodeName = "";
                    // Each Name becomes an anchored regex in which every "#" matches one optional
                    // character. For example, "AB#D" becomes ^AB.?D$, which matches "ABXD" and
                    // "ABD". Regex.Escape escapes "#", which is why the replace looks for "\\#".
                    foreach (XmlNode xn in xnl)
                    {
                        if (xn.Attributes["Name"] != null)
                        {
                            string SrcName = xn.Attributes["Name"].Value.ToString();
                            string orderCodeExp = "^" + Regex.Escape(SrcName).Replace("\\#", ".?") + "$";
                            listorderCodeExp.Add(new Regex(orderCodeExp));
                        }
                    }
                    // Patterns are tried in document order, and the first match wins. Only the IED
                    // code is upper-cased, not the Name, and a null order code throws, giving 0.
                    foreach (Regex el in listorderCodeExp)
                    {
                        if (el.IsMatch(IEDOrdercode.ToUpperInvariant()))
                        {
                            // Strips the anchors and turns ".?" back into "#" to recover the Name
                            // text for the exact-match query below.
                            orderCodeName = el.ToString().Replace("^", "").Replace(".?", "#").Replace("$", "");
                            break;
                        }
                    }
                    listorderCodeExp = null;


                    // When no pattern matched, orderCodeName is still empty, so the query looks
                    // for an empty Name. The table then stays empty and every module adds 0.
                    if (orderCodeName != null)
                    {
                        xPath = "//ProductTypeCode/Configurations/Configuration[@CommunicationModule='" + Version1
                                                                                                        + "']/OrderCode[@Name='"
                                                                                                        + orderCodeName + "']";

                        xnl = ConPackUtilities.XMLHandler.GetXPathNodes(srcDoc, xPath);

                        XmlNode sn = null;

                        foreach (XmlNode xn in xnl)
                        {
                            // Walks forward through siblings until the IOModules element. If none
                            // follows, sn becomes null, the next Name access throws, and the count
                            // is 0.
                            sn = xn.NextSibling;
                            while (!sn.Name.Equals("IOModules"))
                            {
                                sn = sn.NextSibling;
                            }
                            if (sn.Name.Equals("IOModules") && sn.HasChildNodes)
                            {
                                foreach (XmlNode xn1 in sn.ChildNodes)
                                {
                                    // Keys are module characters, and the first points value seen
                                    // for a character is kept.
                                    if (!htPoints.ContainsKey(xn1.Attributes["char"].Value))
                                        htPoints.Add(xn1.Attributes["char"].Value, xn1.Attributes["points"].Value);
                                }
                            }
                        }
                    }

                    xnl = ConPackUtilities.XMLHandler.GetXPathNodes(xDoc, "/IED/HWComposition");

                    foreach (XmlNode xn1 in xnl)
                    {
                        foreach (XmlNode xnc in xn1.ChildNodes)
                        {
                            // Unlike the channel count, id 0 is included here (>= 0), while id -2
                            // is still excluded. Unknown characters add 0 through the null-to-zero
                            // conversion.
                            if (int.Parse(xnc.Attributes["id"].Value) >= 0 && string.Compare(xnc.InnerText, EMPTY_COMPOSITION_STRING, System.StringComparison.InvariantCultureIgnoreCase) != 0)
                            {
                                pointCount = pointCount + Convert.ToInt32(htPoints[xnc.InnerText.Substring(0, 1)]);
                            }
                        }
                    }
                }
                else
                {
                    pointCount = 0;
                    // A missing product-type file yields 0, which the caller reports as "no
                    // modules".
                    new PCMToolMessage("Error getting the Channel Count in IED !", DRAVEVIO.PCM.Utility.Logging.Category.Error);
                }
            }
            catch (Exception ex)
            {
                pointCount = 0;
                new PCMToolMessage("GetPointsCount : " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                new PCMToolMessage("Error getting Point / Channel Count !", DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            finally
            {
                srcDoc = null;
            }
            return pointCount;
        }


        /// <summary>
        /// Only drops references. It does not end the communication session or unhook the job event
        /// handlers.
        /// </summary>
        void IDisposable.Dispose()
        {
            nso = null;
            communicationWizard = null;
            communicationWrapper = null;
            parentWizard = null;
        }

        /// <summary>
        /// Opens a session, registers the job handlers and starts a read of LD0.LLN0.NamPlt.d, then
        /// blocks on mre. On success actualType receives the read value. Every failure path ends
        /// the session and writes a status text to testResultLabel.
        /// </summary>
        private void ReadIdentificationParameters()
        {
            communicationWrapper = new PCMCommunicationWrapper();
            communicationWrapper.BeginSession(nso, "127.0.0.1", "ObjectTypeWizard", "xx");
            communicationWrapper.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(ParameterJobReadyEvent);
            communicationWrapper.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(ParameterStatusEvent);

            IEC61850ParameterDescription[] parameterList = new IEC61850ParameterDescription[1];
            parameterList[0] = new IEC61850ParameterDescription("LD0.LLN0.NamPlt.d", ConPackUtilitiesRIO.GetFunctionalConstraint("LD0.LLN0.NamPlt.d", false));

            // mre is reset before the job starts, so a signal left from an earlier read cannot end
            // this wait at once.
            mre.Reset();
            // Retries are raised only for this read: 20 retries at 3000 ms each is 60 s, matching
            // the WaitOne time-out. Both values drop back to 1 afterwards, whatever the result.
            communicationWrapper.RetryCount = 20;
            communicationWrapper.RetryDelay = 3000;
            communicationWrapper.StartParameterReadJob(parameterList, ParameterJobControl.SyncNoSubstitution);
            Cursor Old_Cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            // Waits at most 60000 ms. A false result means mre was not signalled in time and is
            // handled as a time-out below.
            bool b = mre.WaitOne(60000, false);
            communicationWrapper.RetryCount = 1;
            communicationWrapper.RetryDelay = 1;
            if (b == true)
            {
                // jobStatus and jobDesc are read only after mre is signalled, so the values they
                // hold at that point decide the outcome.
                switch (jobStatus)
                {
                    case ParameterJobStatus.ErrorTransmission:
                        {
                            communicationWrapper.EndSession();
                            testResultLabel.Text = communicationFailed;
                            Cursor.Current = Old_Cursor;
                            break;
                        }
                    case ParameterJobStatus.Normal:
                        try
                        {
                            // The first job result's value is trimmed and kept as actualType. A
                            // null result or an empty jobDesc throws and lands in the scan-failure
                            // path.
                            string strValue = jobDesc[0].Value.ToString().Trim();
                            actualType = strValue;
                        }

                        catch
                        {
                            // The session is ended before returning, so a failed identification
                            // scan leaves no open session.
                            communicationWrapper.EndSession();
                            testResultLabel.Text = resourceManager.GetString("iedTypeScanFail");
                            Cursor.Current = Old_Cursor;
                            return;
                        }
                        break;
                    default:
                        // Any status other than Normal or ErrorTransmission is reported the same
                        // way as a transmission error.
                        communicationWrapper.EndSession();
                        testResultLabel.Text = communicationFailed;
                        Cursor.Current = Old_Cursor;
                        break;
                } // end switch(jobStatus)
            }
            else // timeout
            {
                communicationWrapper.EndSession();
                testResultLabel.Text = timeOut;
                Cursor.Current = Old_Cursor;
            }
        }

        /// <summary>
        /// Returns true only when the IsCompositionUpdateTool property exists and holds true. A
        /// missing property gives false. A value that cannot be cast to bool is logged and also
        /// gives false.
        /// </summary>
        private bool IsFromCompositionUpdateTool()
        {
            bool retVal = false;
            try
            {
                if (nso.Dso.HasProperty("IsCompositionUpdateTool"))
                {
                    if ((bool)nso.Dso.GetPropertyValue("IsCompositionUpdateTool"))
                    {
                        retVal = true;
                    }
                    else
                    {
                        retVal = false;
                    }
                }
            }
            catch (Exception getException)
            {
                new PCMToolMessage(getException.Message.Trim(), DRAVEVIO.PCM.Utility.Logging.Category.Exception);
            }
            return retVal;
        }

        /// <summary>
        /// Handles Next by moving SelectedIndex itself, adding 1 plus the offset for the current
        /// page. It sets e.Cancel when it has moved, or when validation blocks the step.
        /// </summary>
        private void wizardControl_NextClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WizardControl senderWizardControl = (WizardControl)sender;
            bool result = true;
            int currentPage = 0;
            try
            {
                // Runs only on the order code page and only when a software communication module
                // value is selected.
                if ((!string.IsNullOrEmpty(Convert.ToString(cmbSWComMod.SelectedValue))) && (wizardControl.WizardPages[senderWizardControl.SelectedIndex] == orderCodePage))
                {
                    // The edition defaults to Edition2. If the SclVersion root property is empty,
                    // the client edition from nso is used. A value of "2003A" always forces
                    // Edition1.
                    ConPackUtilities.Utils.SclEdition.Scl61850Editions IEDScl61850Edition = ConPackUtilities.Utils.SclEdition.Scl61850Editions.Edition2;
                    string sclVersionName = conpackUtilities.GetRootPropertyValue("SclVersion", nso);
                    if (string.IsNullOrEmpty(sclVersionName))
                    {
                        IEDScl61850Edition = nso.GetSclEdition(ConPackUtilities.Utils.SclEdition.Of.Client);
                    }

                    if (sclVersionName == "2003A")
                    {
                        IEDScl61850Edition = ConPackUtilities.Utils.SclEdition.Scl61850Editions.Edition1;
                    }

                    string strSWComMod = Convert.ToString(cmbSWComMod.SelectedValue);
                    // Module values A, B, C and D are rejected together with Edition2. The user
                    // sees the failure message, Next is disabled and the step is cancelled.
                    if ((strSWComMod.Equals("A") || strSWComMod.Equals("B") || strSWComMod.Equals("C")|| strSWComMod.Equals("D")) && IEDScl61850Edition.Equals(ConPackUtilities.Utils.SclEdition.Scl61850Editions.Edition2))
                    {
                        System.Windows.Forms.MessageBox.Show(Dyn_WizardUITexts.operCancel + "\r\n\n" + Dyn_WizardUITexts.objCreatFail, Dyn_WizardUITexts.createObjCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        parentWizard.EnableNextButton = Status.No;
                        e.Cancel = true;
                        return;
                    }
                }

                UnsetWizardControlHelp();

                if (wizardControl != null && wizardControl.SelectedIndex == 2)
                {
                    // Leaving page index 2 subscribes OrderCodePage_Enter, so the handler runs
                    // when the order code page is shown.
                    orderCodePage.Enter += OrderCodePage_Enter;
                }

                try
                {
                    if (base.WizardControl.WizardPages[senderWizardControl.SelectedIndex] == EditionSelectionPage)
                    {
                        // A failed generation on the edition selection page disables Next and
                        // cancels the step.
                        if (!GenerateOnConfigurationSelection(sender, e))
                        {
                            parentWizard.EnableNextButton = Status.No;
                            e.Cancel = true;
                            return;
                        }
                    }

                    else if (base.WizardControl.WizardPages[senderWizardControl.SelectedIndex] == orderCodePage)
                    {
                        // Keep hold of the old order code
                        SetOldOrderCodeProperty(nso);
                        // SetOldOrderCodeProperty runs first, so the initial order code is kept
                        // before SetOrderCodeProperty writes the new one.
                        SetOrderCodeProperty();

                        Version iedversion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
                        

                        // The entry at numOfCommunicationWizardPages + 1 is the order code page's
                        // offset, meaning how many pages Next skips after it. The value is 2
                        // without an SCM module and 1 with one. For example, with index 4 and
                        // offset 2, Next lands on index 7.
                        if (!IsSCMModuleAvailable())
                        {
                            wizardPageOfflineOffsetValues[numOfCommunicationWizardPages + 1] = 2;
                            wizardPageOnlineOffsetValues[numOfCommunicationWizardPages + 1] = 2;
                        }
                        else
                        {
                            wizardPageOfflineOffsetValues[numOfCommunicationWizardPages + 1] = 1;
                            wizardPageOnlineOffsetValues[numOfCommunicationWizardPages + 1] = 1;
                        }

                        // When Edition 2 is not supported, the configuration is generated here,
                        // and the skip grows to 3 pages. A failed generation blocks the step.
                        if (!IsEdition2Supported(iedversion))
                        {
                            if (!GenerateOnConfigurationSelection(sender, e))
                            {
                                parentWizard.EnableNextButton = Status.No;
                                e.Cancel = true;
                                return;
                            }
                            wizardPageOfflineOffsetValues[numOfCommunicationWizardPages + 1] = 3;
                            wizardPageOnlineOffsetValues[numOfCommunicationWizardPages + 1] = 3;
                        }
                        // The offsets count the test communication page, which the layout without communication pages lacks.
                        if (numOfCommunicationWizardPages == 0)
                        {
                            wizardPageOfflineOffsetValues[1]--;
                            wizardPageOnlineOffsetValues[1]--;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors in this page-specific block are logged as a warning, and navigation
                    // below still runs.
                    new PCMToolException(ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Warning);
                }

                if (onlinePathSelected)
                {
                    /*if validation failed while clicking finish , finish button is again enabled and 
                    if validation is corrected and finish is clicked again,Order code page check is 
                    overwritten with the IP address from the next selected IED. Resetting the OrderCode 
                    property to eliminate unwanted overwriting */
                    if (senderWizardControl != null && senderWizardControl.FindForm().Text.Equals(resourceManager.GetString("commConfComplete"), StringComparison.InvariantCultureIgnoreCase))
                    {
                        if ((nso != null) && (nso.Dso.HasProperty("IP")) && (!IsFromCompositionUpdateTool()))
                        {
                            // The order code property is cleared only when the IED's IP differs
                            // from the last scanned address, so an order code from a different IED
                            // is not kept.
                            if (!strPrevScannedIPAdd.Equals(nso.Dso.GetPropertyValue("IP").ToString(), StringComparison.InvariantCultureIgnoreCase))
                            {
                                ConPackUtilitiesRIO.SetOrderCodePropertyValue(nso, string.Empty);
                            }
                        }
                    }

                    // Computes the target index. For example, SelectedIndex 1 with online offset 2
                    // gives 4.
                    currentPage = wizardControl.SelectedIndex + wizardPageOnlineOffsetValues[wizardControl.SelectedIndex] + 1;
                    if (IsFromCompositionUpdateTool())
                    {
                        // The composition update tool always targets index 4, the order code page.
                        currentPage = 4;
                    }
                    //Move on only when no imported wizard page still has to be completed
                    if (!((currentPage > 1) && (importedWizardPages != null) && (currentPage <= importedWizardPages.GetLength(0))))
                    {
                        //Push the current page value to backIndex stack before moving to next
                        backIndex.Push(wizardControl.SelectedIndex);
                        // The offset is read for the index before the change. For example, index 4
                        // with offset 1 moves to 6, and 4 is pushed so Back can return to it.
                        senderWizardControl.SelectedIndex += wizardPageOnlineOffsetValues[wizardControl.SelectedIndex] + 1;
                        if (IsFromCompositionUpdateTool() && senderWizardControl.SelectedIndex < 4)//4 index corresponds to OrderCodePage
                        {
                            // Setting the index is followed by a direct call to
                            // OrderCodePage_Enter, so the order code logic runs for this jump.
                            // SetOldOrderCodeProperty runs once before that call.
                            senderWizardControl.SelectedIndex = 4;
                            orderCodePage.Enter += OrderCodePage_Enter;
                            /*Executing SetOldOrderCodeProperty(nso); once here will prevent executing 
                            same logic repeatedly in OrderCodePage_Enter() as Order code page
                            will be entered more than once */
                            SetOldOrderCodeProperty(nso);
                            OrderCodePage_Enter(senderWizardControl.WizardPages[4], EventArgs.Empty);
                            // When the order code was not obtained online, the wizard returns to
                            // the first page.
                            if (_isOnlineOrderCode == false)
                                senderWizardControl.SelectedIndex = 0;
                        }
                        // Cancelling stops the control from advancing again on top of the index
                        // set here. When imported pages are still pending, the event is left
                        // uncancelled.
                        e.Cancel = true;
                    }
                }
                else
                {
                    // Uses the same arithmetic as the online path, with the offline offsets. For
                    // example, index 0 with offset 0 gives 1.
                    currentPage = wizardControl.SelectedIndex + wizardPageOfflineOffsetValues[wizardControl.SelectedIndex] + 1;
                    // The order code page follows the communication pages (index 4 with the host's three; 1 without).
                    int orderCodePageIndex = numOfCommunicationWizardPages + 1;
                    // The composition update tool never targets a page before the order code page.
                    if (IsFromCompositionUpdateTool() && currentPage < orderCodePageIndex)
                    {
                        currentPage = orderCodePageIndex;
                    }
                    //Move on only when no imported wizard page still has to be completed
                    if (!((currentPage > 1) && (importedWizardPages != null) && (currentPage <= importedWizardPages.GetLength(0))))
                    {
                        //Push the current page value to backIndex stack before moving to next
                        backIndex.Push(wizardControl.SelectedIndex);
                        // Moves by the offline offset of the current index, then forces the order
                        // code page for the composition update tool when the result is at or
                        // before it.
                        senderWizardControl.SelectedIndex += wizardPageOfflineOffsetValues[senderWizardControl.SelectedIndex] + 1;
                        if (IsFromCompositionUpdateTool() && senderWizardControl.SelectedIndex <= orderCodePageIndex)
                        {
                            senderWizardControl.SelectedIndex = orderCodePageIndex;
                            orderCodePage.Enter += OrderCodePage_Enter;
                            // The handler is called directly here too, so the order code logic
                            // runs for the forced jump.
                            OrderCodePage_Enter(senderWizardControl.WizardPages[orderCodePageIndex], EventArgs.Empty);
                        }
                        e.Cancel = true;
                    }
                }

                // Cleared on every Next, so the flag reflects only an entry reached through Back.
                isOrderCodePageEnteredFromBack = false;

                // When the form caption shows the edition selection page, the order code
                // properties are written again. InitOrderCode keeps its first value because
                // SetOldOrderCodeProperty writes it only when unset.
                if (EditionSelectionPage != null && senderWizardControl.FindForm().Text.Contains(EditionSelectionPage.CaptionTitle))
                {
                    SetOldOrderCodeProperty(nso);
                    SetOrderCodeProperty();
                }

                // On the finish page Back is shown. Cancel stays visible only for the composition
                // update tool and is otherwise hidden and disabled.
                if (senderWizardControl.FindForm().Text.Contains(resourceManager.GetString("FinishPage.CaptionTitle")))
                {
                    parentWizard.ShowBackButton = Status.Yes;
                    if (IsFromCompositionUpdateTool())
                    {
                        parentWizard.ShowCancelButton = Status.Yes;
                    }
                    else
                    {
                        parentWizard.ShowCancelButton = Status.No;
                        parentWizard.EnableCancelButton = Status.No;
                    }
                }
            }
            catch (Exception gex)
            {
                // Any other failure is logged. e.Cancel keeps whatever value it had when the
                // exception occurred.
                new PCMToolMessage(gex.Message.Trim(), DRAVEVIO.PCM.Utility.Logging.Category.Exception);
            }
        }

        /// <summary>
        /// Keep hold of the initial value of OrderCode, Initial value of OrderCode will be used to write back to The IED
        /// In case of Cancel from LCT wizard, the value will be reset by setting back to the same initial value
        /// </summary>
        private void SetOldOrderCodeProperty(IPCMNavigatorStructureObject nso)
        {
            string propertyName = "InitOrderCode";
            // Nothing is stored when the current order code is empty.
            string orderCode = ConPackUtilitiesRIO.GetOrderCode(nso);

            if (!string.IsNullOrEmpty(orderCode))
            {
                Object strValue = string.Empty;
                // Writes only when InitOrderCode is missing or empty, so repeated calls keep the
                // first non-empty order code. For example, calls with "X" and then "Y" leave "X".
                if (!nso.TryGetPropertyValue(propertyName, ref strValue) || string.IsNullOrEmpty(Convert.ToString(strValue)))
                {
                    nso.SetPropertyValue(propertyName, typeof(string), orderCode);
                }
            }
        }

        /// <summary>
        /// To return the value of stored property in SetOldOrderCodeProperty
        /// </summary>
        private string GetOldOrderCodeProperty(IPCMNavigatorStructureObject nso)
        {
            string propertyName = "InitOrderCode";
            Object strValue = string.Empty;
            // The result of the lookup is ignored, and Convert.ToString turns a null value into an
            // empty string.
            nso.TryGetPropertyValue(propertyName, ref strValue);
            return Convert.ToString(strValue);
        }
    }
}
