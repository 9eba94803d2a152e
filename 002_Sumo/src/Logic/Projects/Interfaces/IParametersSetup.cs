namespace Sumo.Logic.Projects.Interfaces
{
    using Sumo.Logic.Plants;
    using Sumo.Support.DataManipulation;

    /// <summary>
    /// Modified parameter tables, stored as key, then table, then symbol.
    /// </summary>
    interface IParametersSetup
    {
        IParametersStorage<int> ParametersTablesModifications { get; set; }
        IParametersStorage<string> ModelsTablesModifications { get; set; }
        // to establish what GUI list to load - there is no storage of parameter values per se...
        IParametersStorage<int> LocalParametersTablesModifications { get; set; }
   }
}
