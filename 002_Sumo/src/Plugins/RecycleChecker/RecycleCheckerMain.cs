/*
 * Finds process units in a plant that have no flow route out, and flags a Metal model that also
 * has volumeless units. Init binds the project and clears all results, so it must run before
 * Explore. Explore does all the work. It seeds a search with every unit that has no output
 * connector, or has an output connector with no pipes. It then walks upstream from those seeds
 * through input pipes, and puts every unit it never reaches into NoWayOutUnits. Along the way it
 * records the flow names of plant inlets and outlets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.DataManipulation;
using Sumo.Support;
using Sumo.Support.Conversion;
using Sumo.Support.Logging;
using System.Windows.Forms;
using Sumo.GUI.Main;
using Sumo.Support.Initialization;

namespace Sumo.Plugins.RecycleChecker
{
    class RecycleCheckerMain : Sumo.Plugins.Interfaces.ISumoPlugin
    {
        /// <summary>
        /// Units from which no chain of pipes leads downstream to a seed unit. The set is rebuilt
        /// on each Explore.
        /// </summary>
        public HashSet<ProcUnit> NoWayOutUnits { get; private set; }
        /// <summary>
        /// Flow names (SumoName with "Q") of units that have output connectors but no input
        /// connectors.
        /// </summary>
        List<string> _inputs = new List<string>();
        /// <summary>
        /// Flow names of units that have input connectors but no output connectors. A unit with
        /// neither kind lands in neither list.
        /// </summary>
        List<string> _outputs = new List<string>();
        BasicProject _project;

        public RecycleCheckerMain()
        {
            NoWayOutUnits = new HashSet<ProcUnit>();
        }

        public void SetDefaultINI(INIManager inimanager)
        {
            // Registers the steady-state tolerance key with its default of 1e-6, so it appears in
            // the settings file.
            inimanager.AddCommentedValue("RecycleChecker_SteadyTolerance", "1e-6", "Tolerance between influent and effluent flows in steady state");
        }

        public void GUILoaded(MainForm mainform)
        {

        }

        public void Init(BasicProject project)
        {
            _project = project;
            NoWayOutUnits.Clear();
            _inputs.Clear();
            _outputs.Clear();
        }

        public void Explore()
        {
            _inputs.Clear();
            _outputs.Clear();
            LinkedList<ProcUnit> queue = new LinkedList<ProcUnit>();
            HashSet<ProcUnit> visited = new HashSet<ProcUnit>();
            NoWayOutUnits.Clear();
            bool metal = false;
            bool volumeless = false;
            // Pass one classifies each unit by counting its connectors and decides whether the
            // unit seeds the upstream search.
            foreach(ProcUnit pu in _project.PlantSetup.Plant.Units.Values)
            {
                int inConn = 0;
                int outConn = 0;
                bool hasNoWay = false;
                // Both flags are set by any matching unit. They need not be the same unit.
                if(pu.Shared.MultiPU.CompName == "Metal")
                {
                    metal = true;
                }
                if(pu.Attributes.IsAttributePresent("Volumeless") != AttributePresent.NotPresent)
                {
                    volumeless = true;
                }
                foreach(Connector conn in pu.Connectors)
                {
                    if(conn.CType == ConIO.Inp)
                    {
                        inConn++;
                    }
                    else
                    {
                        outConn++;
                        if(conn.Pipes.Count == 0)
                        {
                            hasNoWay = true;
                        }
                    }
                }
                // A unit without output connectors is always a seed. For example, a unit with 1
                // input and 0 outputs goes into _outputs, and one with 0 inputs and 2 outputs goes
                // into _inputs.
                if(outConn == 0)
                {
                    hasNoWay = true;
                    if(inConn > 0)
                        _outputs.Add(HumanToAsciiConversion.SumoName(pu, "Q"));
                }
                else if(inConn == 0)
                {
                    _inputs.Add(HumanToAsciiConversion.SumoName(pu, "Q"));
                }
                if(hasNoWay)
                {
                    visited.Add(pu);
                    queue.AddFirst(pu);
                }
            }

            // Walks upstream. The queue is used as a stack (AddFirst, then First), so the order is
            // depth-first. The visited set keeps each unit from being queued twice, and the final
            // set does not depend on the order.
            while(queue.Count > 0)
            {
                ProcUnit current = queue.First();
                queue.RemoveFirst();
                foreach(Connector conn in current.Connectors)
                {
                    if(conn.CType == ConIO.Inp && conn.Pipes.Count > 0)
                    {
                        foreach(Pipe pipe in conn.Pipes)
                        {
                            // The far end of a pipe on this input connector belongs to the
                            // upstream unit that feeds it.
                            ProcUnit otherPU = pipe.OtherConnector(conn).Owner;
                            if(!visited.Contains(otherPU))
                            {
                                visited.Add(otherPU);
                                queue.AddFirst(otherPU);
                            }
                        }
                    }
                }
            }

            // Any unit never reached has no downstream path to a seed. An example is a closed loop
            // whose units send all their piped outputs back into the loop.
            foreach(ProcUnit pu in _project.PlantSetup.Plant.Units.Values)
            {
                if(!visited.Contains(pu))
                {
                    NoWayOutUnits.Add(pu);
                }
            }
            // Broadcasts the info message only when both a Metal unit and a volumeless unit were
            // seen.
            if(metal && volumeless)
            {
                TextBroadcaster.Broadcast(this, 
                    new SumoMessage(SumoMessageCategory.ModelBuilding, 
                        LanguageSupport.Instance().Translate("@INFO_TRANSLATOR_METALPLUSVOLUMELESS"), "-", BasicErrorTypes.Info));
            }
        }

        public void Save(string directory)
        {
            
        }

        public void Load(string directory)
        {
            
        }
    }
}
