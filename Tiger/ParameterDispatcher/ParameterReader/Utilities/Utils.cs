/*
 * Static helpers read IED and function properties from navigator structure objects, cast an
 * object's PCM type to an interface, parse strings, and save or load binary files.
 * GetNumberOfSettingGroups chains GetParentIed and GetOrderCodeFromNso: it climbs to the IED
 * first, reads its order code, then inspects one character of it. The property readers return an
 * empty string or yield nothing when a property is absent, so callers must handle empty results
 * rather than null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace ParameterDispatcher.ParameterReader.Utilities
{
    internal static class Utils
    {
        #region Private members

        /// <summary>
        /// Separator placed between function IDs inside one FunctionID value; Split takes it as an
        /// array to use the string-separator overload.
        /// </summary>
        private static readonly string[] _functionIdSeparator = new[] { "|PSTFilterFBRevSeparatorCOM600|" };

        #endregion Private members

        #region Member methods

        public static string GetFunctionIdFromNso( IPCMNavigatorStructureObject nso )
        {
            // An empty string is returned when the object has no FunctionID property; a property
            // value that is not a string makes the cast throw.
            string functionId = string.Empty;

            if (nso.Dso.HasProperty( "FunctionID" ))
            {
                functionId = (string)nso.Dso.GetPropertyValue( "FunctionID" );
            }

            return functionId;
        }

        public static T PCMObjectTypeAs<T>( IPCMNavigatorStructureObject nso )
            where T : class
        {
            if (nso == null)
            {
                throw new ArgumentNullException( "nso" );
            }
            if (typeof( T ).IsInterface == false)
            {
                throw new ArgumentException( "Generic type T is not an interface." );
            }

            var castedObj = nso.PCMObjectType as T;
            // Null covers both a PCMObjectType that does not implement T and a null PCMObjectType;
            // either case throws rather than returning null.
            if (castedObj == null)
            {
                throw new Exception( string.Format( "PCMObjectType does not implement the \"{0}\" interface.", typeof( T ) ) );
            }

            return castedObj;
        }

        /// <summary>
        /// Gets all function names inside FunctionID property.
        /// </summary>
        /// <param name="lnNso">Obj to look for name.</param>
        /// <returns>Function names in <see cref="string"/> collection.</returns>
        public static IEnumerable<string> GetFunctionNames( IPCMNavigatorStructureObject lnNso )
        {
            var functionId = string.Empty;
            // Reads FunctionID from the named property table, unlike GetFunctionIdFromNso, which
            // passes no table name.
            if (lnNso.Dso.HasProperty( "FunctionID", "DRAVEVIOParameterDataPropertyTable" ))
            {
                functionId = (string)lnNso.Dso.GetPropertyValue( "FunctionID", "DRAVEVIOParameterDataPropertyTable" );
            }

            // Being an iterator, this method reads the property only when enumeration starts; an
            // absent or empty value yields no names.
            if (string.IsNullOrEmpty( functionId ))
            {
                yield break;
            }

            // Example: "A", the full separator, then "B" yields "A" and "B"; a value without the
            // separator yields itself as a single item.
            var functionIdItems = functionId.Split( _functionIdSeparator, StringSplitOptions.RemoveEmptyEntries );
            // The split result is empty only when the value consists solely of separators; the raw
            // string is then yielded as one name.
            if (functionIdItems.IsEmpty())
            {
                yield return functionId;
                yield break;
            }

            foreach (var functionIdItem in functionIdItems)
            {
                yield return functionIdItem;
            }
        }

        public static string GetOrderCodeFromNso( IPCMNavigatorStructureObject iedNso )
        {
            var orderCode = string.Empty;
            if (iedNso.Dso.HasProperty( "OrderCode" ))
            {
                orderCode = (string)iedNso.Dso.GetPropertyValue( "OrderCode" );
           }

            return orderCode;
        }

        /// <summary>
        /// Parse value and default on fail.
        /// </summary>
        /// <typeparam name="T">System type.</typeparam>
        /// <param name="inValue">Value to convert.</param>
        /// <returns>Converted value or default value on fail.</returns>
        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Catch triggered by \"notsupportedexception\" and \"exception\"." )]
        public static T TryParseOrDefault<T>( string inValue )
        {
            var converter = TypeDescriptor.GetConverter( typeof( T ) );
            var tmpReturnValue = default( T );
            try
            {
                // Conversion uses the invariant culture, so "1.5" parses as 1.5 for double
                // whatever the current culture is.
                tmpReturnValue = (T)converter.ConvertFromString( null, CultureInfo.InvariantCulture, inValue );
            }
            catch (Exception)
            {
                var exc = new PCMToolMessage( string.Format( "Failed to convert string \"{0}\" to {1}.", inValue, typeof( T ) ), Category.Error );
            }

            // On any conversion failure the result is default(T), e.g. 0 for int given "abc",
            // which cannot be told apart from a parsed "0".
            return tmpReturnValue;
        }

        public static int GetNumberOfSettingGroups( IPCMNavigatorStructureObject nso )
        {
            if (nso == null)
            {
                throw new ArgumentNullException( "nso" );
            }

            //Overloaded method defined in ConpackUtilities, here we want to look for an Ied parent.
            IPCMNavigatorStructureObject iedNso = GetParentIed( nso );

            string orderCode = GetOrderCodeFromNso( iedNso );

            // The order code must have at least 18 characters or Substring throws; only the
            // character at index 17 is read.
            string settgroupNumber = orderCode.Substring( 17, 1 );
            // Ordinal comparison: "D" or any later character such as "E" gives 6 groups, while "C"
            // or a digit, which sorts before letters, gives 4.
            if (string.CompareOrdinal( settgroupNumber, "D" ) >= 0)
            {
                return 6;
            }

            return 4;
        }

        public static void Serialize<T>( T data, string path )
        {
            if (typeof( T ).IsSerializable == false && typeof( T ) is System.Runtime.Serialization.ISerializable == false)
            {
                throw new InvalidOperationException( "A serializable Type is required" );
            }

            // FileMode.Create overwrites an existing file, and the file stays created even if
            // serialization then fails.
            using (var stream = new FileStream( path, FileMode.Create ))
            {
                var formatter = new BinaryFormatter();
                try
                {
                    formatter.Serialize( stream, data );
                }
                catch (Exception ex)
                {
                    Debug.WriteLine( ex.Message );
                    // The message goes to debug output first, and the original exception is
                    // rethrown with its stack trace intact.
                    throw;
                }
            }
        }

        /// <summary>
        /// Deserialize a binary file with the specified path and converts it with the specified type.
        /// </summary>
        /// <typeparam name="T">The type of the serialized data</typeparam>
        /// <param name="path">Path of the serialized file</param>
        /// <returns>The deserialized data</returns>
        public static T Deserialize<T>( string path )
        {
            // Open throws when the file is missing, and the cast throws when the stored object is
            // not a T.
            using (var stream = new FileStream( path, FileMode.Open ))
            {
                var formatter = new BinaryFormatter();
                return (T)formatter.Deserialize( stream );
            }
        }

        /// <summary>
        /// Calls to this method are removed, argument evaluation included, in builds without the
        /// DEBUG symbol, so the product check runs only in debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        public static void ThrowIfRunningUnsupportedProduct( IPCMNavigatorStructureObject iedNso, string correctProduct )
        {
            // Can be used to make sure which product a method is supposed to be used from. 
            if (iedNso.Kernel.ProductFamilyCode != correctProduct)
            {
                throw new InvalidOperationException( string.Format( "Product \"{0}\" is not supported. This method is supposed to be used only in product \"{1}\".", iedNso.Kernel.ProductFamilyCode, correctProduct ) );
            }
        }

        public static IPCMNavigatorStructureObject GetParentIed( IPCMNavigatorStructureObject nso )
        {
            // An IED object is its own parent IED, so callers can pass either an IED or any object
            // beneath one.
            if (nso.Dso.DataStructureObjectType == DataStructureObjectType.IED)
            {
                return nso;
            }

            var iedNso = nso.GetParent( DataStructureObjectType.IED );
            if (iedNso == null)
            {
                // With no IED ancestor this throws instead of returning null, so callers never
                // receive a null IED.
                throw new Exception( "Could not find parent IED nso." );
            }

            return iedNso;
        }

        #endregion Member methods
    }
}
