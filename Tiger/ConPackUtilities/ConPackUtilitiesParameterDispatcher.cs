using System;
using System.Collections.Generic;
using System.Globalization;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The members the parameter dispatcher calls.
    /// </summary>
    public partial class ConPackUtilities
    {
        /// <summary>
        /// Functional constraint of a setting group control attribute, the same for reads and writes.
        /// </summary>
        public static string GetFunctionalConstraint(string parameterName, IPCMNavigatorStructureObject nso)
        {
            return GetFunctionalConstraint(parameterName, false, nso);
        }

        /// <summary>
        /// Removes the leading zeros of each octet: "010.001.000.100" gives "10.1.0.100".
        /// </summary>
        public static string CleanIPAddressLeadingZeros(string ipAddress)
        {
            if (!ipAddress.Contains("."))
                return ipAddress;
            string[] octets = ipAddress.Split('.');
            for (int i = 0; i < octets.Length; i++)
            {
                octets[i] = octets[i].TrimStart('0');
                if (octets[i].Length == 0)
                    octets[i] = "0";
            }
            return string.Join(".", octets);
        }

        /// <summary>
        /// Reads the time zone and daylight saving settings of the IED. When the IED cannot be
        /// read, the settings read before are kept.
        /// </summary>
        public static void GetDstSettings(IPCMNavigatorStructureObject nso, ref PCMParameterDescription[] dstParameters)
        {
            try
            {
                string[] names = ParameterNamesFactory.GetParameterNamesInstance(nso, SclEdition.Of.IED).DstParameters;
                using (CommunicationHelper comm = new CommunicationHelper(nso))
                {
                    comm.BeginSession(nso);
                    try
                    {
                        dstParameters = comm.ReadParameter(nso, new List<string>(names), 1);
                    }
                    finally
                    {
                        comm.EndSession();
                    }
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage("Reading the daylight saving settings of the IED failed. " + e.Message, Category.Trace);
            }
        }

        /// <summary>
        /// Converts a UTC time read from the IED to the IED's local time: the time offset (first
        /// setting, minutes) is added, and the daylight saving offset (second setting) inside the
        /// daylight saving period when daylight saving is in use.
        /// </summary>
        public static string ConvertToIEDTime(IPCMNavigatorStructureObject nso, PCMParameterDescription[] dstParameters, string value, string format)
        {
            DateTime time;
            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
                return value;
            if (dstParameters != null && dstParameters.Length > 0)
            {
                time = time.AddMinutes(DstSetting(dstParameters, 0));
                if (dstParameters.Length > 10 && DstSetting(dstParameters, 10) != 0)
                {
                    DateTime dstStart = new DateTime(time.Year, (int)DstSetting(dstParameters, 5), (int)DstSetting(dstParameters, 4), (int)DstSetting(dstParameters, 2), (int)DstSetting(dstParameters, 3), 0);
                    DateTime dstEnd = new DateTime(time.Year, (int)DstSetting(dstParameters, 9), (int)DstSetting(dstParameters, 8), (int)DstSetting(dstParameters, 6), (int)DstSetting(dstParameters, 7), 0);
                    if (time >= dstStart && time < dstEnd)
                        time = time.AddMinutes(DstSetting(dstParameters, 1));
                }
            }
            return time.ToString(format, CultureInfo.InvariantCulture);
        }

        private static double DstSetting(PCMParameterDescription[] dstParameters, int index)
        {
            object value = dstParameters[index].Value;
            bool flag;
            if (value != null && bool.TryParse(value.ToString(), out flag))
                return flag ? 1 : 0;
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
