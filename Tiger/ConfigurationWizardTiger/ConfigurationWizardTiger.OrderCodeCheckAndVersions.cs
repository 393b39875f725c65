/*
 * Validates an order code entered for a navigator structure object, and reads version data for
 * that object's device type. CheckOrdercode writes the code onto the object, rebuilds the
 * OrderNumber held by ConPackUtilities from the object, then applies the per-field check in
 * IsValidOrderCodeDigits and the combined rules. IsValidOrderCodeDigits reads that OrderNumber, so
 * it must not run before the OrderNumber is set up. GetIedVersions takes the type name, the
 * package version and the supported device versions from the object's property descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;

using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;

using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.ConnPackInterfaces.Services;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    public partial class ConfigurationWizardTiger : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        internal bool CheckOrdercode(IPCMNavigatorStructureObject nso, string orderCode)
        {
            bool bResult = false;
            string beforeOrdercode = string.Empty;

            // Both fields are assigned before the try block, so they keep these objects even when
            // validation fails.
            iedNso = GetParentIEDNso(nso);
            this.nso = nso;

            try
            {
                // The old value is kept so it can be put back after an exception. If there was
                // none, or it was empty, a failed check leaves the new code on the object.
                if (nso.Dso.HasProperty("OrderCode")) beforeOrdercode = nso.Dso.GetPropertyValue("OrderCode").ToString();
                // The new code is written onto the object before the OrderNumber is rebuilt from
                // that same object.
                nso.Dso.SetPropertyValue("OrderCode", orderCode);
                ConPackUtilities.OrderNumber = new OrderNumber();
                ConPackUtilities.OrderNumber.Init_OrderCodeData(nso);

                // The && skips the rule check if any field fails. A code shorter than 18
                // characters makes Substring throw. That exception is caught below, so the method
                // returns false.
                if (IsValidOrderCodeDigits(orderCode) && ConPackUtilities.OrderNumber.IsValidRules(orderCode))
                    bResult = true;
            }
            catch (Exception e)
            {
                // The error is reported as a tool message and the result stays false.
                new PCMToolMessage("CheckOrderInformation: " + e.Message, Category.toolError);
                if (beforeOrdercode != string.Empty) nso.Dso.SetPropertyValue("OrderCode", beforeOrdercode);
            }

            return bResult;
        }

        internal bool IsValidOrderCodeDigits(string orderCode)
        {
            // Note the inversion: a true from CheckFieldValidity rejects the code. Fields take
            // fixed positions in 18 characters, for example HardwareType at indexes 4–5 and
            // VariantCode at 16–17. Characters after index 17 are never checked.
            if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.FunctionType, orderCode.Substring(0, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.Configuration, orderCode.Substring(1, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.ApplicationConfiguration, orderCode.Substring(2, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.Language, orderCode.Substring(3, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.HardwareType, orderCode.Substring(4, 2))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.Type, orderCode.Substring(6, 2))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.OptionalApplication, orderCode.Substring(8, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.Coating, orderCode.Substring(9, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.Casing, orderCode.Substring(10, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.Display, orderCode.Substring(11, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.Indication, orderCode.Substring(12, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.FrameType, orderCode.Substring(13, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.ConditionalBOMCode, orderCode.Substring(14, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.SpecialRequirementCode, orderCode.Substring(15, 1))) return false;
            else if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.VariantCode, orderCode.Substring(16, 2))) return false;

            // Reached only when no field check returned true.
            return true;
        }

        internal void GetIedVersions(IPCMNavigatorStructureObject nso, out string iedTypeName, out string conpackVersion, out List<string> supportedIedVersions)
        {
            IPropertyDescriptorBroker broker = (IPropertyDescriptorBroker)nso.PCMObjectType;
            IPropertyDescriptor descriptor = broker.GetDescriptor();
            iedTypeName = descriptor.IedTypeName;
            // The descriptor's version is a fallback. It is replaced when the kernel returns
            // package info for this object type.
            conpackVersion = descriptor.CurrentVersion;
            ConnPackInfo info = nso.Kernel.GetConnPackInfo(nso.PCMObjectType);
            if (info != null)
                conpackVersion = info.Version.ToString();

            supportedIedVersions = new List<string>();

            // Adds one entry for each name of the revision enum, ordered by enum value. Equal
            // device versions are not merged.
            foreach (string currentVer in Enum.GetNames(descriptor.GetRevisionEnum()))
            {
                supportedIedVersions.Add(descriptor.GetIedVersion(currentVer));
            }
        }
    }
}
