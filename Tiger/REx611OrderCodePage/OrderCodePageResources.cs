/*
 * Gives the order code page its scan and generate button texts from an embedded resource set; the
 * ResourceManager is built on first use and then reused.
 */
namespace DRAVEVIO.FI.REx611OrderCodePage
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the page's texts (OrderCodePageResources.resx).
    /// </summary>
    internal class OrderCodePageResources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("DRAVEVIO.FI.REx611OrderCodePage.OrderCodePageResources", typeof(OrderCodePageResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            // Null, the default, means lookups follow the current UI culture; any value set
            // applies to every text below.
            set { resourceCulture = value; }
        }

        internal static string scan_generate_button_scan
        {
            // Yields null when the key is absent from the resources.
            get { return ResourceManager.GetString("scan_generate_button_scan", resourceCulture); }
        }

        internal static string scan_generate_button_generate
        {
            get { return ResourceManager.GetString("scan_generate_button_generate", resourceCulture); }
        }
    }
}
