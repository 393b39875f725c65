namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Properties {
    /// <summary>
    ///  Ett inskrivet klassnamn används av ResourceReader till att läsa vad som finns i resursfilen, om strängtabellen inte hittas i 
    /// namnrymden som förväntas. Använd "StronglyTypedResourceBuilder" som stöds av klassen ResGen eller 
    /// Visual Studio.
    ///  För att lägga till eller ta bort en medlem ska du redigera .ResX-filen och köra ResGen igen med alternativet /str, 
    /// eller bygga om ditt VS-projekt.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///  Returnerar den cachelagrade ResourceManager-instans som används av den här klassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///  Åsidosätter den aktuella trådens CurrentUICulture-egenskap för alla
        ///  resurs-sökningar med hjälp av den här starkt skrivna resursklassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
