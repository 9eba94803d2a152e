namespace Sumo.SumoExport
{
    /// <summary>
    /// Where a loaded plugin came from.
    /// </summary>
    internal class PluginInfo
    {
        public string FullPath { get; private set; }

        public PluginInfo(string fullPath)
        {
            this.FullPath = fullPath;
        }
    }
}
