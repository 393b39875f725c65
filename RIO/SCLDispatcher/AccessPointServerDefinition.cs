/*
 * Works the same way as the client access point, but with logical devices in place of logical
 * nodes: name, description, clock and router flags come from the constructor and cannot change.
 * LDeviceDefinition takes its access point in its constructor, so Assign lets the access point
 * exist first and receive its devices once they are built.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    using System.Collections.Generic;

    /// <summary>
    /// Server access point that carries its logical devices.
    /// </summary>
    class AccessPointServerDefinition : DRAVEVIO.PCM.PCMInterfaces.Connectivity.IAccessPointServerDefinition
    {
        private string _Description;
        private bool _IsClock;
        private bool _IsRouter;
        private string _Name;
        /// <summary>
        /// Stored by reference, so the caller's later edits to the same list are visible through
        /// LogicalDevices.
        /// </summary>
        private List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILDeviceDefinition> _LogicalDevices;
        
        public AccessPointServerDefinition(List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILDeviceDefinition> LogicalDevices, string Description, bool IsClock, bool IsRouter, string Name)
        {
            _Description = Description;
            _IsClock = IsClock;
            _IsRouter = IsRouter;
            _Name = Name;
            _LogicalDevices = LogicalDevices;
        }

        /// <summary>
        /// Overwrites the stored reference outright; calling it twice keeps only the second list,
        /// and null is accepted.
        /// </summary>
        public void Assign(List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILDeviceDefinition> LogicalDevices)
        {
            _LogicalDevices = LogicalDevices;
        }

        public List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILDeviceDefinition> LogicalDevices
        {
            get
            {
                return _LogicalDevices;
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
