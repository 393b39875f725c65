namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    /// <summary>
    /// Strongly typed access to the SCL dispatcher's texts (the resource the dispatcher and the SCL type data read
    /// through their resource managers).
    /// </summary>
    internal class Dyn_FIObjectTypeCommon
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher.Dyn_FIObjectTypeCommon", typeof(Dyn_FIObjectTypeCommon).Assembly);
                return resourceMan;
            }
        }

        internal static string StructuredDSNotSupported
        {
            get { return ResourceManager.GetString("StructuredDSNotSupported"); }
        }
    }
}
