namespace Sumo.Logic.Projects
{
    /// <summary>
    /// A file of the project data folder with its kind.
    /// </summary>
    class BasicProjectFile
    {
        public BasicProjectFileTypes Type { get; set; }
        public string Path { get; set; }

        public BasicProjectFile(BasicProjectFileTypes type, string path)
        {
            Type = type;
            Path = path;
        }
    }
}
