/*
 * Contract for looking up the unit string of an engine Variable.
 */
namespace Sumo.Engine.Interfaces
{
    interface IUnitProvider
    {
        string GetUnit(Variable variable);
    }
}
