namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
    using Sumo.Logic.Projects.V1;

    /// <summary>
    /// IEqScheme is used only for parsing and cloning. It's not a "scheme"...
    /// </summary>
    interface IEqScheme
    {
        string Name { get; }
        GeneralEquationTab CreateEq(BasicProject project, string name);
    }
}
