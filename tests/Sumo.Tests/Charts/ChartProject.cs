using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Sumo.Engine;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Initialization;
using Sumo.Translation;

namespace Sumo.Tests.Charts
{
    /// <summary>
    /// A project as MainForm creates one (environment, engine without a loaded core, working
    /// table), with its data folder in the temp folder.
    /// </summary>
    internal sealed class ChartProject : IDisposable
    {
        public BasicEnvironment Environment { get; private set; }
        public BasicProject Project { get; private set; }
        public string Folder { get; private set; }

        /// <summary>
        /// With variable symbols given, the engine runs on the core stand-in with a model of these
        /// plant-wide variables (REAL, unit d, value 0) loaded, as after a build.
        /// </summary>
        public ChartProject(params string[] modelVariables)
        {
            Folder = Path.Combine(Path.GetTempPath(), "sumo-charts-" + Guid.NewGuid().ToString("N"));
            if (SumoSettings.GUISettings.DPIHandler == null)
                SumoSettings.GUISettings.DPIHandler = new DPIHandler(new Form());
            Environment = new BasicEnvironment();
            SumoCore core = new SumoCore();
            if (modelVariables.Length > 0 && !core.LoadCore("sumocore.dll"))
                throw new InvalidOperationException("sumocore.dll stand-in not loaded");
            Environment.Engine = new ProtoEngine(null, core);
            Environment.Engine.BeforeModelLoaded += RunTimeVariablesPool.Instance.OnModelLoaded;
            Environment.WorkingTable = new WorkingTable(Environment.Engine);
            Environment.UnitExpander = new UnitExpander();
            Project = new BasicProject(Environment);
            Project.Create("charts", Folder, new ErrorManager());

            if (modelVariables.Length > 0)
            {
                // The model file as the slcompiler stand-in writes it: name, symbol, type (0 REAL),
                // elements, dimension variables, unit, value.
                string model = Path.Combine(Folder, "sumoproject.dll");
                if (!INIManager.Instance.ContainsKey("ModelDll_MaxSize"))
                    INIManager.Instance["ModelDll_MaxSize"] = "100000000";
                File.WriteAllText(model, "SUMOMODEL-STANDIN 1\n" + string.Concat(modelVariables.Select(v => string.Format("Sumo__Plant__{0}\tSumo__Plant__{0}\t0\t1\t\td\t0\n", v))));
                if (!Environment.Engine.LoadModel(model, Project.PlantSetup.Plant))
                    throw new InvalidOperationException("model not loaded");
                // The load ends with the core's initial run; its last data-comm comes before this.
                if (!SpinWait.SpinUntil(() => Environment.Engine.Initialized, 10000))
                    throw new InvalidOperationException("model not initialized");
            }
        }

        /// <summary>
        /// Sets a variable in the core, as a parameter change or a simulation step would.
        /// </summary>
        public void Set(string symbol, double value)
        {
            Environment.Engine.Core.CSumo_Command_Send_Blocking(string.Format(CultureInfo.InvariantCulture, "set Sumo__Plant__{0} {1}", symbol, value));
        }

        /// <summary>
        /// A plant-wide variable, which resolves without units in the plant.
        /// </summary>
        public VariableItem Variable(string symbol)
        {
            return VariableItem.Create(null, Project.PlantSetup.Plant, "Sumo__Plant__" + symbol);
        }

        /// <summary>
        /// Writes a chart tab as the project file holds it and returns its element.
        /// </summary>
        public static XmlNode Xml(Action<IStringBuilder> write)
        {
            StringBuilderWrap sb = new StringBuilderWrap();
            write(sb);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<ResultsData>" + sb.ToString() + "</ResultsData>");
            return doc.DocumentElement.FirstChild;
        }

        /// <summary>
        /// A unit of the plant with the given connectors, added as AddUnitCommand adds it.
        /// </summary>
        public ProcUnit AddUnit(string name, int inputs, int outputs)
        {
            ProcUnit unit = new ProcUnit();
            unit.Shared.MultiPU = new MultiProcessUnit { CompName = name };
            unit.Name = name;
            unit.Identifier = Project.PlantSetup.Plant.NextPID;
            for (int i = 0; i < inputs; i++)
                unit.Connectors.Add(new Connector(unit, "in" + i, "L", ConIO.Inp, PointF.Empty));
            for (int i = 0; i < outputs; i++)
                unit.Connectors.Add(new Connector(unit, "out" + i, "L", ConIO.Outp, PointF.Empty));
            new AddUnitCommand(Project, Project.PlantSetup.Plant, unit).Execute();
            return unit;
        }

        /// <summary>
        /// Connects the first free output of one unit to the first free input of another, as
        /// PipeConnectCommand does.
        /// </summary>
        public Pipe Connect(ProcUnit from, ProcUnit to)
        {
            Pipe pipe = new Pipe();
            pipe.Output = from.Connectors.First(c => c.CType == ConIO.Outp && c.Pipes.Count == 0);
            pipe.Input = to.Connectors.First(c => c.CType == ConIO.Inp && c.Pipes.Count == 0);
            pipe.Identifier = Project.PlantSetup.Plant.NextPID;
            pipe.Name = "Pipe" + pipe.Identifier;
            new PipeConnectCommand(Project, Project.PlantSetup.Plant, pipe).Execute();
            return pipe;
        }

        public void Dispose()
        {
            RunTimeVariablesPool.Instance.Clear();
            if (Environment.Engine.IsModelLoaded)
                Environment.Engine.UnloadModel();
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }
    }
}
