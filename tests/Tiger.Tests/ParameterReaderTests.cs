/*
 * Checks the menus and parameter type data that are read from an SCL file for one function. These
 * cover menu names, the parameters linked under each setting-group menu, the parameter count,
 * categories, condition priorities, numeric ranges, lock flags, and the parameters of the setting
 * group control function. The second test rewrites the SCL so that two stage menus each hold a
 * Settings menu, then saves it to a temporary file. It checks that each stage keeps its own
 * setting-group parameters.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using ParameterDispatcher.ParameterReader.Typedata;
using PCMHost;
using Xunit;

namespace Tiger.Tests
{
    public class ParameterReaderTests
    {
        /// <summary>
        /// Both tests read this SCL file, the second after changing it in memory.
        /// </summary>
        const string Scl = "Data/TigerParameters.scd";

        /// <summary>
        /// The IED's object type serves as the type-data broker for both menus and parameters.
        /// </summary>
        static IPCMParameterTypeDataBroker Types(IPCMNavigatorStructureObject ied) { return (IPCMParameterTypeDataBroker)ied.PCMObjectType; }

        [Fact]
        public void MenuAndTypeDataFromScl()
        {
            var ied = TigerProject.NewIed(Scl, "HBFAAAAANBE1BAN1XE");
            var function = TigerProject.Functions(ied).First(f => f.Caption == "PHLPTOC1");

            // The function's menu has one child, the settings menu; its children are the Operation
            // menu followed by six group menus.
            IParameterMenu settings = Types(ied).GetMenu(function).Menus.Single();
            Assert.Equal(new[] { "Operation", "Setting group 1", "Setting group 2", "Setting group 3", "Setting group 4", "Setting group 5", "Setting group 6" },
                settings.Menus.Select(m => m.Name));
            // Index 6 is group 6 because index 0 holds Operation.
            Assert.Equal(new[] { "LD0.PHLPTOC1.StrVal_SG_6", "LD0.PHLPTOC1.TypCrv_SG_6", "LD0.PHLPTOC1.OpDlTmms_SG_6" }, settings.Menus[6].Menus.Select(m => m.LinkedParameter));

            var types = Types(ied).GetParameters(function).Cast<ParameterTypeData>().ToList();
            Assert.Equal(19, types.Count);
            ParameterTypeData delay = types.Single(t => t.NativeName == "LD0.PHLPTOC1.OpDlTmms_SG_2");
            // A parameter whose name carries _SG_2 is classed as a setting-group parameter.
            Assert.Equal(ParameterFunction.SettingGroup, delay.Category);
            // The function on/off rule of the tACT section (highest priority), the curve of the same group (normal).
            Assert.Equal(new[] { "Highest: LD0.PHLPTOC1.Op", "Normal: LD0.PHLPTOC1.TypCrv_SG_2" },
                delay.ConditionResolver.ControllingParametersByPriority.OrderBy(g => g.Key).SelectMany(g => g.Select(p => g.Key + ": " + p.Name)));
            ParameterTypeData start = types.Single(t => t.NativeName == "LD0.PHLPTOC1.StrVal_SG_1");
            // Minimum, maximum and step are compared as one array, so a value in the wrong field
            // fails this single assertion.
            Assert.Equal(new[] { 0.1, 40, 0.01 }, new[] { start.MinimumValue, start.MaximumValue, start.Step });
            Assert.True(start.Lockable);

            var sgcb = TigerProject.Functions(ied).First(f => f.Caption == "Setting groups");
            // The control block function exposes just these two parameters, in this order.
            Assert.Equal(new[] { "LD0.LLN0.SGCB.NumOfSG", "LD0.LLN0.SGCB.ActSG" }, Types(ied).GetParameters(sgcb).Select(t => t.NativeName));
        }

        [Fact]
        public void MenusOfTheSameNameEachGetTheirSettingGroups()
        {
            // Two stages of the function, each with its own "Settings" menu holding setting-group parameters.
            XNamespace sa = "commonSA.dravevio.com";
            var scl = XDocument.Load(Scl);
            // Takes the first Settings menu in the file; its last child is the delay entry that is
            // moved to the second stage.
            XElement settings = scl.Descendants(sa + "Menu").First(m => (string)m.Attribute("name") == "Settings");
            XElement delay = settings.Elements().Last();
            // The delay is removed before the settings menu is copied for stage 1, so stage 1
            // holds everything except the delay.
            delay.Remove();
            settings.ReplaceWith(
                new XElement(sa + "Menu", new XAttribute("id", "Stage 1"), new XAttribute("name", "Stage 1"), new XElement(settings)),
                new XElement(sa + "Menu", new XAttribute("id", "Stage 2"), new XAttribute("name", "Stage 2"),
                    new XElement(sa + "Menu", new XAttribute("id", "Settings"), new XAttribute("name", "Settings"), delay)));
            // A random file name in the temp folder keeps each run's rewritten SCL apart.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".scd");
            scl.Save(file);
            var ied = TigerProject.NewIed(file, "HBFAAAAANBE1BAN1XE");
            var function = TigerProject.Functions(ied).First(f => f.Caption == "PHLPTOC1");

            IParameterMenu[] stages = Types(ied).GetMenu(function).Menus;
            // Stage 1 keeps the full layout: Operation first, so index 6 is group 6.
            Assert.Equal("LD0.PHLPTOC1.StrVal_SG_6", stages[0].Menus.Single().Menus[6].Menus[0].LinkedParameter);
            // Stage 2 holds only delay entries and no Operation menu, so its group menus start at
            // index 0 and index 5 is group 6.
            Assert.Equal("LD0.PHLPTOC1.OpDlTmms_SG_6", stages[1].Menus.Single().Menus[5].Menus.Single().LinkedParameter);
        }
    }
}
