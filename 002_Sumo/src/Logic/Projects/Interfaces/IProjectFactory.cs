namespace Sumo.Logic.Projects.Interfaces
{
    using Sumo.Logic.Projects.V1;

    /// <summary>
    /// As is, is mainly mold-V1 (precisely that's what it is) - but if there would be major
    /// updates to V17 basic project, independent plug-ins does require that!
    /// </summary>
    interface IProjectFactory
    {
        BasicProject Create(string name);
        /// <summary>
        /// Pass projectforloading to fill an existing project instead of a new one.
        /// </summary>
        BasicProject Open(string path, BasicProject projectforloading = null);
        /// <summary>
        /// onSameThread chooses a synchronous save.
        /// </summary>
        void Save(BasicProject project, SaveType savetype, bool onSameThread, bool autosave);
        void SaveAs(BasicProject project, string name, SaveType savetype, bool onSameThread, bool autosave);
        void Close(BasicProject project);
        void Clear();   // testing code uses this
    }
}
