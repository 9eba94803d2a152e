/*
 * Holds the plant, as a WorkingTable, for a project setup.
 */
namespace Sumo.Logic.Projects.Interfaces
{
    using Sumo.Logic.Plants;

    interface IPlantSetup
    {
        WorkingTable Plant { get; set; }
    }
}
