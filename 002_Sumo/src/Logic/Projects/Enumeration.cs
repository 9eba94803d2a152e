/*
 * Enumerations for project save kinds, packaging progress, error severities and the numbered
 * project file types.
 */
namespace Sumo.Logic.Projects
{
    enum SaveType { Debug, Normal, Email }

    enum PackageStatus { Packing, Succeeded, Failed }

    enum BasicErrorTypes { Info, Fix, Warning, Error, Main }

    /// <summary>
    /// Numbering starts at 1, so no file type maps to 0.
    /// </summary>
    enum BasicProjectFileTypes
    {
        ProjectFile = 1,
        PlantFile = 2,
        ModelXMLFile = 3,
        ModelDLLFile = 4,
        LogFile = 5,
        PlantUserScriptFile = 6,
        PlantWideCodeFile = 7,
        SystemStates = 8,
        // INT conversion used in implementations - never go beyond 9!
    }
}
