/*
 * Holds a client access point's name, description, clock and router flags and its logical nodes,
 * all fixed by the constructor except the node list. Because LNDefinition takes its access point
 * in its constructor, Assign lets an access point be created first, handed to those nodes, and
 * given its node list once they exist.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    using System.Collections.Generic;

    class AccessPointClientDefinition : DRAVEVIO.PCM.PCMInterfaces.Connectivity.IAccessPointClientDefinition
    {
        private string _Description;
        private bool _IsClock;
        private bool _IsRouter;
        private string _Name;
        /// <summary>
        /// Kept by reference, not copied, so later changes the caller makes to the list show
        /// through LogicalNodes.
        /// </summary>
        private List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition> _LogicalNodes;
        
        public AccessPointClientDefinition(List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition> LogicalNodes,  string Description, bool IsClock, bool IsRouter, string Name)
        {
            _Description = Description;
            _IsClock = IsClock;
            _IsRouter = IsRouter;
            _Name = Name;
            _LogicalNodes = LogicalNodes;
        }

        /// <summary>
        /// Replaces only the stored list reference; a null list is stored and returned as is.
        /// </summary>
        public void Assign(List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition> LogicalNodes)
        {
            _LogicalNodes = LogicalNodes;
        }

        public List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition> LogicalNodes
        {
            get
            {
                return _LogicalNodes;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
        }

        public bool IsClock
        {
            get
            {
                return _IsClock;
            }
        }

        public bool IsRouter
        {
            get
            {
                return _IsRouter;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
        }
    }
}
