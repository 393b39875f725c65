using System.Collections.Generic;
using System.Linq;

using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Class that represents a Page on the Display in instance model
    /// </summary>
    public class DisplayPage : CDSObject, IDisplayPage
    {
        /// <summary>
        /// List of the container on the Display Page.
        /// </summary>
        private readonly List<IDisplayContainer> _displayContainerList;

        internal IDisplayContainer[] CopyIDisplayContainer(IDisplayContainer[] iDisplayContainers)
        {
            List<DisplayContainer> listDisplayContainers = new List<DisplayContainer>();
            try
            {
                foreach (IDisplayContainer iDisplayContainer in iDisplayContainers)
                {
                    DisplayContainer displayContainer = new DisplayContainer
                    {
                        Caption = DisplayCaption.CopyIDisplayCaption(iDisplayContainer.Caption),
                        ContainerId = iDisplayContainer.ContainerId,
                        Height = iDisplayContainer.Height,
                        Width = iDisplayContainer.Width,
                        XPos = iDisplayContainer.XPos,
                        YPos = iDisplayContainer.YPos
                    };
                    // If CopyIDisplayNodes returns null, the Nodes setter throws and the catch
                    // below turns the whole container copy into null.
                    displayContainer.Nodes = displayContainer.CopyIDisplayNodes(iDisplayContainer.Nodes);
                    listDisplayContainers.Add(displayContainer);
                }
                // Sorting happens after all copies exist, so callers get containers by ContainerId
                // whatever the source order.
                listDisplayContainers.Sort(DisplayContainer.ContainerIdComparison);
            }
            catch
            {
                // Any failure, including a null input array, gives null for the whole copy, never
                // a partial list.
                return null;
            }
            
            return listDisplayContainers.Cast<IDisplayContainer>().ToArray();
        }
        /// <summary>
        ///     Initializes a new instance of the <see cref = "DisplayPage"/> class.
        /// </summary>
        public DisplayPage()
        {
            _displayContainerList = new List<IDisplayContainer>();
            // The default page caption points back to this page as its parent.
            this.PageCaption = new DisplayCaption(this);
        }

        /// <summary>
        /// Gets the containers on the Display Page.
        /// </summary>
        /// <value>Array of display container</value>
        public IDisplayContainer[] Containers
        {
            get { return _displayContainerList.ToArray(); }
            // The setter appends instead of replacing, so assigning twice accumulates containers,
            // and a null value throws.
            internal set { _displayContainerList.AddRange(value); }
        }

        /// <summary>
        ///     Gets or sets the caption of the page.
        /// </summary>
        /// <value>The caption of the page.</value>
        public IDisplayCaption PageCaption { get; internal set; }

        /// <summary>
        ///     Displays the Page instance.
        /// </summary>
        /// <value>Of the Page.</value>
        public int PageId { get; set; }

        /// <summary>
        ///     Display.PageType (DisplayPageTypeEnum)
        /// </summary>
        public int PageTypeEnum { get; internal set; }

        /// <summary>
        /// Creates the container on the Display Page.
        /// </summary>
        /// <returns>Display Container object</returns>
        public IDisplayContainer CreateContainer()
        {
            DisplayContainer container = new DisplayContainer();
            _displayContainerList.Add(container);
            return container;
        }

        /// <summary>
        /// Removes the container from the Display Page.
        /// </summary>
        /// <param name="displayContainer">Display container object.</param>
        public void RemoveContainer(IDisplayContainer displayContainer)
        {
            // Containers not on this page are ignored, and only the first matching entry is
            // removed.
            if (_displayContainerList.Contains(displayContainer))
            {
                _displayContainerList.Remove(displayContainer);
            }
        }
    }
}
