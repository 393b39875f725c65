using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    ///     Class that represents the Instance data for the Display. 
    /// </summary>
    public class Display : CDSObject, IDisplay
    {
        /// <summary>
        ///     List of the display pages.
        /// </summary>
        private readonly List<IDisplayPage> _displayPagesList;

        /// <summary>
        ///     Type data for the Display.
        /// </summary>
        private readonly IDisplayType _displayType;

        /// <summary>
        ///     List of LEDs on the Display.
        /// </summary>
        private readonly IFrontPanelLED[] _frontPanelLED;

        /// <summary>
        ///     Initializes a new instance of the <see cref = "Display"/> class.
        /// </summary>
        /// <param name = "displayType">The display type.</param>
        public Display(IDisplayType displayType)
        {
            // The type is read at once, so a null displayType throws NullReferenceException here
            // before any field is set.
            _displayType = displayType;
            _sidisplaytype = displayType;
            Name = displayType.Name;
            // One LED per NoOfLEDs; the array is fixed here and later changes to the type do not
            // resize it.
            _frontPanelLED = CreateFrontPanelLED(displayType.NoOfLEDs);
            _displayPagesList = new List<IDisplayPage>();
            // Every new display starts with this library until a caller assigns another.
            this.SymbolLibrary = LHMISymbolLibrary.not_IEC_60417;
        }

        /// <summary>
        ///     Creates the type data for the LED.
        /// </summary>
        /// <param name = "noOfLED">The no of led.</param>
        /// <returns>Type data for the LED.</returns>
        internal IFrontPanelLED[] CreateFrontPanelLED(int noOfLED)
        {
            List<IFrontPanelLED> listFPLED = new List<IFrontPanelLED>();
            // A zero or negative count leaves the loop unrun and gives an empty LED array, not
            // null.
            for (int ledIndex = 0; ledIndex < noOfLED; ledIndex++)
            {
                IFrontPanelLED iFPLED = new FrontPanelLED();
                // Every LED starts red, and LEDIndex runs from 0 to noOfLED minus 1, so three LEDs
                // get indexes 0, 1 and 2.
                iFPLED.ColourType = (int) FrontPanelLedColourEnum.Red;
                iFPLED.LEDIndex = ledIndex;
                listFPLED.Add(iFPLED);
            }

            return listFPLED.ToArray();
        }

        /// <summary>
        ///     Copies the of the Display Pages on the Display.
        /// </summary>
        /// <param name = "iDisplayPages">The i display pages.</param>
        /// <returns></returns>
        internal IDisplayPage[] CopyIDisplayPages(IDisplayPage[] iDisplayPages)
        {
            List<DisplayPage> ListDisplayPages = new List<DisplayPage>();
            try
            {
                // A null input array, or any exception while copying a page, ends in null for the
                // whole copy, never a partial list.
                foreach (IDisplayPage iDisplayPage in iDisplayPages)
                {
                    DisplayPage displayPage = new DisplayPage
                                                  {
                                                      PageId = iDisplayPage.PageId,
                                                      PageTypeEnum = iDisplayPage.PageTypeEnum,
                                                      PageCaption = DisplayCaption.CopyIDisplayCaption(iDisplayPage.PageCaption)
                                                  };
                    // The copied containers are built on the new page object itself, so they stay
                    // separate from the source page.
                    displayPage.Containers = displayPage.CopyIDisplayContainer(iDisplayPage.Containers);
                    ListDisplayPages.Add(displayPage);
                }
            }
            catch
            {
                return null;
            }

            return ListDisplayPages.Cast<IDisplayPage>().ToArray();
        }

        /// <summary>
        /// The respective lhmi symbol library of current display.
        /// </summary>
        private LHMISymbolLibrary _symbolLibrary;
        /// <summary>
        /// 
        /// </summary>
        public LHMISymbolLibrary SymbolLibrary
        {
            get { return _symbolLibrary; }
            set { _symbolLibrary = value; }
        }

        /// <summary>
        /// Starts as the constructor's type. It is separate from _displayType: GetTypeDescriptor
        /// keeps returning the constructor value even after DisplayType is set to another type.
        /// </summary>
        private IDisplayType _sidisplaytype;
        /// <summary>
        /// 
        /// </summary>
        public IDisplayType DisplayType
        {
            get { return _sidisplaytype; }
            set { _sidisplaytype = value; }
        }

        /// <summary>
        ///     Gets the type description.
        /// </summary>
        /// <returns></returns>
        public IDisplayType GetTypeDescriptor()
        {
            return _displayType;
        }

        /// <summary>
        /// 
        /// </summary>
        public IFrontPanelLED[] LEDs
        {
            get { return _frontPanelLED; }
        }

        /// <summary>
        ///     Gets the pages on the Display.
        /// </summary>
        /// <value>The pages.</value>
        public IDisplayPage[] Pages
        {
            // The pages are returned as a new array on each read, so changes to it never reach the
            // display; use CreatePage and RemovePage.
            get { return _displayPagesList.ToArray(); }
        }

        /// <summary>
        ///     To Create the Display Page with the Display Page Id
        /// </summary>
        /// <param name = "PageType">Display.PageType (DisplayPageTypeEnum)</param>
        /// <returns>CDS Instance data for the Display Page</returns>
        public IDisplayPage CreatePage(int PageType)
        {
            // A new page is appended after existing pages; its PageId stays 0 until a caller sets
            // it.
            DisplayPage page = new DisplayPage {PageTypeEnum = PageType};
            _displayPagesList.Add(page);
            return page;
        }

        /// <summary>
        ///     Removes the page from the Display.
        /// </summary>
        /// <param name = "page">The Display page.</param>
        public void RemovePage(IDisplayPage page)
        {
            // A page not held by this display is ignored, and only the first matching entry is
            // removed.
            if (_displayPagesList.Contains(page))
            {
                _displayPagesList.Remove(page);
            }
        }
    }
}
