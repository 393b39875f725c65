/*
 * Holds one LED's colour code and index as plain ints with no range check; the constructor
 * replaces the Guid that the base CDSObject constructor already assigned with another new one.
 */
using System;

using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// 
    /// </summary>
    public class FrontPanelLED : CDSObject, IFrontPanelLED
    {
        /// <summary>
        /// 
        /// </summary>
        public FrontPanelLED()
        {
            ObjectId = Guid.NewGuid();
        }

        /// <summary>
        /// Any int is accepted; Display stores a cast enum value here.
        /// </summary>
        private int _colourType;
        /// <summary>
        /// 
        /// </summary>
        public int ColourType
        {
            get { return _colourType; }
            set { _colourType = value; }
        }

        private int _LEDIndex;
        /// <summary>
        /// 
        /// </summary>
        public int LEDIndex
        {
            get { return _LEDIndex; }
            set { _LEDIndex = value; }
        }
    }
}
