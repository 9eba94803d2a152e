/*
 * Compiles a small plugin from C# source at test time into a "plugins" folder, points the
 * program's plugin directory setting at that folder, and loads it through ExternalPlugins as the
 * program would. The plugin knows the program only through the SumoAPI it is handed: it adds a
 * main-menu item and counts that item's clicks. The test then finds the item on the real
 * MainForm's menu strip. It checks that both a click through the API and a click on the control
 * reach the plugin's one subscription.
 */
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.CSharp;
using Sumo.GUI.Main;
using Sumo.Plugins;
using Sumo.Support.Initialization;
using Sumo.SumoExport;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// Plugins as the program runs them behind the licence window.
    /// </summary>
    public class PluginJobsTests
    {
        // A plugin DLL as a third party writes one: it knows Sumo only through SumoAPI.
        private const string MenuPluginSource =
            "using Sumo.SumoExport;\n" +
            "public class MenuPlugin : ILoadableSumoPlugin\n" +
            "{\n" +
            "    public int Clicks;\n" +
            "    public void Initialize(SumoAPI api)\n" +
            "    {\n" +
            "        SumoMenuItem item = api.General.MainMenu.AddMenuItem(\"/\", \"mi_menuplugin\", \"Menu plugin\");\n" +
            "        item.Clicked.Subscribe(this, v => Clicks++);\n" +
            "    }\n" +
            "    public void UnhandledException(System.Exception ex)\n" +
            "    {\n" +
            "    }\n" +
            "}\n";

        [Fact]
        public void ExternalPluginAddsAMenuItemToTheMainMenuThroughSumoAPIAndHearsItsClick()
        {
            using (JobsProgram program = new JobsProgram())
            using (MainForm form = new MainForm(program.Settings, program.Builder, program.Engine))
            {
                // The plugin's menu calls are expected on this form's menu strip, which the
                // assertions read below, so the environment must hold the form before the plugins
                // are initialised.
                program.Environment.MainForm = form;
                string folder = Path.Combine(program.Folder, "plugins");
                Directory.CreateDirectory(folder);
                // The plugin is compiled against System.dll and the assembly that defines SumoAPI,
                // the only references its source needs.
                CompilerParameters options = new CompilerParameters(new[] { "System.dll", typeof(SumoAPI).Assembly.Location })
                {
                    OutputAssembly = Path.Combine(folder, "menuplugin.dll")
                };
                CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, MenuPluginSource);
                // Any compile errors are joined into the failure message, so a broken source shows
                // its errors rather than a bare false.
                Assert.False(compiled.Errors.HasErrors, string.Join("\n", compiled.Errors.Cast<CompilerError>()));
                // The old directory setting is kept and restored in the finally, so later tests
                // see it unchanged even if Init throws.
                string before = INIManager.Instance.Value("Plugin_Directory");
                INIManager.Instance["Plugin_Directory"] = folder;
                try
                {
                    new ExternalPlugins().Init(program.Project);
                }
                finally
                {
                    INIManager.Instance["Plugin_Directory"] = before;
                }

                SumoAPI api = program.Environment.API;
                // Single fails unless exactly one plugin was loaded, the one compiled above.
                ILoadableSumoPlugin plugin = api.Plugins.Keys.Single();
                ToolStripMenuItem item = form.menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "mi_menuplugin");
                Assert.Equal("Menu plugin", item.Text);
                Assert.Contains("mi_menuplugin", api.General.MainMenu.GetMenuItems("/"));
                // One click through the API and one PerformClick on the control each raise Clicked
                // once. Clicks therefore reaches 2 only if both paths reach the plugin. The field
                // is read by reflection because the test knows the plugin only as
                // ILoadableSumoPlugin.
                Assert.True(api.General.MainMenu.ClickItem("/mi_menuplugin"));
                item.PerformClick();
                Assert.Equal(2, (int)plugin.GetType().GetField("Clicks").GetValue(plugin));
            }
        }
    }
}
