/*
 * Abstract base for a component that shows an ordering code and tracks the selected relay.
 * Subscribers attach through an event backed by a delegate field, and derived classes call
 * NotifyOfOrderingCodeChange to send them the current OrderingCode. RelayList must be assigned
 * once before it is read, which trace assertions check.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    public abstract class OrderingCodeManager
    {
        public delegate void OrderingCodeChanged(string p_sOrderingCode);
        private OrderingCodeChanged                 m_orderingCodeChangedDelegate = null;

        private List<RelayType> m_relayList = null;
        protected OrderingCodeManager()
        {
        
        }

        public event OrderingCodeChanged OrderingCodeChangedEvent
        {
            add
            {
                // Delegate.Combine accepts a null field, so the first subscriber simply becomes
                // the whole invocation list.
                m_orderingCodeChangedDelegate = (OrderingCodeChanged)Delegate.Combine(m_orderingCodeChangedDelegate, value);
            }
            remove
            {
                // Removing the last subscriber leaves the field null, which is why
                // NotifyOfOrderingCodeChange tests it first.
                m_orderingCodeChangedDelegate = (OrderingCodeChanged)Delegate.Remove(m_orderingCodeChangedDelegate, value);
            }
        }

        public List<RelayType> RelayList
        {
            get
            {
                System.Diagnostics.Trace.Assert(m_relayList != null, "Relay list must be initialized");
                return m_relayList;
            }
            set
            {
                // A second assignment trips this assertion.
                System.Diagnostics.Trace.Assert(m_relayList == null, "Relay list can only be initialized once");
                m_relayList = value;
            }
        }

        internal abstract void SetOrderingCodeText(CatalogNumberTextFormatter p_formatter);
        public abstract string OrderingCode
        {
            get;
        }
        public abstract bool ReadOnly
        {
            get;
            set;
        }

        internal abstract RelayType Relay
        {
            get;
            set;
        }


        protected void NotifyOfOrderingCodeChange()
        {
            if (m_orderingCodeChangedDelegate != null)
            {
                // The argument is read from the derived OrderingCode getter at notification time.
                m_orderingCodeChangedDelegate(OrderingCode);
            }
        }


    }
}
