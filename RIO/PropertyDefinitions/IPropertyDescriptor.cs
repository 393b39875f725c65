/*
 * Declares the product metadata a descriptor supplies. This includes the enum types for device
 * type and revision and their defaults, version strings looked up per revision object, product
 * type names and an instance count.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions
{
    public interface IPropertyDescriptor
    {
        Type GetTypeEnum();
        Type GetRevisionEnum();

        object GetDefaultType();
        object GetDefaultRevision();

        bool IsAnsi();

        String IedTypeName { get; }

        String DefaultOrderCode { get; }

        String CurrentVersion { get; }


        String GetDataVersion(String version);

        String GetIedVersion(Object iedRevision);

        String GetConnPackVersion(Object iedRevision);

        String GetOrderCodeVersion(Object iedRevision);

        String[] ProductTypes { get; }

        int Iec101_104InstanceCount { get; }
    }
}
