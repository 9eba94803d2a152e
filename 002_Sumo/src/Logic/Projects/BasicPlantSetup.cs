namespace Sumo.Logic.Projects
{
    using Sumo.Logic.Plants;
    using Sumo.Logic.Projects.Interfaces;

    /// <summary>
    /// The plant of a project.
    /// </summary>
    class BasicPlantSetup : IPlantSetup
    {
        public WorkingTable Plant { get; set; }
    }
}
