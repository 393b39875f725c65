/*
 * Static entry points that build a parameter menu, parameter typedata or setting group typedata
 * for a navigator object, returning null instead of throwing when creation fails. The menu and
 * typedata methods accept only Channel and SubDeviceSoftware objects. They construct a new
 * PcmPstCreator on each call, which repeats its product check and cache lookup. An exception
 * thrown inside any try block is reported as two tool messages: a short INFO one, and a TRACE one
 * that adds the stack trace.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Utility.Exceptions;
using ParameterDispatcher.ParameterReader.ParameterCreator;
using ParameterDispatcher.ParameterReader.ParameterCreator.PCM600;
using ParameterDispatcher.ParameterReader.Typedata;
using ParameterDispatcher.ParameterReader.Utilities;
using DRAVEVIO.PCM.Utility.Logging;

namespace ParameterDispatcher.ParameterReader.ParameterFactory
{
    [SuppressMessage("Microsoft.Design", "CA1052:StaticHolderTypesShouldBeSealed", Justification = "It's better in this context to not seal this type. Sealing only decreases the flexibility of the code.")]
    internal class PcmFactory
    {
        public static IParameterMenu CreateParameterMenu(IPCMNavigatorStructureObject nso)
        {
            // Any other object type gives null without building a creator.
            if(nso.PCMObjectType.Type != PCMNSOObjectTypes.Channel
                && nso.PCMObjectType.Type != PCMNSOObjectTypes.SubDeviceSoftware)
            {
                return null;
            }

            IParameterMenu parameterMenu = null;
            try
            {
                IPstCreator pstCreator = new PcmPstCreator(nso);
                parameterMenu = pstCreator.CreateParameterMenu(nso);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so a caller sees the same null result as for an
                // unsupported object type.
                new PCMToolMessage(string.Format("{0}: Failed to create parameter menu. {1}", nso.Caption, ex.Message), Category.INFO);
                new PCMToolMessage(string.Format("{0}: Failed to create parameter menu. {1} {2}", nso.Caption, ex.Message, ex.StackTrace), Category.TRACE);
            }
            return parameterMenu;
        }

        public static IParameterTypeData[] CreateParameterTypeData(IPCMNavigatorStructureObject nso)
        {
            if(nso.PCMObjectType.Type != PCMNSOObjectTypes.Channel
                && nso.PCMObjectType.Type != PCMNSOObjectTypes.SubDeviceSoftware)
            {
                return null;
            }

            IParameterTypeData[] parameterTypes = null;
            try
            {
                IPstCreator pstCreator = new PcmPstCreator(nso);
                parameterTypes = pstCreator.CreateParameterTypeData(nso);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("{0}: Failed to create parameter typedata. {1}", nso.Caption, ex.Message), Category.INFO);
                new PCMToolMessage(string.Format("{0}: Failed to create parameter typedata. {1} {2}", nso.Caption, ex.Message, ex.StackTrace), Category.TRACE);
            }

            return parameterTypes;
        }

        /// <summary>
        /// Unlike the other two methods, no object type is checked here; the NSO is read only for
        /// its caption in the failure messages.
        /// </summary>
        public static IPCMSettingGroupTypeData CreateSettingGroupTypeData(IPCMNavigatorStructureObject nso)
        {
            IPCMSettingGroupTypeData typedata = null;
            try
            {
                typedata = new SettingGroupTypeData();
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("{0}: Failed to create setting group typedata. {1}", nso.Caption, ex.Message), Category.INFO);
                new PCMToolMessage(string.Format("{0}: Failed to create setting group typedata. {1} {2}", nso.Caption, ex.Message, ex.StackTrace), Category.TRACE);
            }
            return typedata;
        }
    }
}
