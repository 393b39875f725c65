/*
 * Checks how PST builds parameter menus and parameter data from a function description. Two tests
 * read the description file Data/PHLPTOC.xml from the test output folder, and one uses a small
 * inline document. The menu tests look at the tree that MenuBuilder returns. The last test
 * registers Mode, Curve and StrVal with a ParameterDataServer and checks that StrVal's description
 * changes when Mode changes.
 */
using System.IO;
using System.Linq;
using System.Xml;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using PST;
using Xunit;

namespace RIO.Tests
{
    public class PSTTests
    {
        /// <summary>
        /// Each call loads a new document, so a test can change its copy without affecting the
        /// others. The file must sit in the test output folder under Data.
        /// </summary>
        static XmlDocument Description()
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data", "PHLPTOC.xml"));
            return doc;
        }

        [Fact]
        public void MenuOfFunctionIsWrappedInItsGroup()
        {
            // The root that GetMenu returns is the group menu. The function's own menu is its only
            // child.
            IParameterMenu group = new MenuBuilder().GetMenu(Description(), null);
            Assert.Equal("Protection", group.Name);
            IParameterMenu function = group.Menus.Single();
            Assert.Equal("Overcurrent", function.Caption);
            // The function menu has two entries: one linked to Mode and one with no linked
            // parameter. The second is a submenu whose single entry links StrVal.
            Assert.Equal(new[] { "PHLPTOC1.Mode", null }, function.Menus.Select(m => m.LinkedParameter));
            Assert.Equal("PHLPTOC1.StrVal", function.Menus[1].Menus.Single().LinkedParameter);
        }

        [Fact]
        public void FunctionWithoutMenuGivesAnEmptyMenu()
        {
            var doc = new XmlDocument();
            // A Function object that has a Node but no menu content: the builder still returns a
            // menu captioned from descId, with no children.
            doc.LoadXml("<commonSA:Description xmlns:commonSA=\"commonSA.dravevio.com\"><commonSA:Object type=\"Function\"><commonSA:Name>PHLPTOC</commonSA:Name>" +
                "<commonSA:Node id=\"PHLPTOC\" descId=\"Overcurrent\"/></commonSA:Object></commonSA:Description>");
            IParameterMenu menu = new MenuBuilder().GetMenu(doc, null);
            Assert.Equal("Overcurrent", menu.Caption);
            Assert.Empty(menu.Menus);
        }

        [Fact]
        public void NestedConditionPicksCaseAndFollowsValueChanges()
        {
            // The fragment is compact (no whitespace), as XmlDocument serializes it: the node after a nested condition must still be read.
            string fragment = Description().GetElementsByTagName("commonSA:Parameter").Cast<XmlElement>().Single(p => p.GetAttribute("name") == "PHLPTOC1.StrVal").OuterXml;
            var server = new ParameterDataServer();
            var function = new NavigatorStructureObject(new PCMKernel(Path.GetTempPath()), "PHLPTOC1", DataStructureObjectType.Function);
            IParameter mode = server.Add(function, "PHLPTOC1.Mode", "2");
            server.Add(function, "PHLPTOC1.Curve", "3");
            // The data starts from StrVal's own Parameter fragment. The next line links it to the
            // server, after Mode ("2") and Curve have been registered, so the condition can look
            // up their values.
            var data = new ParameterData("2", fragment, null, function);
            data.Parameter = server.Add(function, "PHLPTOC1.StrVal", "1.00", data);
            // With Mode at "2", the chosen case makes StrVal a number with a caption, an upper
            // limit of 5.0 and a unit.
            Assert.Equal(ParameterType.Numerical, data.Type);
            Assert.Equal("Start value", data.Caption);
            Assert.Equal(5.0, data.MaximumValue);
            Assert.Equal("xIn", data.Unit);

            string changedBy = null;
            data.typeDataChanged += (t, by) => changedBy = by;
            // Setting Mode to "3" raises typeDataChanged with the name of the parameter that
            // caused it. The data then switches to the other case: a string type that Expert
            // access cannot see.
            mode.SetValue("3");
            Assert.Equal("PHLPTOC1.Mode", changedBy);
            Assert.Equal(ParameterType.String, data.Type);
            Assert.False(data.Access[(int)ParameterCategory.Expert].Visible);
        }
    }
}
