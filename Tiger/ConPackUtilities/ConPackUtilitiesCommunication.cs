/*
 * Compresses and decompresses whole files with GZip, and maps a dotted parameter path to a
 * two-letter functional-constraint code such as ST, MX, CF, DC, SP, CO, EX or SE. GZipCompress and
 * GZipDecompress each derive the output file name, open both files, wrap one side in a GZipStream
 * and hand the pair to GZipRun, which copies bytes until the input runs out. Each failure creates
 * a Failure PCMToolMessage and is then rethrown. Both GetFunctionalConstraint overloads give SE to
 * names with the setting-group marker and otherwise pick the code from the fourth dot-separated
 * segment. The overload taking a navigator object adds handling only for a segment of "model" and
 * passes every other name to the two-argument overload. Names that cannot be resolved fall back to
 * EX with an Error message rather than an exception.
 */
using System;
using System.IO;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Members that the device communication (CommunicationHelper, MMSHelper) calls: GZip of the configuration
    /// file and the functional constraint of a parameter. Ported from the RIO counterpart ConPackUtilitiesRIO.
    /// </summary>
    public partial class ConPackUtilities
    {
        #region GZIP Compression/Decompression Methods

        /// <summary>
        /// Writes fileName compressed to fileName plus ".gz" and reports that name through the out
        /// parameter; File.Create replaces any existing file of that name. Every catch rethrows, so
        /// the method returns true whenever it returns, and callers must treat exceptions, not a
        /// false result, as failure. Example: "cfg.xml" produces "cfg.xml.gz".
        /// </summary>
        public static bool GZipCompress(string fileName, out string fileNameAsCompressed)
        {
            bool zipResult = false;
            // Declared outside the try so the finally block can close whichever of the two streams
            // was actually opened.
            Stream input = null;
            Stream output = null;

            try
            {
                // The out name is assigned before any file is touched, so it is set on every path
                // that leaves the method normally.
                fileNameAsCompressed = fileName + ".gz";
                // The source is opened before the target is created, so a missing source throws
                // FileNotFoundException without leaving an empty ".gz" file behind.
                input = File.OpenRead(fileName);
                output = File.Create(fileNameAsCompressed);
                // The GZipStream must be disposed before success is reported, because disposal
                // writes the final compressed block and trailer. With this constructor it also
                // closes output, so the later Close in finally is a repeat call on a closed
                // stream.
                using (System.IO.Compression.GZipStream zip = new System.IO.Compression.GZipStream(output, System.IO.Compression.CompressionMode.Compress)) { GZipRun(input, zip); }
                zipResult = true;
            }
            catch (InvalidDataException eID)
            {
                // Each catch only creates a Failure PCMToolMessage describing the case and
                // rethrows the same exception object, so the exception type the caller sees is
                // unchanged.
                new PCMToolMessage("GZip error: The file being read contains invalid data.", Category.Failure);
                throw eID;
            }
            catch (FileNotFoundException eFNFD)
            {
                // The file-not-found, path-length and directory catches must stay above the
                // IOException catch, since those types derive from IOException and C# rejects a
                // base-type catch placed before a derived one.
                new PCMToolMessage("GZip error: The file specified was not found.", Category.Failure);
                throw eFNFD;
            }

            catch (ArgumentException eArgE)
            {
                new PCMToolMessage("GZip error: The file path is a zero-length string, contains only white space, or contains one or more invalid characters.", Category.Failure);
                throw eArgE;
            }
            catch (PathTooLongException ePTLE)
            {
                new PCMToolMessage("GZip error: The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters.", Category.Failure);
                throw ePTLE;
            }
            catch (DirectoryNotFoundException eDNFE)
            {
                new PCMToolMessage("GZip error: The specified path is invalid, such as being on an unmapped drive.", Category.Failure);
                throw eDNFE;
            }
            catch (IOException eIOE)
            {
                // Takes every IOException subtype not matched by the catches above.
                new PCMToolMessage("GZip error: An I/O error occurred while opening the file.", Category.Failure);
                throw eIOE;
            }
            catch (UnauthorizedAccessException eUAE)
            {
                // UnauthorizedAccessException does not derive from IOException, so its position
                // relative to the I/O catches does not change which block runs.
                new PCMToolMessage("GZip error: Path specified a file that is read-only, the path is a directory, or caller does not have the required permissions.", Category.Failure);
                throw eUAE;
            }
            catch (IndexOutOfRangeException ex)
            {
                new PCMToolMessage("GZip error: You must provide parameters for MyGZip.", Category.Failure);
                throw ex;
            }
            catch (Exception ex)
            {
                // Anything not matched above, such as a NotSupportedException raised by
                // File.OpenRead for the path format, is reported with its own message and
                // rethrown.
                new PCMToolMessage("GZip error: " + ex.Message, Category.Failure);
                throw ex;
            }
            finally
            {
                // Runs on success and on failure alike. Input is closed here because neither
                // GZipRun nor the GZipStream disposes it. If the failure came after File.Create,
                // the partly written target stays on disk.
                if (input != null) input.Close();
                if (output != null) output.Close();
            }
            // Only reached after the whole try block completed, so the value is true here.
            return zipResult;
        }

        /// <summary>
        /// Reverses GZipCompress: reads a GZip file and writes the decoded bytes to a name derived
        /// from fileName, reported through the out parameter and replacing any existing file of
        /// that name. As with compression, errors are reported and rethrown, so a normal return is
        /// always true. A null fileName fails in EndsWith inside the try and leaves through the
        /// general catch.
        /// </summary>
        public static bool GZipDecompress(string fileName, out string fileNameAsDeCompressed)
        {
            bool unZipResult = false;
            Stream input = null;
            Stream output = null;

            try
            {
                // Only the exact all-lower or all-upper extensions are recognised; a mixed form
                // takes the fallback, so "cfg.Gz" becomes "cfg.Gz_decompressed".
                if (fileName.EndsWith(".gz") || fileName.EndsWith(".zip") || fileName.EndsWith(".GZ") || fileName.EndsWith(".ZIP"))
                {
                    // Each later lookup runs only while index is still below 1, so the first
                    // matching extension wins. Example: "cfg.xml.gz" gives index 7 and the output
                    // name "cfg.xml".
                    int index = fileName.EndsWith(".gz") ? fileName.LastIndexOf(".gz") : -1;
                    if (index < 1 && fileName.EndsWith(".zip")) index = fileName.LastIndexOf(".zip");
                    if (index < 1 && fileName.EndsWith(".GZ")) index = fileName.LastIndexOf(".GZ");
                    if (index < 1 && fileName.EndsWith(".ZIP")) index = fileName.LastIndexOf(".ZIP");
                    // A name that is only the extension, such as ".gz", has index 0 and gets
                    // "_decompressed" appended instead of becoming an empty name.
                    if (index > 0) fileNameAsDeCompressed = fileName.Substring(0, index);
                    else fileNameAsDeCompressed = fileName + "_decompressed";
                }
                else fileNameAsDeCompressed = fileName + "_decompressed";

                // A ".zip" name only affects the output name; the content is still decoded as
                // GZip, so data in any other format ends in InvalidDataException from the
                // GZipStream.
                input = File.OpenRead(fileName);
                // The target is created before any data is decoded, so a corrupt source leaves a
                // possibly partial output file behind when the exception propagates.
                output = File.Create(fileNameAsDeCompressed);
                // Here the GZipStream wraps input, so disposing it closes input; output is flushed
                // and closed only by the finally block.
                using (System.IO.Compression.GZipStream unzip = new System.IO.Compression.GZipStream(input, System.IO.Compression.CompressionMode.Decompress)) { GZipRun(unzip, output); }
                unZipResult = true;
            }
            catch (InvalidDataException eID)
            {
                // GZipStream raises InvalidDataException when the bytes are not valid GZip, for
                // example a wrong header or a damaged compressed block.
                new PCMToolMessage("GZip error: The file being read contains invalid data.", Category.Failure);
                throw eID;
            }
            catch (FileNotFoundException eFNFD)
            {
                new PCMToolMessage("GZip error: The file specified was not found.", Category.Failure);
                throw eFNFD;
            }
            catch (ArgumentException eArgE)
            {
                new PCMToolMessage("GZip error: The file path is a zero-length string, contains only white space, or contains one or more invalid characters.", Category.Failure);
                throw eArgE;
            }
            catch (PathTooLongException ePTLE)
            {
                new PCMToolMessage("GZip error: The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters.", Category.Failure);
                throw ePTLE;
            }
            catch (DirectoryNotFoundException eDNFE)
            {
                new PCMToolMessage("GZip error: The specified path is invalid, such as being on an unmapped drive.", Category.Failure);
                throw eDNFE;
            }
            catch (IOException eIOE)
            {
                new PCMToolMessage("GZip error: An I/O error occurred while opening the file.", Category.Failure);
                throw eIOE;
            }
            catch (UnauthorizedAccessException eUAE)
            {
                new PCMToolMessage("GZip error: Path specified a file that is read-only, the path is a directory, or caller does not have the required permissions.", Category.Failure);
                throw eUAE;
            }
            catch (IndexOutOfRangeException ex)
            {
                new PCMToolMessage("GZip error: You must provide parameters for GZIP.", Category.Failure);
                throw ex;
            }

            catch (Exception ex)
            {
                new PCMToolMessage("GZip error: " + ex.Message, Category.Failure);
                throw ex;
            }
            finally
            {
                // Closing output here is what flushes the last decompressed bytes to the file, on
                // success as well as after a failure.
                if (input != null) input.Close();
                if (output != null) output.Close();
            }
            return unZipResult;
        }

        /// <summary>
        /// Copies input to output in 4096-byte chunks until Read returns 0, which marks the end of
        /// the stream. Neither stream is flushed or closed here; that stays with the caller.
        /// Example: a 10000-byte source is read as 4096, 4096 and 1808 bytes, then 0.
        /// </summary>
        private static void GZipRun(System.IO.Stream input, System.IO.Stream output)
        {
            byte[] b = new byte[4096];
            int i;
            while ((i = input.Read(b, 0, b.Length)) != 0)
            {
                // Only the i bytes actually read are written, since Read may return fewer than the
                // buffer holds, especially on the last chunk or from a GZipStream.
                output.Write(b, 0, i);
            }
        }

        #endregion

        /// <summary>
        /// Obtains the Functional Constraint for the particular Parameter
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="isWrite"></param>
        /// <returns></returns>
        public static string GetFunctionalConstraint(string parameterName, bool isWrite)
        {
            // Looks at the four characters just before the last one, ignoring case. Example:
            // "X_SG_1" (length 6) checks Substring(1, 4), which is "_SG_", and matches. Names of
            // five characters or fewer go straight to path parsing, and a null name throws here,
            // outside the try.
            if (parameterName.Length > 5 && string.Compare(parameterName.Substring(parameterName.Length - 5, 4), "_SG_", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // Both branches return SE, so isWrite never changes the result of either overload.
                if (isWrite)
                    return "SE";
                return "SE"; //g_ parameters are only visible for service read/write. Not mapped to any FCs -> defaulted to SE
            }
            else
            {
                string fcData = "";
                // Example: "IED1.AP1.LD0.stVal" splits into four segments, and the fourth,
                // "stVal", selects ST. A name with fewer than four segments makes arrayStr[3]
                // throw IndexOutOfRangeException, which the catch below turns into Error messages
                // and the EX fallback.
                var arrayStr = parameterName.Split('.');
                try
                {
                    fcData = arrayStr[3]; // 0th Index is IED.Name; 1st Index is AccessPointName; 2nd index is LDName

                    // The segment is lowered once, so every case label is written in lower case.
                    // Any value without a label drops to default and then to EX.
                    switch (fcData.ToLowerInvariant())
                    {
                        case "stval":
                            return "ST";
                        case "setmag":
                            return "SP";
                        case "d":
                            return "DC";
                        case "minval":
                            return "CF";
                        case "stepsize":
                            return "CF";
                        case "setval":
                            return "SP";
                        case "general":
                            return "ST";
                        // For the phase values the fifth segment decides. If it is units, db,
                        // zeroDb or rangeC the code is CF, any other fifth segment gives MX, and a
                        // name ending at the phase itself gives ST. Example: "I.A.L.phsA.db" gives
                        // CF, and "I.A.L.phsA.cVal" gives MX.
                        case "phsa":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        // Same fifth-segment rule as phsa; phsc, phsab, phsbc and phsca below
                        // repeat it too.
                        case "phsb":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        case "phsc":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        // Unlike the other phase names, neut has no fifth-segment check and always
                        // maps to ST.
                        case "neut":
                            return "ST";
                        case "phsab":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        case "phsbc":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        case "phsca":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        case "instmag":
                            return "MX";
                        case "db":
                            return "CF";
                        case "rangec":
                            return "CF";
                        case "dirphsa":
                            return "ST";
                        case "dirphsb":
                            return "ST";
                        case "dirphsc":
                            return "ST";
                        case "actval":
                            return "ST";
                        case "maxval":
                            return "CF";
                        case "q":
                            return "ST";
                        // For t the third segment, not the fifth, decides: the three MaxAmps names
                        // give MX and every other value gives ST. arrayStr[2] is always in range
                        // here because arrayStr[3] was already read.
                        case "t":
                            if (string.Compare(arrayStr[2], "MaxAmps1", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "MX";
                            else if (string.Compare(arrayStr[2], "MaxAmps2", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "MX";
                            else if (string.Compare(arrayStr[2], "MaxAmps3", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "MX";
                            else
                                return "ST";
                        case "dirgeneral":
                            return "ST";
                        case "oper":
                            return "CO";
                        case "ctlmodel":
                            return "CF";
                        case "vendor":
                            return "DC";
                        case "swrev":
                            return "DC";
                        case "hwrev":
                            return "DC";
                        case "configrev":
                            return "DC";
                        case "ldns":
                            return "DC";
                        case "mag":
                            return "MX";
                        case "units":
                            return "CF";
                        case "cval":
                            return "MX";
                        case "range":
                            return "MX";
                        case "sbow":
                            return "CO";
                        case "cancel":
                            return "CO";
                        case "stseld":
                            return "ST";
                        case "actsg":
                            return "SP";
                        case "editsg":
                            return "SP";
                        case "cnfedit":
                            return "SP";
                        case "sbotimeout":
                            return "CF";
                        case "opertimeout":
                            return "CF";
                        // res, c1, c2 and c3 use the same CF/MX rule as the phase names but have
                        // no length guard. A name ending at this segment therefore makes
                        // arrayStr[4] throw, and the catch turns it into EX rather than ST.
                        case "res":
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        case "c1":
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        case "c2":
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        case "c3":
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        case "pulseconfig":
                            return "CF";
                        case "sernum":
                            return "DC";
                        // Only a third segment of phynam yields DC; any other value is EX here.
                        // The navigator overload handles model itself and never reaches this case.
                        case "model":
                            if (string.Compare(arrayStr[2], "phynam", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "DC";
                            return "EX";
                        case "tmoffset":
                            return "DC";
                        // This long run of explicit EX cases returns the same code as the default
                        // path, but without creating the Couldn't resolve message.
                        case "eip":
                            return "EX";
                        case "eipsubnet":
                            return "EX";
                        case "eipgateway":
                            return "EX";
                        case "eipfront":
                            return "EX";
                        case "elang":
                            return "EX";
                        case "eswdate":
                            return "EX";
                        case "eswnum":
                            return "EX";
                        case "eproddate":
                            return "EX";
                        case "ecatnum":
                            return "EX";
                        case "eordnum":
                            return "EX";
                        case "econfname":
                            return "EX";
                        case "ebayname":
                            return "EX";
                        case "emacaddr":
                            return "EX";
                        case "emacaddr1":
                            return "EX";
                        case "ecustomer":
                            return "EX";
                        case "estreet":
                            return "EX";
                        case "ehousenum":
                            return "EX";
                        case "ezip":
                            return "EX";
                        case "ecity":
                            return "EX";
                        case "estate":
                            return "EX";
                        case "ecountry":
                            return "EX";
                        case "eiedname":
                            return "EX";
                        case "pwdadmin":
                            return "EX";
                        case "pwdeng":
                            return "EX";
                        case "pwdoper":
                            return "EX";
                        case "pwdview":
                            return "EX";
                        case "eartnum":
                            return "EX";
                        case "eteststatid":
                            return "EX";
                        case "etesterid":
                            return "EX";
                        case "emandate":
                            return "EX";
                        case "etestdate":
                            return "EX";
                        case "time":
                            return "EX";
                        case "date":
                            return "EX";
                        case "timespring":
                            return "EX";
                        case "datespring":
                            return "EX";
                        case "offsetspring":
                            return "EX";
                        case "dayspring":
                            return "EX";
                        case "timeautumn":
                            return "EX";
                        case "dateautumn":
                            return "EX";
                        case "dayautumn":
                            return "EX";
                        case "setpara":
                            return "SP";
                        case "setparb":
                            return "SP";
                        case "setparc":
                            return "SP";
                        case "setpard":
                            return "SP";
                        case "setpare":
                            return "SP";
                        case "blockin":
                            return "EX";
                        case "eipsntppri":
                            return "EX";
                        case "eipsntpsec":
                            return "EX";
                        case "clientip1":
                            return "EX";
                        case "clientip2":
                            return "EX";
                        case "clientip3":
                            return "EX";
                        case "clientip4":
                            return "EX";
                        case "clientip5":
                            return "EX";
                        case "clientip6":
                            return "EX";
                        case "clientip7":
                            return "EX";
                        case "clientip8":
                            return "EX";
                        case "clientip9":
                            return "EX";
                        case "clientip10":
                            return "EX";
                        case "maxmbtcpclients":
                            return "EX";
                        case "tcpclientwrauth":
                            return "EX";
                        case "ctrlstructpasswd1":
                            return "EX";
                        case "ctrlstructpasswd2":
                            return "EX";
                        case "ctrlstructpasswd3":
                            return "EX";
                        case "ctrlstructpasswd4":
                            return "EX";
                        case "ctrlstructpasswd5":
                            return "EX";
                        case "ctrlstructpasswd6":
                            return "EX";
                        case "ctrlstructpasswd7":
                            return "EX";
                        case "ctrlstructpasswd8":
                            return "EX";
                        case "evidselection":
                            return "EX";
                        case "uselocaltime":
                            return "EX";
                        case "valwtr":
                            return "ST";
                        // Unknown values leave the switch and fall through to the Error message
                        // and EX below.
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Reports the exception text, mostly from an index past the end of arrayStr.
                    // Execution then continues to the same fallback as an unknown value, so this
                    // path creates two Error messages.
                    PCMToolMessage msgWarning = new PCMToolMessage(string.Format("GetFunctionalConstraint : {0}", e.Message), Category.Error);
                }
                PCMToolMessage msg = new PCMToolMessage("Couldn't resolve FC for " + parameterName, Category.Error);
                // EX is the fallback for anything not resolved, so failures of the lookups inside
                // the try reach the caller as a code, not as an exception.
                return "EX";
            }
        }

        /// <summary>
        /// Obtains the Functional Constraint for the particular Parameter
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="isWrite"></param>
        /// <returns></returns>
        public static string GetFunctionalConstraint(string parameterName, bool isWrite, IPCMNavigatorStructureObject nso)
        {
            // Same setting-group check as the two-argument overload. Such names therefore never
            // reach the model handling or the lookups on nso.
            if (parameterName.Length > 5 && string.Compare(parameterName.Substring(parameterName.Length - 5, 4), "_SG_", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (isWrite)
                    return "SE";
                return "SE"; //g_ parameters are only visible for service read/write. Not mapped to any FCs -> defaulted to SE
            }
            else
            {
                string fcData = "";
                // The split is done here only to recognise model; for every other segment the
                // two-argument overload parses the name again.
                var arrayStr = parameterName.Split('.');
                try
                {
                    fcData = arrayStr[3]; // 0th Index is IED.Name; 1st Index is AccessPointName; 2nd index is LDName

                    // Only a fourth segment of model, in any letter case, is handled here; all
                    // other names go to the two-argument overload. That overload catches its own
                    // failures, so they come back as EX instead of reaching the catch below.
                    if (string.Compare(fcData.ToLowerInvariant(), "model", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // The comparison ignores case, so PhyNam or PHYNAM also returns DC without
                        // consulting nso.
                        if (string.Compare(arrayStr[2], "phynam", StringComparison.InvariantCultureIgnoreCase) == 0) // Extract IED Name
                        {
                            return "DC"; // DC so it can be read online, phynam of LD under DRAVEVIO/Communication/P0 gets returned 
                        }
                        else if (string.Compare(arrayStr[2], "EEName", StringComparison.InvariantCultureIgnoreCase) == 0) // Extract ID String Ex: ID_DRAVEVIO-v611-01-3-000
                        {
                            // Needs the order-code version data of nso. When it is null, control
                            // falls out of this branch, leaves the try and ends at the Couldn't
                            // resolve message with EX.
                            OrderCodeVersionInfo orderCodeVersionData = GetOrderCodeVersionInfo(nso);
                            if (orderCodeVersionData != null)
                            {
                                string iedType = "";
                                // If no parent IED is found, or it lacks an IEDType property,
                                // iedType stays empty, the type test fails and EEName resolves to
                                // EX.
                                IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
                                if (iedNso != null && iedNso.Dso.HasProperty("IEDType"))
                                    iedType = iedNso.Dso.GetPropertyValue("IEDType").ToString();
                                // DC only for the one IEDType compared here at ConPack_Version 1.0
                                // or 1.1; every other type or version gets EX. Example: that type
                                // at version 1.1 gives DC, at version 1.2 gives EX.
                                if (string.Compare(iedType, "REF615", StringComparison.InvariantCultureIgnoreCase) == 0 &&
                                    (string.Compare(orderCodeVersionData.ConPack_Version, "1.0", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                    string.Compare(orderCodeVersionData.ConPack_Version, "1.1", StringComparison.InvariantCultureIgnoreCase) == 0))
                                    return "DC"; // Not supported by firmware
                                else
                                    return "EX"; // Reading it in firmware (+611 (and >611 <615) & >=615) of LD DRAVEVIO/Communication/P0 returns an error which proves it is not supported. visible only offline.
                            }
                        }
                        else
                        {
                            // For model under any other third segment the same version data is
                            // fetched, but a null result returns EX directly, without the Couldn't
                            // resolve message.
                            OrderCodeVersionInfo orderCodeVersionData = GetOrderCodeVersionInfo(nso);
                            if (orderCodeVersionData != null)
                            {
                                string iedType = "";
                                // Same parent lookup as above; here an empty iedType leads to DC.
                                IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
                                if (iedNso != null && iedNso.Dso.HasProperty("IEDType"))
                                    iedType = iedNso.Dso.GetPropertyValue("IEDType").ToString();

                                // The rule is narrower than for EEName: only the compared IEDType
                                // at exactly version 1.0 gets EX. Version 1.1 of that type, and
                                // all other types, get DC.
                                if (string.Compare(iedType, "REF615", StringComparison.InvariantCultureIgnoreCase) == 0 &&
                                    string.Compare(orderCodeVersionData.ConPack_Version, "1.0", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    return "EX"; // Not supported by firmware
                                else
                                    return "DC"; // Model, seems to be required to read (if read succeds = 200 ->fail, if not succeed !+-200 -> success)
                            }
                            // Reached only when no order-code version data exists for nso.
                            return "EX";
                        }
                    }
                    else
                        return GetFunctionalConstraint(parameterName, isWrite);

                }
                catch (Exception e)
                {
                    // Catches failures in the model handling, such as a name with fewer than four
                    // segments or an exception from the lookups on nso. After reporting it, the EX
                    // fallback below applies.
                    PCMToolMessage msgWarning = new PCMToolMessage(string.Format("GetFunctionalConstraint : {0}", e.Message), Category.Error);
                }
                // Shared fallback for an exception caught here and for EEName without version
                // data.
                PCMToolMessage msg = new PCMToolMessage("Couldn't resolve FC for " + parameterName, Category.Error);
                return "EX";
            }
        }
    }
}
