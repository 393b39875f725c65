/*
 * Holds an access point's description, clock and router flags and name; all four are set once in
 * the constructor and only read back afterwards, since there is no Assign method.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL
{
    class AccessPointDefinition : DRAVEVIO.PCM.PCMInterfaces.Connectivity.IAccessPointDefinition
    {
        private string _Description;
        private bool _IsClock;
        private bool _IsRouter;
        private string _Name;

        /// <summary>
        /// Arguments are stored unchecked, so a null Description or Name is returned as null by the
        /// getters.
        /// </summary>
        public AccessPointDefinition(string Description, bool IsClock, bool IsRouter, string Name)
        {
            _Description = Description;
            _IsClock = IsClock;
            _IsRouter = IsRouter;
            _Name = Name;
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
