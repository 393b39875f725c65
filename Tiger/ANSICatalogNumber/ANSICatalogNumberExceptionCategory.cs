/*
 * Defines nine named categories, from Debug to ConfigurationFileNotFound, as plain enum values.
 */
using System;
using System.Diagnostics;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    public enum ANSICatalogNumberExceptionCategory
    {
        Debug, Error, Exception, Fatal, Message,
        Undefined, Warning, Configuration, ConfigurationFileNotFound
    }
}
