/*
 * Holds a caption's numeric id, font id, text and x/y position, bound to a parent object and
 * identified by its own Guid. The static copier rebuilds a caption from any IDisplayCaption, while
 * Parent and ObjectId can only be set from inside the assembly.
 */
using System;

using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// 
    /// </summary>
    public class DisplayCaption : IDisplayCaption
    {
        private int _captionId;
        private int _fontId;
        private Guid _id;
        private string _text;
        private int _xPos;
        private int _yPos;

        /// <summary>
        /// Copies every value field plus the source's Parent reference, so the copy points at the
        /// same parent object as the source but gets a new ObjectId from the constructor.
        /// </summary>
        internal static DisplayCaption CopyIDisplayCaption(IDisplayCaption iDisplayCaption)
        {
            DisplayCaption displayCaption;
            try
            {
                displayCaption = new DisplayCaption(iDisplayCaption.Parent)
                                     {
                                         CaptionId = iDisplayCaption.CaptionId,
                                         FontId = iDisplayCaption.FontId,
                                         Text = iDisplayCaption.Text,
                                         XPos = iDisplayCaption.XPos,
                                         YPos = iDisplayCaption.YPos
                                     };
            }
            catch
            {
                // Any exception, such as the NullReferenceException thrown when iDisplayCaption is
                // null, yields null, which callers assign directly as a caption.
                return null;
            }

            return displayCaption;
        }

        public DisplayCaption(ICDSObject parent)
        {
            this.Parent = parent;
            // Each caption, copies included, gets a fresh Guid here, so a copy never shares an
            // ObjectId with its source.
            this.ObjectId = Guid.NewGuid();
        }

        /// <summary>
        /// 
        /// </summary>
        public int CaptionId
        {
            get { return _captionId; }
            set { _captionId = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public int FontId
        {
            get { return _fontId; }
            set { _fontId = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public Guid ObjectId
        {
            get { return _id; }
            /* PRQA S 1504 2 */ /* eventual setter mandated by ICDSObject */
            /* PRQA S 2053 1 */ /* justified in 'Unused interface function parameters' in pmd.tex */
            internal set { _id = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public int XPos
        {
            get { return _xPos; }
            set { _xPos = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public int YPos
        {
            get { return _yPos; }
            set { _yPos = value; }
        }

        /// <summary>
        /// Set only by the constructor here; the internal setter keeps outside assemblies from
        /// re-parenting a caption.
        /// </summary>
        private ICDSObject _parent;
        /// <summary>
        /// 
        /// </summary>
        public ICDSObject Parent
        {
            get { return _parent; }
            /* PRQA S 1504 1 */ /* setter mandated by IDisplayCaption */
            /* PRQA S 2053 1 */ /* justified in 'Unused interface function parameters' in pmd.tex */
            internal set { _parent = value; }
        }
    }
}
