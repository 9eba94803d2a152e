using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Sumo.Engine;
using Sumo.GUI.Panels.PlantWide;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.SumoExport;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Tests.Translator;
using Sumo.Translation;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// The program behind the licence window, created as Program and MainForm.SplashInit create it:
    /// the settings read from the registry values an installer writes (set here to the shipped build
    /// folder, restored on Dispose), the palettes, the environment with the engine on the core
    /// stand-in, the default project with the INI's default model and the plantwide template, and
    /// the model builder with the translator and the compiler stand-in.
    /// </summary>
    internal sealed class JobsProgram : IDisposable
    {
        private const string Key = @"HKEY_CURRENT_USER\SOFTWARE\Zenlania\Sumo16\";
        private readonly object _inst, _build;

        public MixedSettingsMgr Settings { get; private set; }
        public BasicEnvironment Environment { get; private set; }
        public ProtoEngine Engine { get; private set; }
        public BasicProject Project { get; private set; }
        public WorkingTable Table { get; private set; }
        public BackgroundModelBuilder Builder { get; private set; }
        public string Folder { get; private set; }

        public JobsProgram()
        {
            _inst = Registry.GetValue(Key + "PATHS", "INST", null);
            _build = Registry.GetValue(Key + "Core", "buildPath", null);
            Registry.SetValue(Key + "PATHS", "INST", AppDomain.CurrentDomain.BaseDirectory);
            Registry.SetValue(Key + "Core", "buildPath", ProcessCodeTree.ShippedBuildFolder);
            Settings = new MixedSettingsMgr();
            if (SumoLogger.XLSXLibLogger == null)
                typeof(SumoLogger).GetProperty("XLSXLibLogger").SetValue(null, Activator.CreateInstance(typeof(SumoLogger), true));
            GlobalSumo.Settings.SetSettings(Settings);
            if (SumoSettings.GUISettings.DPIHandler == null)
                SumoSettings.GUISettings.DPIHandler = new DPIHandler(new Form());
            UnitPalette.Instance().LoadPalette(Settings.GetProcessUnitsFolderPath());
            ModelPalette.Instance().LoadPalette(Settings.GetModelBaseFolderPath());

            SumoCore core = new SumoCore();
            if (!core.LoadCore("sumocore.dll"))
                throw new InvalidOperationException(core.LastError);
            Engine = new ProtoEngine(Settings, core);
            SLCompilerDllWrapper compiler = new SLCompilerDllWrapper();
            compiler.Init("slcompiler.dll");
            Builder = new BackgroundModelBuilder(Settings, new TranslatorWrapper(), compiler, Engine);
            Builder.BuildFinished += Engine.OnBuildFinished;
            Engine.BeforeModelLoaded += RunTimeVariablesPool.Instance.OnModelLoaded;
            Engine.ModelUnloaded += RunTimeVariablesPool.Instance.OnModelUnloaded;

            Environment = new BasicEnvironment();
            Environment.Engine = Engine;
            Environment.WorkingTable = Table = new WorkingTable(Engine);
            Environment.Settings = Settings;
            Environment.UnitExpander = new UnitExpander();
            Environment.PlantWide = new PlantWideCode();
            Environment.PlantWide.Init(Table, Settings);

            Project = new BasicProjectFactory(Environment).Create("jobs");
            Folder = Project.ProjectDataPath;
            Project.SetPlantWideCodeFile(Settings.GetClassTemplateFilePath());
            Table.GlobalModel = ModelPalette.Instance().GetModel(Settings.GetDefaultModel());
            Table.GlobalModel.EnsureLoaded();
        }

        /// <summary>
        /// A unit from the palette, added as the drawing board's AddUnitCommand adds it.
        /// </summary>
        public ProcUnit Draw(string component, string name)
        {
            ProcUnit pu = UnitPalette.Instance().Units[component].Clone(Table);
            pu.Name = name;
            new AddUnitCommand(Project, Table, pu).Execute();
            return pu;
        }

        public Pipe Connect(string name, Connector output, Connector input)
        {
            // with the style WorkingTable.Connect gives a liquid pipe, which the board paints
            Pipe pipe = new Pipe { Identifier = Table.NextPID, Output = output, Input = input, Name = name, PipeStyle = new LiquidPipeStyle("Water") };
            new PipeConnectCommand(Project, Table, pipe).Execute();
            return pipe;
        }

        /// <summary>
        /// Influent1 -> Pipe1 -> Tank1 -> Pipe2 -> Effluent1.
        /// </summary>
        public void DrawPlant()
        {
            ProcUnit influent = Draw("Influent", "Influent1");
            ProcUnit tank = Draw("Tank", "Tank1");
            ProcUnit effluent = Draw("Effluent", "Effluent1");
            Connect("Pipe1", influent.GetConnector("out"), tank.GetConnector("in"));
            Connect("Pipe2", tank.GetConnector("out"), effluent.GetConnector("in"));
        }

        /// <summary>
        /// The build as MainForm.Rebuild starts it; true once the built model is loaded and the
        /// core's initial run has initialized it.
        /// </summary>
        public bool Build()
        {
            Builder.InputFile = Project.ModelXmlPath;
            Builder.OutputFile = Project.ModelDllPath;
            Builder.Start(Project, Table);
            return Pump(() => Engine.Initialized, 60000);
        }

        /// <summary>
        /// Waits for a condition while running this thread's message loop, so that panels created
        /// on it receive what the engine's threads Invoke onto them.
        /// </summary>
        public static bool Pump(Func<bool> condition, int ms = 30000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>
        /// Executes, undoes and redoes a command, checking the result after each step.
        /// </summary>
        public static void Run(ICommand command, Action done, Action undone)
        {
            command.Execute();
            done();
            command.Undo();
            undone();
            command.Redo();
            done();
        }

        /// <summary>
        /// Opens a modal dialog with open, and lets answer act on the dialog once it shows.
        /// </summary>
        public static void AnswerDialog(Action open, Action<Form> answer)
        {
            bool answered = false;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                    if (dialog == null)
                        return;
                    timer.Stop();
                    answer(dialog);
                    answered = true;
                };
                timer.Start();
                open();
            }
            Xunit.Assert.True(answered);
        }

        private static void Restore(string subkey, string name, object value)
        {
            if (value != null)
                Registry.SetValue(Key + subkey, name, value);
            else
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Zenlania\Sumo16\" + subkey, true))
                    key.DeleteValue(name, false);
        }

        public void Dispose()
        {
            RunTimeVariablesPool.Instance.Clear();
            // on another thread while this one pumps: a run still going Invokes onto panels made here
            Thread end = new Thread(() =>
            {
                if (Engine.IsModelLoaded)
                    Engine.UnloadModel();
                Engine.Core.CSumo_Destroy();
            });
            end.Start();
            Pump(() => !end.IsAlive, 30000);
            Restore("PATHS", "INST", _inst);
            Restore("Core", "buildPath", _build);
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }
    }
}
