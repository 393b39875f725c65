using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Keeps the IED's text (string) parameters across a reboot that loads a new HMI
    /// configuration (XhmiEventFilteringDispatcher.Commit): the writable string parameters
    /// named in the IED's SCL file are read before the reboot and written back after it.
    /// </summary>
    public partial class ConPackUtilities
    {
        public static bool LoadSclFile(IPCMNavigatorStructureObject nso, string path, out XmlDocument sclFile)
        {
            sclFile = new XmlDocument();
            try
            {
                sclFile.XmlResolver = null;
                sclFile.Load(path);
                return true;
            }
            catch (Exception e)
            {
                new PCMToolMessage("Loading " + path + " failed. " + e.Message, Category.Error, "", nso.Caption);
                return false;
            }
        }

        /// <summary>The parameters of the SCL's commonSA section with string values and ReadWrite access.</summary>
        public static void PrepareParametersToRewrite(IPCMNavigatorStructureObject nso, XmlDocument sclFile, out List<string> parametersToReWrite)
        {
            parametersToReWrite = XMLHandler.GetXPathNodes(sclFile, "//commonSA:Parameter[commonSA:Values/@type='string' and commonSA:Access='ReadWrite']").Cast<XmlNode>()
                .Select(p => p.Attributes["name"].Value).Distinct().ToList();
        }

        /// <summary>Reads the parameters from the IED; those it does not answer are dropped from the list.</summary>
        public static void GetParameterValuesToRewrite(IPCMNavigatorStructureObject nso, CommunicationHelper communication, ref List<string> parametersToReWrite, out List<PCMParameterDescription> parameterValuesToReWrite)
        {
            parameterValuesToReWrite = new List<PCMParameterDescription>();
            if (parametersToReWrite.Count == 0)
                return;
            try
            {
                communication.BeginSession(nso);
                parameterValuesToReWrite = communication.ReadParameter(nso, parametersToReWrite, 5).Where(p => p.Value != null).ToList();
            }
            catch (Exception e)
            {
                new PCMToolMessage("Reading parameters to keep failed. " + e.Message, Category.Error, "", nso.Caption);
            }
            finally
            {
                communication.EndSession();
            }
            var read = parameterValuesToReWrite.Select(p => p.Name).ToList();
            parametersToReWrite = parametersToReWrite.Where(read.Contains).ToList();
        }

        public static bool RewriteParameterValues(IPCMNavigatorStructureObject nso, CommunicationHelper communication, ref List<string> parametersToReWrite, ref List<PCMParameterDescription> parameterValuesToReWrite)
        {
            if (parameterValuesToReWrite.Count == 0)
                return true;
            try
            {
                communication.BeginSession(nso);
                return communication.WriteParameter(nso, parameterValuesToReWrite, 5);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Writing kept parameters failed. " + e.Message, Category.Error, "", nso.Caption);
                return false;
            }
            finally
            {
                communication.EndSession();
            }
        }
    }
}
