/*
 * Tests the XML debugger against a small model file written to a temporary path. One test starts
 * the plugin on a project and runs a search through the variable list control, invoking its
 * private handlers by reflection. The other tests use SumoXML directly: a wildcard and data-type
 * search, warnings for undeclared names, and rejection of a file without a model root. xUnit
 * creates a new instance for each test, so every test gets its own file from the constructor, and
 * Dispose deletes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sumo.Plugins.XmlDebugger;
using SumoXMLDebugger;
using Xunit;

namespace Sumo.Tests.Charts
{
    [Collection("Sumo program")]
    public class XmlDebuggerTests : IDisposable
    {
        // A model XML in the translator's layout: one system parameter, three variables and a
        // block whose "main" section reads an undeclared Sumo__ name.
        const string Model =
            "<?xml version=\"1.0\"?>\n" +
            "<model>\n" +
            "  <systemsettings><systemparameter cname=\"Sumo__Plant__t\" datatype=\"double\" value=\"0\"/></systemsettings>\n" +
            "  <variabledefinitions>\n" +
            "    <variable cname=\"Sumo__Tank__Q\" type=\"state\" datatype=\"double\"/>\n" +
            "    <variable cname=\"Sumo__Tank__V\" type=\"parameter\" datatype=\"double\"/>\n" +
            "    <variable cname=\"Sumo__Pump__Count\" type=\"parameter\" datatype=\"int\"/>\n" +
            "  </variabledefinitions>\n" +
            "  <codeblocks>\n" +
            "    <block name=\"Main\">\n" +
            "      <blocksection id=\"main\"><code>Sumo__Tank__V = Sumo__Tank__Q * 2;\nSumo__Tank__Q = Sumo__Plant__t + Sumo__Pump__Lost;</code></blocksection>\n" +
            "    </block>\n" +
            "  </codeblocks>\n" +
            "</model>\n";

        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so concurrent instances never share a
        /// file.
        /// </summary>
        readonly string _file = Path.Combine(Path.GetTempPath(), "xmldebugger_" + Guid.NewGuid().ToString("N") + ".xml");

        public XmlDebuggerTests()
        {
            File.WriteAllText(_file, Model);
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        /// <summary>
        /// Same reflective lookup as in the other tests: a missing name fails on null, and
        /// exceptions arrive wrapped in TargetInvocationException.
        /// </summary>
        private static object Invoke(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        [Fact]
        public void PluginStartsTheDebuggerOnTheProjectWhichLoadsItsModelXmlAndFindsAVariable()
        {
            using (ChartProject cp = new ChartProject())
            {
                // File.Copy throws if the project already has a file at ModelXmlPath, since no
                // overwrite flag is passed.
                File.Copy(_file, cp.Project.ModelXmlPath);
                XmlDebuggerPlugin plugin = new XmlDebuggerPlugin();
                plugin.Init(cp.Project);

                // File > Load Current XML, then a search typed into the variable list and Enter.
                Invoke(plugin.Form, "mi_loadcurrent_Click", null, EventArgs.Empty);
                VariableListControl vlc = (VariableListControl)plugin.Form.GetType().GetField("vlc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugin.Form);
                ComboBox search = (ComboBox)vlc.GetType().GetField("cb_quick", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vlc);
                search.Text = "Tank*Q";
                // Keys.Enter cast to char is the carriage return, which the handler should treat
                // as the end of the search.
                Invoke(vlc, "cb_quick_KeyPress", search, new KeyPressEventArgs((char)Keys.Enter));

                Assert.Equal(new[] { "Sumo__Tank__Q" }, vlc.VariableList.Items.Cast<SumoVariable>().Select(v => v.FullName).ToArray());
            }
        }

        [Fact]
        public void LoadsModelXmlAndFindsVariablesByWildcardAndDataType()
        {
            SumoXML xml = new SumoXML();
            xml.Load(_file);

            Assert.Equal(new[] { "Sumo__Tank__Q" }, xml.FindVariable("Tank*Q").Select(v => v.FullName).ToArray());
            // The "DT:" prefix makes the search match by datatype instead of by name.
            Assert.Equal(new[] { "Sumo__Pump__Count" }, xml.FindVariable("DT:int").Select(v => v.FullName).ToArray());
            Assert.Equal("SystemParameter", xml.Variables["Sumo__Plant__t"].SumoType);
            // Variables are grouped under the part of their name before the last "__", so
            // Sumo__Tank holds V.
            Assert.Contains(xml.Namespaces["Sumo__Tank"].Variables, v => v.Name == "V");
        }

        [Fact]
        public void WarnsOfUndeclaredNames()
        {
            SumoXML xml = new SumoXML();
            xml.Load(_file);

            // The test expects the warnings under a block named SumoXMLDebugger, not under the
            // model's Main block.
            string[] warnings = xml.Blocks.Single(b => b.Name == "SumoXMLDebugger").Sections[0].Errors.Select(w => w.Warning).ToArray();
            Assert.Contains(warnings, w => w.Contains("undeclared variable: Sumo__Pump__Lost"));
            // An undeclared name still gets an entry, with SumoType "MISSING".
            Assert.Equal("MISSING", xml.Variables["Sumo__Pump__Lost"].SumoType);
        }

        [Fact]
        public void RejectsAFileWithoutModelRoot()
        {
            // Overwrites this instance's file only, so other tests keep the valid model.
            File.WriteAllText(_file, "<notamodel/>");
            SumoXML xml = new SumoXML();

            Assert.Throws<NotValidFileException>(() => xml.Load(_file));
        }
    }
}
