/*
 * Enumerations the engine uses for value types, variable scope, model initialization results and
 * model loading progress.
 */
using Sumo.Engine;

namespace Sumo.Engine
{
    enum CType_e
    {
        REAL,       // 0 
        INT,        // 1
        BOOL,       // 2 
        STRING,     // 3
        REALARRAY,  // 4
        /// <summary>
        /// NumOfTypes is 5, the count of the five data types listed before it, and Unknown comes
        /// after it as 6.
        /// </summary>
        NumOfTypes, // 5
        Unknown     // 6
    }

    enum VariableType
    {
        System,
        Unit,
        UnitModel,
        Connector,
        ConnectorModel,
        Model,
        PlantWide,
        Undefined,
    }

    enum InitModelReturnVal
    {
        OK = 0,
        MODELLOADFAILED = 1,
        VARIABLEFAILURE = 2,
        MODELNOTFOUND = 3,
        MODELTOOBIG = 4
    }

    enum ModelLoadedStatus
    {
        NotLoaded,
        Loaded,
        ModelLoadCompleted,
        Initialized
    }

}
