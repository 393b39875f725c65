/*
 * Abstract base for option managers: it holds the relay types a manager may switch between and
 * passes ordering-code changes on to subscribers. Subclasses supply the current relay, the
 * read-only and offline state and RelayCodeChanged. They call NotifyOrderingCodeChanged with the
 * new catalog number when the relay changes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// This class is the interface between the control and the order code control
    /// </summary>
    public abstract class OptionManager
    {
        public delegate void OrderingCodeChanged(string p_sOrderingCode);

        /// <summary>
        /// Backing delegate for OrderingCodeChangedEvent; it is null while nobody is subscribed.
        /// </summary>
        private OrderingCodeChanged m_orderingCodeChanged;
        private List<RelayType> m_relayList;

        public event OrderingCodeChanged OrderingCodeChangedEvent
        {
            add
            {
                m_orderingCodeChanged += value;
            }

            remove
            {
                m_orderingCodeChanged -= value;
            }
        }

        /// <summary>
        /// Must be assigned exactly once and before the first read; breaking either rule is
        /// reported through Trace.Assert.
        /// </summary>
        public List<RelayType> RelayList
        {
            get
            {
                Trace.Assert(m_relayList != null, "Relay list must be initialized");
                return m_relayList;
            }
            set
            {
                Trace.Assert(m_relayList == null, "Relay list can only be initialized once");
                m_relayList = value;
            }
        }
        public abstract bool ReadOnly { get; set; }
        public abstract bool Offline { get; set; }

        internal abstract RelayType Relay { get; set; }
        internal abstract bool DisplayUnavailableOptionsInMessageBox { get; set; }
        /// <summary>
        /// The default does nothing; subclasses may override it.
        /// </summary>
        internal virtual void WizardPageEntered()
        {

        }

        internal abstract void RelayCodeChanged();

        protected void NotifyOrderingCodeChanged(string p_sOrderingCode)
        {
            // The check avoids invoking a null delegate when nobody has subscribed.
            if (m_orderingCodeChanged != null)
            {
                m_orderingCodeChanged(p_sOrderingCode);
            }
        }
    }
}
