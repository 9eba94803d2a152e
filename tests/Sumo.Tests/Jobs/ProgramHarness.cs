using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Sumo.Engine;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.VariableTrees;
using Sumo.GUI.Main;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.SystemCodes;
using Sumo.Support.Conversion;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using Sumo.Tests.Translator;
using Sumo.Translation;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// The program behind the licence window: the registry values an installer writes, the settings, the stand-in core
    /// and compiler, the translator, and MainForm with every step of SplashInit up to MainForm_OldShown (which asks the
    /// licence). The form lives on its own UI thread with a message loop, as under Application.Run, so the program's
    /// background loads can Invoke onto it; tests run the form's own members there through Ui/Call.
    /// </summary>
    public sealed class ProgramHarness : IDisposable
    {
        private const string Key = @"HKEY_CURRENT_USER\SOFTWARE\Zenlania\Sumo16\";
        private static readonly string[] IniKeys = { "RecentProjects_Data", "AutoSave_Directory", "AutoSave_Count", "AutoSave_On", "OpenProjectInNewWindow" };

        private readonly string _oldInst, _oldBuild, _oldDir;
        private readonly string[] _oldIni;
        private readonly Thread _ui;
        private Exception _startError;

        /// <summary>Exceptions the window's events threw (Program.Main shows them; here they are kept).</summary>
        public System.Collections.Concurrent.ConcurrentBag<Exception> UiErrors { get; } = new System.Collections.Concurrent.ConcurrentBag<Exception>();

        /// <summary>A folder of the test's own; the recent list and the autosaves go here.</summary>
        public string Folder { get; }
        public string RecentFile => Path.Combine(Folder, "recent.txt");
        public string AutoSaveFolder => Path.Combine(Folder, "autosave");
        internal MainForm Form { get; private set; }

        public ProgramHarness()
        {
            Folder = Path.Combine(Path.GetTempPath(), "sumo-jobs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            _oldInst = (string)Registry.GetValue(Key + "PATHS", "INST", null);
            _oldBuild = (string)Registry.GetValue(Key + "Core", "buildPath", null);
            Registry.SetValue(Key + "PATHS", "INST", bin);
            Registry.SetValue(Key + "Core", "buildPath", ProcessCodeTree.ShippedBuildFolder);
            _oldIni = Array.ConvertAll(IniKeys, k => INIManager.Instance.ContainsKey(k) ? INIManager.Instance[k] : null);
            _oldDir = Environment.CurrentDirectory;

            var started = new ManualResetEventSlim();
            _ui = new Thread(() =>
            {
                try
                {
                    Start(bin);
                }
                catch (Exception e)
                {
                    _startError = e;
                }
                started.Set();
                // as Program.Main traps them: an exception in one event of the window does not end its message loop
                Application.ThreadException += (s, e) => UiErrors.Add(e.Exception);
                if (_startError == null)
                    Application.Run();
            });
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.IsBackground = true;
            _ui.Start();
            started.Wait();
            if (_startError != null)
            {
                Dispose();
                throw new InvalidOperationException("program did not start", _startError);
            }
        }

        /// <summary>Program.Main, the MainForm constructor and SplashInit without MainForm_OldShown.</summary>
        private void Start(string bin)
        {
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Environment.CurrentDirectory = bin;
            // GlobalSumo.SetGlobalSettings without the validator, which wants demo.sumolic beside the test host
            var settings = new MixedSettingsMgr();
            Directory.CreateDirectory(settings.LogDirectory);
            SumoLogger.Init(Path.Combine(settings.LogDirectory, "sumo" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".log"));
            GlobalSumo.Settings.SetSettings(settings);
            Sumo.Plugins.PluginList.LoadPlugins();
            foreach (Sumo.Plugins.Interfaces.ISumoPlugin plugin in Sumo.Plugins.PluginList.Plugins)
                plugin.SetDefaultINI(INIManager.Instance);
            GlobalSumo.ReloadINI();
            INIManager.Instance["RecentProjects_Data"] = RecentFile;
            INIManager.Instance["AutoSave_Directory"] = AutoSaveFolder;
            INIManager.Instance["OpenProjectInNewWindow"] = "false";
            var tw = new TranslatorWrapper();
            var precompiler = new SLCompilerDllWrapper();
            precompiler.Init("slcompiler.dll");
            var core = new SumoCore();
            if (!core.LoadCore("sumocore.dll"))
                throw new InvalidOperationException("sumocore.dll stand-in not loaded");
            var engine = new ProtoEngine(GlobalSumo.Settings.ProgramSettings, core);
            var builder = new BackgroundModelBuilder(GlobalSumo.Settings.ProgramSettings, tw, precompiler, engine);
            Form = new MainForm(GlobalSumo.Settings.ProgramSettings, builder, engine);
            SplashInitBehindTheLicence(GlobalSumo.Settings.ProgramSettings, builder, engine);
        }

        private void SplashInitBehindTheLicence(MixedSettingsMgr settings, BackgroundModelBuilder builder, ProtoEngine engine)
        {
            try
            {
                LanguageSupport.Instance().ChangeLanguage(settings.GetDefaultLanguage());
            }
            catch (Exception)
            {
                LanguageSupport.Instance().ChangeLanguage("English");
            }
            var systemcode = new SystemCodeParser().Parse(settings.GetSystemFilePath());
            Set("_systemcode", systemcode);
            SumoConverter.SystemSettings = systemcode.Settings;
            InsertSymbolForm.Init(systemcode);
            var board = new BasicDrawingBoard { Dock = DockStyle.Fill, AllowBasicUnitSelect = false, AllowPopupPanels = false, AllowRectangleUnitSelect = true };
            Set("_basicDrawingBoard", board);
            Hook(board, "ReceivedSumoFile", Form, "LoadNewProject");
            HoverFocusHelper.RegisterControl(board);
            board.BackColor = Color.White;
            board.Font = new Font("Calibri", 9.75f, FontStyle.Bold);

            var benv = new BasicEnvironment();
            benv.PlantSetup = Get<Sumo.GUI.Panels.PlantConfiguration.DrawingBoard>("dboard");
            benv.ModelSetup = Get<Sumo.GUI.Panels.ModelConfiguration.ModelSetup>("msetup");
            benv.PlantWide = Get<Sumo.GUI.Panels.PlantWide.PlantWideCode>("plantwide");
            benv.InputConstants = Get<Sumo.GUI.Panels.InputConfiguration.InputConstantsSetup>("inputconstants");
            benv.InputSetup = Get<Sumo.GUI.Panels.InputConfiguration.InputDynamicSetup>("inputsetup");
            benv.OutputSetup = Get<Sumo.GUI.Panels.OutputConfiguration.Monitor>("monitor");
            benv.Simulate = Get<Sumo.GUI.Panels.Simulation.Simulate>("sim");
            benv.DrawingBoard = board;
            benv.Engine = engine;
            benv.WorkingTable = new WorkingTable(engine);
            benv.SystemCode = systemcode;
            benv.NoteForm = Get<NoteForm>("form_notes");
            benv.Settings = settings;
            benv.MainForm = Form;
            benv.DPIHandler = Get<DPIHandler>("_dpihandler");
            benv.UnitExpander = new UnitExpander();
            benv.SanityCheck();
            Set("_projectFactory", new BasicProjectFactory(benv));

            Call("Init");
            var status = new StatusBarMgr(Get<StatusStrip>("ss"), Get<ToolStripStatusLabel>("lb_status"), Get<ToolStripStatusLabel>("lb_graphicsStatus"), Get<ToolStripSplitButton>("bt_messagepane"));
            Set("_statusMgr", status);
            Call("createDefaultProject");
            var msetup = benv.ModelSetup;
            var monitor = benv.OutputSetup;
            var sim = benv.Simulate;
            Hook(msetup, "ModelChanged", Form, "msetup_ModelChanged");
            Hook(typeof(TextBroadcaster), "Broadcasting", status, "BroadcastHandler");
            Hook(builder, "BuildStarted", status, "OnBuildStarted");
            Hook(builder, "BuildFinished", status, "OnBuildFinished");
            Hook(builder, "BuildError", status, "OnBuildError");
            Hook(builder, "BuildAborted", status, "OnBuildAborted");
            Hook(builder, "BuildFinished", engine, "OnBuildFinished");
            Hook(builder, "BuildStarted", Form, "_builder_BuildStarted");
            Hook(builder, "BuildStarted", monitor, "OnBuildStarted");
            Hook(builder, "BuildFinished", Form, "_builder_BuildFinished");
            Hook(engine, "BeforeModelLoaded", RunTimeVariablesPool.Instance, "OnModelLoaded");
            Hook(engine, "ModelLoaded", monitor, "OnModelLoaded");
            Hook(engine, "ModelLoaded", benv.PlantWide, "OnModelLoaded");
            Hook(engine, "ModelInitialized", sim, "OnModelInitialized");
            Hook(engine, "AfterModelInitialized", status, "AfterModelInitialized");
            Hook(engine, "ModelUnloaded", sim, "OnModelUnloaded");
            Hook(engine, "ModelUnloaded", monitor, "OnModelUnloaded");
            Hook(engine, "ModelUnloaded", RunTimeVariablesPool.Instance, "OnModelUnloaded");
            Hook(engine, "ModelUnloaded", status, "OnModelUnloaded");
            Hook(msetup, "ModelChanged", monitor, "OnModelChanged");
            Hook(engine, "SystemStateLoaded", sim, "OnEngineSystemStateLoaded");
            Hook(engine, "CallbackStarted", sim, "OnCallbackStarted");
            Hook(engine, "CallbackEnded", sim, "OnCallbackEnded");
            Hook(engine, "SimulationFinished", Form, "_engine_SimulationFinished");
            Hook(typeof(TextBroadcaster), "BroadcastingMsg", status, "OnMessageArrived");
            Form.Initialized = true;
            Call("MainForm_OldLoad");
            // The stand-in refuses every licence, so UndoManager runs no command and MainForm_OldLoad's handler would
            // show the licence-inactive box for each one (the model option commands of every new project among them).
            Unhook(UndoManager.Instance, "LicenseInactive", Form, "Instance_LicenseInactive");
            // MainForm_Shown makes a splash screen only while there is none (SplashInit runs from it)
            Set("_splash", new SplashScreen());
            Form.Visible = true;
        }

        /// <summary>Runs on the form's UI thread, as a menu click or timer tick does.</summary>
        public T Ui<T>(Func<T> f)
        {
            if (Thread.CurrentThread == _ui)
                return f();
            T result = default(T);
            Exception error = null;
            Form.Invoke(new MethodInvoker(() =>
            {
                try { result = f(); }
                catch (TargetInvocationException e) { error = e.InnerException; }
                catch (Exception e) { error = e; }
            }));
            if (error != null)
                throw new InvalidOperationException("failed on the UI thread", error);
            return result;
        }

        public void Ui(Action a)
        {
            Ui(() => { a(); return 0; });
        }

        /// <summary>A member of MainForm by its name, run on the UI thread.</summary>
        public object Call(string method, params object[] args)
        {
            MethodInfo m = typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return Ui(() => m.Invoke(Form, args));
        }

        public T Get<T>(string field)
        {
            return (T)typeof(MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        public void Set(string field, object value)
        {
            typeof(MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Form, value);
        }

        internal BasicProject Project => MainForm.CurrentProject;

        /// <summary>The last project put away unasked (as after a save) and a new default project, as File > New does.</summary>
        public void NewProject()
        {
            Ui(() =>
            {
                Project.IsProjectModified = false;
                Call("handleCloseProject", true);
            });
        }

        /// <summary>
        /// A unit from the palette, named and labelled as WorkingTable.AddUnit does and added by its AddUnitCommand (run
        /// directly: UndoManager asks the licence).
        /// </summary>
        internal ProcUnit Draw(string component, string name)
        {
            return Ui(() =>
            {
                WorkingTable table = Project.PlantSetup.Plant;
                ProcUnit pu = UnitPalette.Instance().Units[component].Clone(table);
                pu.Name = name;
                pu.Label.Text = table.FirstAllowedLabel(name, pu);
                new Sumo.Logic.Plants.Commands.AddUnitCommand(Project, table, pu).Execute();
                Project.IsProjectModified = true;
                return pu;
            });
        }

        /// <summary>A pipe as WorkingTable.Connect makes it between liquid ports, added by its PipeConnectCommand.</summary>
        internal void Connect(string name, Connector output, Connector input)
        {
            Ui(() =>
            {
                WorkingTable table = Project.PlantSetup.Plant;
                var pipe = new Pipe { Identifier = table.NextPID, Output = output, Input = input, Name = name, PipeStyle = new LiquidPipeStyle("Water") };
                pipe.Label.Text = table.FirstAllowedLabel(name, pipe);
                new Sumo.Logic.Plants.Commands.PipeConnectCommand(Project, table, pipe).Execute();
            });
        }

        /// <summary>Influent1 -> Pipe1 -> Tank1 -> Pipe2 -> Effluent1, a changed project.</summary>
        public void DrawPlant()
        {
            ProcUnit influent = Draw("Influent", "Influent1");
            ProcUnit tank = Draw("Tank", "Tank1");
            ProcUnit effluent = Draw("Effluent", "Effluent1");
            Connect("Pipe1", influent.GetConnector("out"), tank.GetConnector("in"));
            Connect("Pipe2", tank.GetConnector("out"), effluent.GetConnector("in"));
        }

        /// <summary>Waits until no save and no load is running.</summary>
        public void WaitIdle()
        {
            if (!WaitFor(() => Get<SaveState>("_savestate") == SaveState.None && !Get<bool>("_loadingFile")))
                throw new TimeoutException("save or load still running");
        }
        internal BasicProjectFactory Factory => Get<BasicProjectFactory>("_projectFactory");

        /// <summary>Waits, pumping nothing itself, until a condition holds on the UI thread (a background load ends).</summary>
        public bool WaitFor(Func<bool> condition, int ms = 30000)
        {
            return SpinWait.SpinUntil(() => Ui(condition), ms);
        }

        /// <summary>
        /// Starts a member on the UI thread and answers each modal window it opens (a message box, a file dialog) with
        /// the next answer, as the user would, then waits for the member to return.
        /// </summary>
        public void Answering(Action start, params Action<Form>[] answers)
        {
            var done = new ManualResetEventSlim();
            Exception error = null;
            Form.BeginInvoke(new MethodInvoker(() =>
            {
                try { start(); }
                catch (TargetInvocationException e) { error = e.InnerException; }
                catch (Exception e) { error = e; }
                done.Set();
            }));
            foreach (Action<Form> answer in answers)
                Answer(answer, () => done.IsSet);
            if (!done.Wait(30000))
                throw new TimeoutException("the job did not return; open: " + Ui(() => string.Join(", ", Application.OpenForms.Cast<Form>().Where(f => f.Visible).Select(f => f.Text + " " + f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f)))));
            if (error != null)
                throw new InvalidOperationException("failed on the UI thread", error);
        }

        /// <summary>Waits for the modal window the program opens (also from a background load) and answers it.</summary>
        public void Answer(Action<Form> answer, Func<bool> gaveUp = null, int ms = 20000)
        {
            Form dialog = null;
            if (!SpinWait.SpinUntil(() => (gaveUp != null && gaveUp()) || (dialog = Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible && f.Modal))) != null, ms) || dialog == null)
                throw new InvalidOperationException("no window to answer");
            Ui(() => answer(dialog));
            SpinWait.SpinUntil(() => !Ui(() => dialog.Visible), 10000);
        }

        /// <summary>Presses the window's button with this caption.</summary>
        public static Action<Form> Press(string caption)
        {
            return f => Controls(f).OfType<Button>().First(b => b.Text.Replace("&", "") == caption).PerformClick();
        }

        /// <summary>Types a file name into a file dialog and presses its Save or Open button.</summary>
        public static Action<Form> Choose(string path)
        {
            return f =>
            {
                Controls(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                Controls(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Save" || b.Text.Replace("&", "") == "Open").PerformClick();
            };
        }

        private static System.Collections.Generic.IEnumerable<Control> Controls(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in Controls(child))
                    yield return d;
            }
        }

        /// <summary>Subscribes source's event (a static one when source is a type) to target's method of that name.</summary>
        internal static void Hook(object source, string evt, object target, string handler)
        {
            Type st = source as Type ?? source.GetType();
            EventInfo e = st.GetEvent(evt, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            MethodInfo m = target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            e.AddEventHandler(source is Type ? null : source, Delegate.CreateDelegate(e.EventHandlerType, target, m));
        }

        private static void Unhook(object source, string evt, object target, string handler)
        {
            EventInfo e = source.GetType().GetEvent(evt);
            MethodInfo m = target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            e.RemoveEventHandler(source, Delegate.CreateDelegate(e.EventHandlerType, target, m));
        }

        public void Dispose()
        {
            if (_startError == null && Form != null && !Form.IsDisposed)
            {
                try
                {
                    Ui(() =>
                    {
                        // put away unasked: the last test may leave a changed project, whose save question nobody answers
                        Project.IsProjectModified = false;
                        Call("handleCloseProject", false);
                        Form.Dispose();
                        Application.ExitThread();
                    });
                }
                catch (Exception)
                {
                }
            }
            _ui.Join(10000);
            SetOrDelete("PATHS", "INST", _oldInst);
            SetOrDelete("Core", "buildPath", _oldBuild);
            for (int i = 0; i < IniKeys.Length; i++)
            {
                if (_oldIni[i] == null) INIManager.Instance.Remove(IniKeys[i]);
                else INIManager.Instance[IniKeys[i]] = _oldIni[i];
            }
            Environment.CurrentDirectory = _oldDir;
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }

        private static void SetOrDelete(string sub, string name, string value)
        {
            if (value != null)
                Registry.SetValue(Key + sub, name, value);
            else
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Zenlania\Sumo16\" + sub, true))
                    k?.DeleteValue(name, false);
        }
    }

    /// <summary>The jobs tests share one running program, as the program runs one window at a time.</summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramHarness>
    {
    }
}
