using System.Windows.Forms;

namespace Sumo.GUI.Main
{
    using Sumo.Support.DataManipulation;
    using Sumo.Logic.Projects.V1;

    /// <summary>
    /// Different kind of states what save is done.
    /// </summary>
    enum SaveState { None, AutoSave, Save, CrashSave }
}
