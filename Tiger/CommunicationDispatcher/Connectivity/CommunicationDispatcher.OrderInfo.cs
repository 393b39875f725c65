/*
 * Adds service lookup to the dispatcher and a reader for the IED's order information. GetService
 * builds a new OrderInfoReader only for an exact IOrderInfoReader request; any other request casts
 * the dispatcher itself, which gives null when it doesn't implement T. The reader opens a
 * parameter session, reads the single order-code parameter and ends the session. Only then does it
 * run the licence check and build the result.
 */
using System.Collections.Generic;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Utility;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity
{
    /// <summary>
    /// The dispatcher's services: its order information reader, else the dispatcher itself.
    /// </summary>
    public partial class CommunicationDispatcher
    {
        public T GetService<T>() where T : class
        {
            // Exact type match: a base or derived interface of IOrderInfoReader falls through to
            // the cast below.
            if (typeof(T) == typeof(IOrderInfoReader))
            {
                return new OrderInfoReader(this) as T;
            }
            return this as T;
        }

        /// <summary>
        /// Reads the IED's order code parameter in a session and takes it as its composition code when
        /// the licence check passes it.
        /// </summary>
        private class OrderInfoReader : IOrderInfoReader
        {
            private readonly CommunicationDispatcher m_dispatcher;

            public OrderInfoReader(CommunicationDispatcher dispatcher)
            {
                m_dispatcher = dispatcher;
            }

            public IOrderInfo Read(IPCMNavigatorStructureObject nso, string password)
            {
                string code;
                // A null password is sent as empty. If the IED is offline, StartNewSession throws
                // and the exception leaves Read. Disposing the session ends it before validation
                // starts.
                using (m_dispatcher.StartNewSession(password ?? string.Empty))
                {
                    string name = ParameterNamesFactory.GetParameterNamesInstance(nso, SclEdition.Of.PCM).OrderCode;
                    var read = m_dispatcher.ReadParameters(nso, new List<string> { name });
                    // ReadParameters gives null when the read job did not succeed.
                    if (read == null || read.Length == 0)
                    {
                        Log.Error(nso, "Reading the composition code of {0} failed.", nso.Caption);
                        return null;
                    }
                    // Only the first result is used, and whitespace around the code is trimmed
                    // before the licence check.
                    code = read[0].Value.ToString().Trim();
                }

                if (!LicenseValidator.IsValid(IEDPropertiesFactory.CreateIEDProperty(nso), code))
                {
                    Log.Error(nso, "The composition code {0} of {1} is not valid.", code, nso.Caption);
                    return null;
                }
                // The cast throws when the object type is not an IPropertyDescriptorBroker. The
                // as-cast hands VersionInfo null when the descriptor is not
                // IPropertyDescriptor_v2.
                var descriptor = ((IPropertyDescriptorBroker)nso.PCMObjectType).GetDescriptor();
                return new CompositionOrderInfo { OrderDetails = code, VersionInfo = new VersionInfo(descriptor as IPropertyDescriptor_v2) };
            }
        }
    }
}
