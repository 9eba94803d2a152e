/*
 * Holds in one object everything the rest of the program reaches through the environment: the
 * configuration panels, drawing boards, engine, working table, system code, settings, main form
 * and helpers. A new environment owns only its SumoAPI, and whoever builds the program assigns the
 * other parts afterwards. SanityCheck then confirms that every part except Project and API is set,
 * and throws on the first missing one. The constructor publishes the object as Instance, so the
 * environment constructed most recently is the one Instance returns.
 */
using System;

namespace Sumo.Logic.Projects
{
    using Sumo.Engine;
    using Sumo.GUI.Basic.Drawingboards;
    using Sumo.GUI.Main;
    using Sumo.GUI.Panels.InputConfiguration;
    using Sumo.GUI.Panels.ModelConfiguration;
    using Sumo.GUI.Panels.OutputConfiguration;
    using Sumo.GUI.Panels.PlantConfiguration;
    using Sumo.GUI.Panels.PlantWide;
    using Sumo.GUI.Panels.Simulation;
    using Sumo.Logic.Plants;
    using Sumo.Logic.Projects.V1;
    using Sumo.Logic.SystemCodes;
    using Sumo.SumoExport;
    using Sumo.Support.Conversion;
    using Sumo.Support.Initialization;
    using Sumo.Translation;

    /// <summary>
    /// Everything a project needs around it: the panels, the drawing board, the engine, the shared
    /// working table, the system code and the settings. The last one created is Instance.
    /// </summary>
    class BasicEnvironment
    {
        /// <summary>
        /// Written only by the constructor and never reset here, so it keeps pointing at the most
        /// recently constructed environment.
        /// </summary>
        public static BasicEnvironment Instance { get; private set; }

        public DrawingBoard PlantSetup { get; set; }
        public ModelSetup ModelSetup { get; set; }
        public PlantWideCode PlantWide { get; set; }
        public InputConstantsSetup InputConstants { get; set; }
        public InputDynamicSetup InputSetup { get; set; }
        public Monitor OutputSetup { get; set; }
        public Simulate Simulate { get; set; }
        public BasicDrawingBoard DrawingBoard { get; set; }
        public ProtoEngine Engine { get; set; }
        public WorkingTable WorkingTable { get; set; }
        public ISystemCode SystemCode { get; set; }
        public NoteForm NoteForm { get; set; }
        public MixedSettingsMgr Settings { get; set; }
        public MainForm MainForm { get; set; }
        public DPIHandler DPIHandler { get; set; }
        public UnitExpander UnitExpander { get; set; }
        public SumoAPI API { get; private set; }

        /// <summary>
        /// The project currently open; the project factory sets it.
        /// </summary>
        public BasicProject Project { get; set; }

        public BasicEnvironment()
        {
            // The API is created before Instance is updated. While the SumoAPI constructor runs,
            // Instance therefore still refers to the previous environment, or to null for the
            // first one.
            API = new SumoAPI(this);
            Instance = this;
        }

        /// <summary>
        /// Throws when a part that projects need has not been set.
        /// </summary>
        public void SanityCheck()
        {
            // The parts are checked in this order, and the first null one is the one reported. For
            // example, if both Engine and Settings are unset, the exception names Engine. Project
            // and API are not checked.
            Check(PlantSetup, "PlantSetup");
            Check(ModelSetup, "ModelSetup");
            Check(PlantWide, "PlantWide");
            Check(InputConstants, "InputConstants");
            Check(InputSetup, "InputSetup");
            Check(OutputSetup, "OutputSetup");
            Check(Simulate, "Simulate");
            Check(DrawingBoard, "DrawingBoard");
            Check(Engine, "Engine");
            Check(WorkingTable, "WorkingTable");
            Check(SystemCode, "SystemCode");
            Check(NoteForm, "NoteForm");
            Check(Settings, "Settings");
            Check(MainForm, "MainForm");
            Check(DPIHandler, "DPIHandler");
            Check(UnitExpander, "UnitExpander");
        }

        private static void Check(object part, string name)
        {
            // Any non-null reference passes; the part's own state is not looked at.
            if (part == null)
                throw new InvalidOperationException(string.Format("The environment has no {0}.", name));
        }
    }
}
