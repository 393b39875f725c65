/*
 * Builds the CommonSA function-block description element for a COM600 IED, taking it from one of
 * two sources. When the IED has no order code, the function designs in the connectivity package's
 * application design file are merged into a temporary file and the element is read from that.
 * Otherwise it comes from the IED's output SCL configuration file. Building the path to the
 * application design also stores the chosen design version on the IED object type, so later
 * readers of the application data version see it.
 */
using System;
using System.IO;
using System.Xml.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.PCMInterfaces;

namespace ParameterDispatcher.ParameterReader.MetadataProvider.COM600
{
    internal class ComParameterMetadataProvider : Common.ParameterMetadataProvider
    {
        public ComParameterMetadataProvider(IPCMNavigatorStructureObject iedNso)
            : base(iedNso)
        {
            Utilities.Utils.ThrowIfRunningUnsupportedProduct(iedNso, "COM600");
        }

        /// <summary>
        /// Both branches parse with XCommonSaFbDescription.Load, so each returns the first Private
        /// element whose type is DRAVEVIO_CommonSA_FBDescription, or throws when there is none.
        /// </summary>
        protected override XElement LoadCommonSaElement()
        {
            XElement commonSaFbDesc;
            if (IsCidImport())
            {
                string completeFile = GetCompleteFilePath();
                // The merged output goes to a new randomly named file in the temp folder, which is
                // deleted again once it has been loaded.
                string mergedDesign = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

                FunctionDesignUtils.MergeFunctionDesigns(completeFile, mergedDesign);
                commonSaFbDesc = XCommonSaFbDescription.Load(mergedDesign);
                if (File.Exists(mergedDesign)) File.Delete(mergedDesign);
            }
            else
            {
                var confFileManager = new ConfigurationFileManager(IedNso);
                var filePath = confFileManager.GetConfigurationFilePath(ConfigurationFile.OutputSCL);
                return XCommonSaFbDescription.Load(filePath);
            }
            return commonSaFbDesc;
        }

        private string GetCompleteFilePath()
        {
            // The version is cached before the path is returned, so a caller of this method always
            // has the application data version set. Example: package path P with design name 2.1
            // gives P/Application Designs/2.1/pc00_complete.xml.
            ConnPackInfo info = IedNso.Kernel.GetConnPackInfo(IedNso.PCMObjectType);
            string appDesignName = GetIedVersion(info);
            CacheIedVersion(appDesignName);
            return Path.Combine(info.Path, "Application Designs", appDesignName, "pc00_complete.xml");
        }

        private void CacheIedVersion(string version)
        {
            var sApplicationDataVersionBroker = IedNso.PCMObjectType as IApplicationDataVersionBroker;
            if (sApplicationDataVersionBroker == null)
            {
                // The version cannot be recorded without this interface, so the lookup stops here
                // instead of going on with an unrecorded version.
                throw new InvalidOperationException("PCMObjectType does not implement IApplicationDataVersionBroker.");
            }
            sApplicationDataVersionBroker.SetApplicationDataVersion(IedNso, version);
        }

        private string GetIedVersion(ConnPackInfo info)
        {
            string appDesignName;
            if (IsPlatformConnPack())
            {
                appDesignName = info.Version.ToString(2);
            }
            else
            {
                appDesignName = ConPackUtilities.GetSelectedApplicationDesign(IedNso);
            }
            return appDesignName;
        }

        private bool IsPlatformConnPack()
        {
            var sIedTypeDescriptor = IedNso.PCMObjectType as IPropertyDescriptorBroker;
            if (sIedTypeDescriptor == null)
            {
                // An object type that does not expose a property descriptor is treated like a
                // "TPC" IED, so it takes the package version branch.
                return true;
            }
            IPropertyDescriptor sIedTypeProperties = sIedTypeDescriptor.GetDescriptor();
            string iedTypeName = sIedTypeProperties.IedTypeName;
            return iedTypeName == "TPC";
        }

        private bool IsCidImport()
        {
            string orderCode = Utilities.Utils.GetOrderCodeFromNso(IedNso);
            // A null or empty order code selects the merge path in LoadCommonSaElement.
            return string.IsNullOrEmpty(orderCode);
        }
    }
}
