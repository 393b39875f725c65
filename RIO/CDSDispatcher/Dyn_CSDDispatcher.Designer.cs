namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDSDispatcher {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Dyn_CSDDispatcher {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Dyn_CSDDispatcher() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.CDSDispatcher.Dyn_CSDDispatcher", typeof(Dyn_CSDDispatcher).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ACTFileSavedTo {
            get {
                return ResourceManager.GetString("ACTFileSavedTo", resourceCulture);
            }
        }

        internal static string AFLDataTypeTranslationFailed {
            get {
                return ResourceManager.GetString("AFLDataTypeTranslationFailed", resourceCulture);
            }
        }

        internal static string commInstructions {
            get {
                return ResourceManager.GetString("commInstructions", resourceCulture);
            }
        }
        
        internal static string DatatypeNotFound {
            get {
                return ResourceManager.GetString("DatatypeNotFound", resourceCulture);
            }
        }
        
        internal static string FailedToGetIEDFromSCL {
            get {
                return ResourceManager.GetString("FailedToGetIEDFromSCL", resourceCulture);
            }
        }
        
        internal static string Files {
            get {
                return ResourceManager.GetString("Files", resourceCulture);
            }
        }
        
        internal static string FunctionsWithSameGUID {
            get {
                return ResourceManager.GetString("FunctionsWithSameGUID", resourceCulture);
            }
        }

        internal static string GetObjectGuidFailed {
            get {
                return ResourceManager.GetString("GetObjectGuidFailed", resourceCulture);
            }
        }

        internal static string GetObjectIndexFailed {
            get {
                return ResourceManager.GetString("GetObjectIndexFailed", resourceCulture);
            }
        }

        internal static string GetObjectTextValueFailed {
            get {
                return ResourceManager.GetString("GetObjectTextValueFailed", resourceCulture);
            }
        }

        internal static string InvalidGzFile {
            get {
                return ResourceManager.GetString("InvalidGzFile", resourceCulture);
            }
        }

        internal static string MethodNotImplemented {
            get {
                return ResourceManager.GetString("MethodNotImplemented", resourceCulture);
            }
        }

        internal static string readConf {
            get {
                return ResourceManager.GetString("readConf", resourceCulture);
            }
        }

        internal static string readDevSpec {
            get {
                return ResourceManager.GetString("readDevSpec", resourceCulture);
            }
        }

        internal static string readFailed {
            get {
                return ResourceManager.GetString("readFailed", resourceCulture);
            }
        }
        
        internal static string ReadSLDFileFromRE_615Relay {
            get {
                return ResourceManager.GetString("ReadSLDFileFromRE_615Relay", resourceCulture);
            }
        }
        
        internal static string SignalVisibilityError {
            get {
                return ResourceManager.GetString("SignalVisibilityError", resourceCulture);
            }
        }
        
        internal static string SMTFileManually {
            get {
                return ResourceManager.GetString("SMTFileManually", resourceCulture);
            }
        }
        
        internal static string UnzipFailed {
            get {
                return ResourceManager.GetString("UnzipFailed", resourceCulture);
            }
        }

        internal static string WriteFailed {
            get {
                return ResourceManager.GetString("WriteFailed", resourceCulture);
            }
        }

        internal static string WriteToIEDFail {
            get {
                return ResourceManager.GetString("WriteToIEDFail", resourceCulture);
            }
        }
    }
}
