/*
 * Helpers of ConPackUtilitiesRIO for exporting IED configuration and for writing the display
 * configuration. The export path moves the exported files into a per-project folder, merges any
 * earlier archive of that folder back in, re-zips it with SharpZipLib and deletes the folder;
 * CreateZip, DirExplore, UnZipFiles and IsPathInsideFolder serve that path.
 * DoWriteDisplayConfigurationToIED loads display node signal ids once and fetches the device file
 * over FTP or copies it locally. It then writes the display data into that file through
 * WriteGdeToSclFile and sends the file and related parameters to the IED. Smaller helpers parse
 * position parameter XML, rewire function block connections and look up signal names in the AD
 * file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using ICSharpCode.SharpZipLib.Zip;
using IIED = DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED;
using System.IO;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region ConPackUtilities API
        /// <summary>
        /// Gets the parameter dictionary.
        /// </summary>
        /// <param name="fielPath">The parameterXML file.</param>
        /// <param name="positionModuleList">The module list with its "position" id as Key and "type" attribute as value.</param>
        /// <returns>
        /// Parameter group name as Key, and its value as Value
        /// </returns>
        private static Dictionary<string, string> GetParameterDictionary(string fielPath, out Dictionary<string, string> positionModuleList)
        {
            // Keys are built from the position type, the LN number and the parameter name, with
            // the channel id inserted for channel parameters. The first value seen for a key is
            // kept and later duplicates are ignored.
            Dictionary<string, string> parameterList = new Dictionary<string, string>();
            positionModuleList = new Dictionary<string, string>();

            XmlDocument xmlDoc = new XmlDocument();
            const string xPathQuery = "/IED/Position";
            xmlDoc.PreserveWhitespace = false;
            xmlDoc.Load(fielPath);

            XmlNodeList nodelist = xmlDoc.SelectNodes(xPathQuery);
            if (nodelist != null)
            {
                foreach (XmlNode node in nodelist)
                {
                    if (node.Attributes != null)
                    {
                        string positionType = node.Attributes["type"].Value;
                        string positionNum = node.Attributes["id"].Value;
                        // The LN number comes from the first child only when that child has
                        // name="LNNO", otherwise "0" is used. Example: a Position with type="T"
                        // and id="3" holding P LNNO=2, P Gain=5 and a Channel with id="1" holding
                        // P Offset=0 gives the keys T_2_LNNO, T_2_Gain and T_2_1_Offset.
                        XmlAttributeCollection xmlAttributeCollection = node.ChildNodes[0].Attributes;
                        string positionLN = xmlAttributeCollection != null && xmlAttributeCollection["name"] != null && xmlAttributeCollection["name"].Value.Equals("LNNO")
                            ? node.ChildNodes[0].InnerText
                            : "0";

                        // Dictionary.Add throws ArgumentException if two positions share the same
                        // id attribute.
                        positionModuleList.Add(positionNum, positionType);
                        foreach (XmlNode node2 in node.ChildNodes)
                        {
                            // Direct P children become position-level parameters, and this
                            // includes the LNNO entry itself.
                            if (node2.Name.Equals("P"))
                            {
                                if (node2.Attributes != null)
                                {
                                    string key = positionType + "_" + positionLN + "_" + node2.Attributes["name"].Value;
                                    if (!parameterList.ContainsKey(key))
                                    {
                                        parameterList.Add(positionType + "_" + positionLN + "_" + node2.Attributes["name"].Value, node2.InnerText);
                                    }
                                }
                            }

                            // A P node also reaches this check after being added and is skipped
                            // here, as is any other node that is not a Channel.
                            if (!node2.Name.Equals("Channel"))
                            {
                                continue;
                            }

                            // A channel without attributes is keyed with channel id "0".
                            string channelId = node2.Attributes != null ? node2.Attributes["id"].Value : "0";

                            // The query is evaluated lazily, so the ContainsKey filter runs just
                            // before each element reaches the loop body. A repeated parameter name
                            // within one channel is therefore skipped, rather than making Add
                            // throw.
                            foreach (XmlNode xmlNode in from param in node2.ChildNodes.Cast<XmlNode>().Where(param => param.Name.Equals("P"))
                                                        where param.Attributes != null
                                                        select new { param, key = positionType + "_" + positionLN + "_" + channelId + "_" + param.Attributes["name"].Value} into
                                                        b
                                                        where !parameterList.ContainsKey(b.key)
                                                        select b.param)
                            {
                                if (xmlNode.Attributes != null)
                                {
                                    parameterList.Add(positionType + "_" + positionLN + "_" + channelId + "_" + xmlNode.Attributes["name"].Value, xmlNode.InnerText);
                                }
                            }
                        }
                    }
                }
                // Both returns give the same dictionary. When no Position elements are found, both
                // it and positionModuleList stay empty.
                return parameterList;
            }

            return parameterList;
        }

        /// <summary>
        /// Connects to work sheet.
        /// </summary>
        /// <param name="app">The application.</param>
        /// <param name="fb">The fb.</param>
        /// <param name="wrkSheetName">Name of the WRK sheet.</param>
        public void ConnectToWorkSheet(IApplication app, IConnectableObject fb, string wrkSheetName)
        {
            // A null or empty name selects the first worksheet. Otherwise the first worksheet
            // whose name matches exactly (invariant culture) is taken. A name that matches no
            // worksheet makes the [0] index on the empty list throw ArgumentOutOfRangeException.
            var wrkSheet = string.IsNullOrEmpty(wrkSheetName)
                               ? app.Worksheets[0]
                               : app.Worksheets.Where(wrkSht => wrkSht.Name.Equals(wrkSheetName, StringComparison.InvariantCulture)).ToList()[0];
            if (wrkSheet != null)
            {
                var wrkConObject = wrkSheet as IConnectableObject;
                // The worksheet is the object that connects, and the function block is passed to
                // it as the target.
                wrkConObject.Connect(fb);
            }
        }

        /// <summary>
        /// Removes the gde connections of Function block.
        /// </summary>
        /// <param name="fb">The function block.</param>
        public void RemoveConnectionsOfFB(IFunctionBlock fb)
        {
            // remove all FB input connections
            foreach (var signal in fb.GetSignals(Direction.Input))
            {
                // Each input signal is handled as its own connectable object, so its links are
                // cleared separately from the block's own links.
                if ((signal as IConnectableObject).IsConnected())
                {
                    (signal as IConnectableObject).DisconnectAll();
                }
            }

            // remove all FB output connections
            if ((fb as IConnectableObject).IsConnected())
            {
                (fb as IConnectableObject).DisconnectAll();
            }

            // remove all the old worksheet connections
            var fbConnObject = fb as IConnectableObject;
            // Worksheet links are removed by asking each worksheet source to disconnect the block.
            // A null source list means there is nothing to remove.
            var fbSourceObjs = fbConnObject.GetSourceObjects();
            if (fbSourceObjs != null)
            {
                fbSourceObjs.Where(connObject => connObject is IWorksheet)
                           .ForEach(connObject => connObject.Disconnect(fbConnObject));
            }
        }

        /// <summary>
        /// Moves the exported configuration files to the export directory, zips it and deletes the temporary files
        /// </summary>
        /// <param name="nso">PCM600 navigator structure tree node</param>
        /// <returns>A boolean value indicating the operation result.</returns>
        public static bool ZipCompress(IPCMNavigatorStructureObject nso)
        {
            // zip becomes true only after the archive is written and the folder deleted. Every
            // catch below rethrows, so the method either returns true or throws.
            bool zip = false;
            byte[] data = new byte[4096];//buff
            // Source files come from the AD file directory. The target is the export directory,
            // extended first with the parent project caption and then with <SCLTechnicalKey>_<IED
            // caption>, e.g. <export>/<project>/K1_IED1.
            string openFolderPath = GetADFileDirectory(nso);
            string configurationDirectory = GetExportConfigFilesDirectory(nso);
            
            //Substation Directory
            string configSubstationDir = GetParentNso(nso, DataStructureObjectType.ParentProject).Caption;
            configurationDirectory = System.IO.Path.Combine(configurationDirectory, configSubstationDir);
            // zipdirectory stays at the project level, so the archive covers every IED folder
            // under that project and not only this IED's folder.
            string zipdirectory = configurationDirectory;

            //IED Director
            string iedTechKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
            string iedName = nso.Caption;
            string iedDir = iedTechKey + "_" + iedName;
            configurationDirectory = System.IO.Path.Combine(configurationDirectory, iedDir);
            
            // The four exported files are moved if present, and missing ones are skipped without
            // any message.
            string[] configurationFiles = { System.IO.Path.Combine(openFolderPath, CONFIG_FILE_IN_IED), 
                                            System.IO.Path.Combine(openFolderPath, EXPORTIOPARAMFILE), 
                                            System.IO.Path.Combine(openFolderPath, EXPORTRIOACTLAYOUTFILE),
                                            System.IO.Path.Combine(openFolderPath, HWCOMPOSITION_FILE_IN_IED)};

            try
           {
               //Create a directory for the given IED, if it doesnt not exixt
               if (!string.IsNullOrEmpty(configurationDirectory))
               {
                   if (!Directory.Exists(configurationDirectory))
                   {
                       // CreateDirectory also creates the project-level folder if it does not
                       // exist yet.
                       Directory.CreateDirectory(configurationDirectory);
                   }
               }

                //Move the files from default for Export Utilities config directory
                Array.ForEach(configurationFiles, configurationFile => 
                                                {
                                                    if (File.Exists(configurationFile))
                                                    {
                                                        var destinationFile = System.IO.Path.Combine(configurationDirectory, System.IO.Path.GetFileName(configurationFile));
                                                        // File.Move fails when the destination already
                                                        // exists, so an older copy from a previous export is
                                                        // deleted first.
                                                        if (File.Exists(destinationFile))
                                                        {
                                                            File.Delete(destinationFile);
                                                        }
                                                        File.Move(configurationFile, destinationFile);
                                                    }
                                                });
                
               //Removing the remaining source files
               foreach (var fileToDelete in configurationFiles.Where(File.Exists))
                {
                    // After a successful move the source no longer exists, so this step only
                    // removes files that are still in place.
                    File.Delete(fileToDelete);
                }

               //Zipping the created files
               try
               {
                   DirectoryInfo newPath = new DirectoryInfo(zipdirectory);
                   // The archive sits next to the project folder and is named after it, e.g. the
                   // folder <export>/Proj gives <export>/Proj.zip.
                   string filepath = System.IO.Path.Combine(newPath.Parent.FullName, newPath.Name + ".zip");
                   
                   if (File.Exists(filepath))
                   {
                       // An existing archive is extracted into the project folder and then
                       // deleted. UnZipFiles never overwrites existing files, so the files just
                       // moved in take precedence over their archived copies. Folders of other
                       // IEDs from earlier exports come back and are zipped again.
                       UnZipFiles(filepath, zipdirectory, null, true);
                   }

                   // CreateZip rebuilds the archive from the whole project folder, and the folder
                   // is then removed so that only the zip remains.
                   CreateZip(filepath, zipdirectory);

                   if (Directory.Exists(zipdirectory))
                   {
                       Directory.Delete(zipdirectory, true);
                   }
                   zip = true;
               }
               catch (Exception)
               {
                   throw;
               }
               
            }
                catch (InvalidDataException invalidDataExceotion)
            {
                // Each specific catch creates a PCMToolMessage with a matching text and the IED
                // caption, then rethrows the same exception object. The order matters:
                // FileNotFoundException, DirectoryNotFoundException and PathTooLongException
                // derive from IOException, so they must be caught before it.
                PCMToolMessage errorMessage = new PCMToolMessage("Zip error: The file being read contains invalid data.", Category.Error, "", nso.Caption);
                throw invalidDataExceotion;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                PCMToolMessage errorMessage = new PCMToolMessage("Zip error: The file specified was not found.", Category.Error);
                throw fileNotFoundException;
            }
            catch (ArgumentException argumentException)
            {
                PCMToolMessage errorMessage = new PCMToolMessage("Zip error: The file path is a zero-length string, contains only white space, or contains one or more invalid characters.", Category.Error, "", nso.Caption);
                throw argumentException;
            }
            catch (PathTooLongException pathTooLongException)
            {
                PCMToolMessage errorMessage = new PCMToolMessage("Zip error: The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters.", Category.Error, "", nso.Caption);
                throw pathTooLongException;
            }
            catch (DirectoryNotFoundException directoryNotFoundException)
            {
                PCMToolMessage errorMessage = new PCMToolMessage("Zip error: The specified path is invalid, such as being on an unmapped drive.", Category.Error, "", nso.Caption);
                throw directoryNotFoundException;
            }
            catch (IOException iOException)
            {
                PCMToolMessage errorMessage = new PCMToolMessage("Zip error: An I/O error occurred while opening the file.", Category.Error, "", nso.Caption);
                throw iOException;
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                PCMToolMessage errorMessage = new PCMToolMessage("Zip error: Path specified a file that is read-only, the path is a directory, or caller does not have the required permissions.", Category.Error, "", nso.Caption);
                throw unauthorizedAccessException;
            }
            catch (IndexOutOfRangeException indexOutOfRangeException)
            {
                PCMToolMessage errorMessage = new PCMToolMessage("Zip error: You must provide parameters for MyZip.", Category.Error, "", nso.Caption);
                throw indexOutOfRangeException;
            }
            catch (Exception exception)
            {
                // Any other exception gets a message built from its own text before it is
                // rethrown.
                PCMToolMessage errorMessage = new PCMToolMessage("Zip error: " + exception.Message, Category.Error, "", nso.Caption);
                throw exception;
            }
            return zip;
        }

         /// <summary>
        /// Zip compression function which creates zip file from a directory
        /// </summary>
        /// <param name="stZipPath">The path in which the created zip file to be saved</param>
        /// <param name="stDirToZip">The path which need to zip</param>
        public static void CreateZip(string stZipPath, string stDirToZip)
        {
            try
            {
                // Both paths are made absolute so that the prefix stripped from each file path
                // below has the right length.
                stDirToZip = System.IO.Path.GetFullPath(stDirToZip);
                stZipPath = System.IO.Path.GetFullPath(stZipPath);
                Console.WriteLine("Zip directory " + stDirToZip);

                // DirExplore returns a stack, so entries are written in the reverse of the order
                // in which they were found.
                Stack<FileInfo> exploredFiles = DirExplore(stDirToZip);

                ZipOutputStream zipFile = null;
                // An existing archive at the target path is replaced, not appended to.
                if (File.Exists(stZipPath)) File.Delete(stZipPath);
                ICSharpCode.SharpZipLib.Checksum.Crc32 crc32 = new ICSharpCode.SharpZipLib.Checksum.Crc32();
                zipFile = new ZipOutputStream(File.Create(stZipPath));
                // Compression level 6 on SharpZipLib's 0 to 9 scale.
                zipFile.SetLevel(6);
                Console.WriteLine(exploredFiles.Count + " " + Dyn_ConPackUtilities.ZipFiles + ".\n");
                int i = 0;
                
                foreach (FileInfo file in exploredFiles)
                {
                    FileStream fileStream = File.OpenRead(file.FullName);
                    // Each file is read whole into memory with a single Read call sized to its
                    // length.
                    byte[] buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, buffer.Length);

                    // Removing the folder path plus one separator character leaves a relative
                    // entry name, so subfolders are kept inside the archive. Example: with
                    // stDirToZip ending in Proj, the file Proj/K1_IED1/a.xml becomes the entry
                    // K1_IED1/a.xml.
                    string fileName = file.FullName.Remove(0, stDirToZip.Length + 1);

                    ZipEntry entry = new ZipEntry(fileName);
                    entry.DateTime = DateTime.Now;
                    entry.Size = fileStream.Length;
                    fileStream.Close();

                    // The CRC and size are set on the entry before PutNextEntry, so the entry
                    // header carries them.
                    crc32.Reset();
                    crc32.Update(buffer);
                    entry.Crc = crc32.Value;
                    zipFile.PutNextEntry(entry);

                    zipFile.Write(buffer, 0, buffer.Length);
                }

                // Finish writes the zip central directory, and Close then closes the underlying
                // file stream.
                zipFile.Finish();
                zipFile.Close();
                zipFile = null;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private static Stack<FileInfo> DirExplore(string stSrcDirPath)
        {
            try
            {
                // Depth-first walk using an explicit stack of directories still to visit. Every
                // file of every directory that can be listed is pushed onto the result stack.
                Stack<DirectoryInfo> leftDirs = new Stack<DirectoryInfo>();
                Stack<FileInfo> exploredFiles = new Stack<FileInfo>();
                DirectoryInfo srcDir = new DirectoryInfo(System.IO.Path.GetFullPath(stSrcDirPath));
                leftDirs.Push(srcDir);

                while (leftDirs.Count > 0)
                {
                    DirectoryInfo subDir = leftDirs.Pop();
                    // A directory that cannot be listed gets a PCMToolMessage with the error text
                    // and is skipped, and the walk continues with the remaining directories.
                    try
                    {
                        foreach (FileInfo file in subDir.GetFiles())
                            exploredFiles.Push(file);

                        foreach (DirectoryInfo dir in subDir.GetDirectories()) leftDirs.Push(dir);
                    }
                    catch (Exception e)
                    {
                        var errorMessage = new PCMToolMessage(string.Format("DirExplore : {0}", e.Message), Category.Error);
                    }
                }
                return exploredFiles;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Unzip the zip file to the destination directory
        /// </summary>
        /// <param name="zipPathAndFile">Zip path and file</param>
        /// <param name="outputFolder">Output folder</param>
        /// <param name="password">Password</param>
        public static void UnZipFiles(string zipPathAndFile, string outputFolder, string password, bool deleteZipFile)
        {
            // Entries are read in sequence from a ZipInputStream. A null or empty password leaves
            // the reader without one.
            ZipInputStream zipReader = new ZipInputStream(File.OpenRead(zipPathAndFile));
            if (password != null && password != string.Empty) zipReader.Password = password;
            ZipEntry theEntry;
            string tmpEntry = string.Empty;
            while ((theEntry = zipReader.GetNextEntry()) != null)
            {
                string directoryName = outputFolder;
                string fileName = System.IO.Path.GetFileName(theEntry.Name);
                if (directoryName != "")
                {
                    // The output folder is created for each entry, and CreateDirectory does
                    // nothing when it already exists.
                    Directory.CreateDirectory(directoryName);
                }
                // Entries without a file name, such as folder entries, produce no output. Their
                // folders are created when a file inside them is written.
                if (fileName != string.Empty)
                {
                    // Any entry whose name contains .ini anywhere is skipped; the match is
                    // case-sensitive.
                    if (theEntry.Name.IndexOf(".ini") < 0)
                    {
                        string fullName = directoryName + System.IO.Path.DirectorySeparatorChar + theEntry.Name;
                        // A space directly after a separator is removed, e.g. out/ a.xml becomes
                        // out/a.xml.
                        fullName = fullName.Replace(System.IO.Path.DirectorySeparatorChar + " ", System.IO.Path.DirectorySeparatorChar.ToString());
                        // Entries whose resolved path falls outside the output folder, such as
                        // names with ../ segments, are skipped.
                        if (!IsPathInsideFolder(fullName, directoryName))
                        {
                            continue;
                        }
                        string fullDirPath = System.IO.Path.GetDirectoryName(fullName);
                        if (!Directory.Exists(fullDirPath)) Directory.CreateDirectory(fullDirPath);
                        // Existing files are left untouched, and ZipCompress relies on this to
                        // keep the freshly moved files.
                        if (!File.Exists(fullName))
                        {
                            FileStream streamWriter = File.Create(fullName);
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Read returns only the bytes of the current entry and returns 0
                                // at its end, which ends the copy loop.
                                size = zipReader.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            streamWriter.Close();
                        }
                    }
                }
            }
            zipReader.Close();
            // The archive is deleted only after the reader is closed.
            if (deleteZipFile) File.Delete(zipPathAndFile);
        }

        private static bool IsPathInsideFolder(string path, string folder)
        {
            // Appending a separator before normalising makes the prefix test match whole folder
            // names. With the folder Out, Out/x.xml passes but Out2/x.xml does not, and the
            // comparison ignores case.
            string basePath = System.IO.Path.GetFullPath(folder + System.IO.Path.DirectorySeparatorChar);
            string fullPath = System.IO.Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Export Configration file from selected structure tree in PCM600
        /// </summary>
        /// <param name="nso">PCM600 navigator structure tree node</param>
        /// <returns></returns>
        public static bool ExportConfigurationIedOpeation(IPCMNavigatorStructureObject nso)
        {
            // The result is false only when the device is reported offline, writing configuration
            // to local disk is allowed and no CRW is ongoing. An unknown online state (null) does
            // not count as offline.
            bool result = true;
            CommunicationHelper commHelper = new CommunicationHelper(nso);
            bool? online = commHelper.IsDeviceOnline(nso);
            if (online == false && AllowConfigurationWriteToLocalDisk(nso) && !IsCRWOngoing(nso))
            {
                result = false;
                // That case creates a warning message with the localized write-error text and the
                // IED caption.
                PCMToolMessage Message = new PCMToolMessage(localizationResourceManager.GetString("ExportConfigurationFileWriteError"), Category.Warning, "", nso.Caption);
            }

            return result;
        }

        private static void DeleteFile(string fileToDelete)
        {
            // Failures are reported in a message and not rethrown, so callers continue after a
            // file that could not be deleted.
            try
            {
                if (File.Exists(fileToDelete))
                {
                    File.Delete(fileToDelete);
                }
            }
            catch (Exception exception)
            {
                new PCMToolMessage(string.Format("Deleting file : {0} failed with exception : {1}", fileToDelete, exception.Message), Category.Error);
            }
        }

        /// <summary>
        /// Gets the EasyGoose signal name of the pin matching the requested datatype.
        /// </summary>
        /// <param name="nso">instance of PCMNavigatorStructureItem</param>
        /// <param name="fbName">FB Id for which pin is to be obtained</param>
        /// <param name="internalTypeName">Datatype to be obtained</param>
        /// <returns>name of pin</returns>
        public static string GetIec61850SignalName(IPCMNavigatorStructureObject nso, string fbName, string internalTypeName)
        {
            // The XPath selects tACT FB elements by their Name attribute inside the tACT Private
            // block of the AD file. fbName is inserted into the query as literal text.
            string ADFilePath = GetADFilePath(nso);
            var xpath = "/local:SCL/local:IED/local:Private[@type = 'tACT']/tACT:FB[@Name='" + fbName + "']";
            try
            {
                XmlNodeList nodes = XMLHandler.GetXPathNodes(ADFilePath, xpath);
                foreach (XmlNode theNode in nodes)
                {
                    if (string.Compare(theNode.LocalName, "FB", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Pins are matched when their text equals internalTypeName. The first
                        // match that has an EasyGooseName attribute wins, and comment nodes are
                        // skipped.
                        foreach (XmlNode pinNode in theNode.ChildNodes)
                        {
                            if (pinNode.NodeType == XmlNodeType.Comment)
                                continue;
                            if (pinNode.InnerText.Equals(internalTypeName))
                            {
                                if (pinNode.Attributes["EasyGooseName"] != null)
                                {
                                    return (pinNode.Attributes["EasyGooseName"].Value);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are reported and an empty string is returned, which is the same result as
                // when nothing matches.
                new PCMToolMessage(string.Format("GetIec61850SignalName : {0}", exception.Message), Category.Error);
            }
            return string.Empty;
        }

        /// <summary>
        /// Initializes the Connectable Display Node Signal Ids.
        /// </summary>
        /// <param name="nso">Instance of PCMNavigatorStructureobject</param>
        private void GdeDispatcherInitialization(IPCMNavigatorStructureObject nso)
        {
            // The ids are loaded only while the list is null. DoWriteDisplayConfigurationToIED
            // resets it to null at its end, so each write reloads the file.
            if (ConnectableDisplayNodeSignalIds == null)
            {
                ConnectableDisplayNodeSignalIds = new List<Guid>();

                // The ACT folder is located from the assembly of the IED object type. GetParent
                // gives the assembly's folder and the two .Parent steps go further up, e.g.
                // a/b/c/X.dll resolves to a/ACT/NodeTypeHash.xml.
                var assemblyPath = nso.Kernel.GetObjectTypeDescriptorInstance(GetParentIEDNso(nso).PCMObjectType.Name).GetType().Assembly.Location.ToString();
                assemblyPath = Directory.GetParent(assemblyPath).Parent.Parent.FullName;

                string actPath = System.IO.Path.Combine(assemblyPath, "ACT");

                var xmlDoc = new XmlDocument();
                xmlDoc.Load(System.IO.Path.Combine(actPath, "NodeTypeHash.xml"));
                XmlNodeList nodes = XMLHandler.GetXPathNodes(xmlDoc, "/NodeTypes/NodeType");

                foreach (XmlNode nodeType in nodes)
                {
                    try
                    {
                        // Every child of a NodeType contributes its TypeId as a Guid. A missing
                        // attribute or a bad GUID stops that node type at the failing child, keeps
                        // the ids already added and reports the node type's Name.
                        foreach (XmlNode nodeSignal in nodeType.ChildNodes)
                        {
                            ConnectableDisplayNodeSignalIds.Add(new Guid(nodeSignal.Attributes["TypeId"].Value));
                        }
                    }
                    catch
                    {
                        var errorMessage = new PCMToolMessage("NodeTypeHash.xml error: " + nodeType.Attributes["Name"].Value, Category.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Performs the Writing display config operation
        /// </summary>
        /// <param name="nso">Instance of PCMNavigatorStructureobject</param>
        /// <param name="display">The display object</param>
        /// <param name="currentIED">The IED whose display configuration is written</param>
        /// <param name="b_WriteToFile">Whether the configuration is written to a file instead of the IED</param>
        /// <returns>Operations's success</returns>
        public bool DoWriteDisplayConfigurationToIED(IPCMNavigatorStructureObject nso, IDisplay display, IIED currentIED, bool b_WriteToFile)
        {
            bool bResult = true;
            // The FTP user name and password start from constants. OpenFTPConnection takes them by
            // ref and may replace them before the later reads and writes.
            string ftpUsername = FTP_USER_NAME;
            string ftpPassword = FTP_PASSWORD;
            string targetFilePath = GetDeviceFilePath(nso);
            CommunicationHelper commHelper = new CommunicationHelper(nso);

            // Loads the display node signal ids before any display data is written.
            GdeDispatcherInitialization(nso);
            // IsDeviceOnline returns a nullable bool, so only an explicit false switches debug
            // mode to file output; null leaves the mode unchanged.
            if (nso.Kernel.DebugModeEnabled && commHelper.IsDeviceOnline(nso) == false)
                b_WriteToFile = true;
            if (!b_WriteToFile)
            {
                if (Boolean.Equals(commHelper.IsDeviceOnline(nso), false))
                {
                    PCMToolMessage Message = new PCMToolMessage(localizationResourceManager.GetString("notConnected"), Category.Error);
                    // Clearing commHelper means the FTP read below ends in its catch block with
                    // bResult false, unless a CRW is ongoing and FTP is not used.
                    commHelper = null;
                }
            }

            if (!b_WriteToFile)
            {
                // Online path: the device file is fetched into a fixed temporary file next to the
                // device file path. That file is deleted first so that no earlier copy remains.
                targetFilePath = Path.Combine(Path.GetDirectoryName(targetFilePath), "tempRE_615.xml");

                if (File.Exists(targetFilePath))
                    File.Delete(targetFilePath);
            }
            else
            {
                // File path: the device file is copied to <name>_sld_written.xml (e.g. Dev.xml
                // becomes Dev_sld_written.xml). That copy is written and the original is left
                // unchanged.
                string newPath = Path.Combine(Path.GetDirectoryName(targetFilePath), Path.GetFileNameWithoutExtension(targetFilePath) + "_sld_written.xml");
                if (File.Exists(newPath))
                    File.Delete(newPath);

                File.Copy(targetFilePath, newPath);
                targetFilePath = newPath;
                bResult = true;

            }
            if (!b_WriteToFile)
            {
                // During a CRW the device file is not read over FTP, and the existing device file
                // is used instead.
                if (!IsCRWOngoing(nso))
                {
                    try
                    {
                        // A false return from OpenFTPConnection is turned into an exception, so it
                        // goes through the same catch path as other FTP failures.
                        bResult = commHelper.OpenFTPConnection(nso, ref ftpUsername, ref ftpPassword, ConnPackDispatcher.GDE, false);
                        if (!bResult)
                            throw new Exception("Authorization failure.");

                        // The update handler is attached before the read and detached in the
                        // cleanup at the end of the method.
                        commHelper.OnUpdateEvent += commHelper_OnUpdateEvent;
                        // After a successful read, the file is completed with IED data and this
                        // client's IP address, and client references are added. The last of these
                        // steps decides bResult.
                        bResult = commHelper.ReadFileFromIED(nso, targetFilePath, ftpUsername, ftpPassword, false);
                        if (bResult)
                        {
                            string clientIpAddress = commHelper.GetIPAddress(nso);
                            ComplementFileFromIed(nso, targetFilePath, clientIpAddress);                            
                            bResult = AddClientReferencesToFile(targetFilePath, nso);
                        }
                    }
                    catch (Exception exception)
                    {
                        new PCMToolMessage("FTP read failed. " + exception.Message, Category.Error);
                        bResult = false;
                    }
                    finally
                    {
                        // The FTP connection is closed whether the read succeeded or threw.
                        if (commHelper != null)
                        {
                            commHelper.FTPClose();
                        }
                    }
                }
                else
                {
                    // No connection to PCM, but e.g. SCL-file; then no reading from FTP, but the existing file is used.
                    targetFilePath = GetDeviceFilePath(nso);
                }
            }

            // A failed read gives a warning and skips all of the writing below, so the method
            // returns false.
            if (!bResult)
            {
                new PCMToolMessage(localizationResourceManager.GetString("couldntReadDeviceFile"), Category.Warning);
            }
            
            if (bResult)
            {
                if (!b_WriteToFile)
                {
                    if (IsCRWOngoing(nso))
                    {
                        // During a CRW the display data is written into the file through
                        // WriteGdeToSclFile. On failure, Xml_RestoreSldData is called with the
                        // same user name, password and path.
                        bResult = WriteGdeToSclFile(nso, targetFilePath);

                        if (!bResult)
                        {
                            Xml_RestoreSldData(nso, commHelper, ftpUsername, ftpPassword, targetFilePath);
                        }
                    }
                    else
                    {
                        // Default network values, used when the IED returns no parameters or the
                        // read fails.
                        string ipNet1SNTP = "10.58.125.165";
                        string ipNet2SNTP = "192.168.2.165";
                        string ipGateway = "";
                        string ip = "192.168.2.10";
                        string net = "";

                        List<PCMParameterDescription> parameterDescriptions = new List<PCMParameterDescription>();
                        List<string> parameters = new List<string>();
                        // The five names are requested in this order and the results are taken by
                        // the same index: 0 primary SNTP, 1 secondary SNTP, 2 gateway, 3 IP, 4
                        // subnet.
                        parameters.Add("LD0.LLN0.NamPlt.eIpSNTPpri");
                        parameters.Add("LD0.LLN0.NamPlt.eIpSNTPsec");
                        parameters.Add("LD0.LLN0.NamPlt.eIpGateWay");
                        parameters.Add("LD0.LLN0.NamPlt.eIp");
                        parameters.Add("LD0.LLN0.NamPlt.eIpSubNet");

                        try
                        {
                            commHelper.BeginSession(nso);
                            parameterDescriptions.AddRange(commHelper.ReadParameter(nso, parameters, 5));
                            // Any non-empty result is read as if it holds all five values in
                            // request order.
                            if (parameterDescriptions.Count > 0)
                            {
                                ipNet1SNTP = parameterDescriptions[0].Value.ToString();
                                ipNet2SNTP = parameterDescriptions[1].Value.ToString();
                                ipGateway = parameterDescriptions[2].Value.ToString();
                                ip = parameterDescriptions[3].Value.ToString();
                                net = parameterDescriptions[4].Value.ToString();
                            }
                        }
                        catch (Exception exception)
                        {
                            new PCMToolMessage("Could not read SNTP parameter values. " + exception.Message, Category.Error, "", nso.Caption, this);
                        }
                        try
                        {
                            // The target file is rebuilt from itself with the network values, and
                            // the display data is then written into it.
                            CreateTargetFile(targetFilePath, targetFilePath, nso, ipNet1SNTP, ipNet2SNTP,
                                    ipGateway, ip, net);
                            WriteGdeToSclFile(nso, targetFilePath);
                            // The return value of WriteGdeToSclFile is not kept. Its outcome is
                            // checked through the Result property it sets, and a false value
                            // throws so that the catch clears bResult.
                            if (!Result)
                                throw new Exception();
                        }
                        catch (Exception exception)
                        {
                            new PCMToolMessage("Creating target file failed. " + exception.Message, Category.Error);
                            bResult = false;
                        }
                        try
                        {
                            if (bResult)
                                bResult = commHelper.WriteFileToIED(nso, targetFilePath, ftpUsername, ftpPassword, true);

                            if (bResult)
                            {
                                // set the display symbol format
                                int display1stHMI = 1;
                                // The symbol format parameter is 2 for the IEC symbol library and
                                // 1 otherwise. It is written in its own session, and a failure is
                                // only reported without changing bResult.
                                try
                                {
                                    if(currentIED.LHMIDisplay.SymbolLibrary ==  LHMISymbolLibrary.IECEnumLHMISymbolLibrary)
                                        display1stHMI = 2;
                                    List<PCMParameterDescription> symbolParameters = new List<PCMParameterDescription>();
                                    symbolParameters.Add(new PCMParameterDescription("LD0.IHMI1.ESldSymFor.setVal", display1stHMI ));
                                    commHelper.BeginSession(nso);
                                    commHelper.WriteParameter(nso, symbolParameters, 5);
                                    commHelper.EndSession();
                                }
                                catch (Exception exception)
                                {
                                    new PCMToolMessage("Writing " + display1stHMI.ToString() + " to LD0.IHMI1.ESldSymFor.setVal failed.", Category.Error);
                                }
                            }

                            if (!bResult)
                            {
                                new PCMToolMessage("FTP write failed.", Category.Error);
                            }
                        }
                        catch (Exception exception)
                        {
                            new PCMToolMessage(localizationResourceManager.GetString("couldntWriteDeviceFile") + " " + exception.Message, Category.Warning);
                            bResult = false;
                        }
                    }
                }
                else
                {
                    try
                    {
                        // File mode writes the display data directly into the copied file, using
                        // the given display and IED.
                        bResult = WriteGdeToSclFile(nso, display, currentIED, targetFilePath, true);
                    }
                    catch (Exception exception)
                    {
                        new PCMToolMessage("Creating target file failed. " + exception.Message, Category.Error);
                        bResult = false;
                    }
                    if (bResult)
                    {
                        // The path of the written file is shown to the user only when no CRW is
                        // ongoing.
                        if (!IsCRWOngoing(nso))
                            MessageBox.Show(String.Format("{0}: ", Dyn_ConPackUtilities.DisplayConfWrittenToXmlFile) + targetFilePath, "GDE", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }

            try
            {
                // Cleanup runs on every path: the update handler is detached and any error during
                // cleanup is ignored.
                if (commHelper != null)
                {
                    commHelper.OnUpdateEvent -= commHelper_OnUpdateEvent;
                }
                commHelper = null;
            }
            catch
            { }

            // Resetting the ids makes the next call reload them in GdeDispatcherInitialization.
            ConnectableDisplayNodeSignalIds = null;
            return bResult;
        }

        /// <summary>
        /// Write display conifuration from gde to scl file on theserver
        /// this method assumes that the gde and stl file are same file
        /// </summary>
        /// <param name="nso">scl file nso</param>
        /// <returns>true if all gde records are updated succesfully to db else false</returns>
        public bool WriteGdeToSclFile(IPCMNavigatorStructureObject nso, string targetFilePath)
        {
            try
            {
                string ordercodeIED = GetOrderCodeIED(nso);
                string ordercodeVersion = GetOrderCodeVersion(nso);
                // Only the last character of the order code version counts: a version ending in D
                // is written, while one ending in C is not.
                if (ordercodeVersion.Length > 1)
                    ordercodeVersion = ordercodeVersion.Substring(ordercodeVersion.Length - 1);
                // For versions A, B and C nothing is written, and the returned Result is true.
                Result = true;
                if (ordercodeVersion != "A" && ordercodeVersion != "B" && ordercodeVersion  != "C")
                {
                    // Other versions load the root IED from the ConfigurationDataServer service
                    // and write its LHMI display through the five-argument overload.
                    IPCMConfigurationDataServer configService = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
                    IIED currentIED = configService.GetRootIEDObject(nso);
                    bool written = WriteGdeToSclFile(nso, currentIED.LHMIDisplay, currentIED, targetFilePath, true);
                    configService = null;
                    currentIED = null;
                    Result = written;
                }
            }
            catch (Exception exception)
            {
                // Any exception gives a warning and sets Result to false, and
                // DoWriteDisplayConfigurationToIED reads Result after calling this overload.
                new PCMToolMessage(localizationResourceManager.GetString("gdeFileWriteFailed") + " " + exception.Message, Category.Warning);
                Result = false;
            }

            return Result;
        }
        #endregion
    }
}
