/*
 * Contract for a parameter: a symbol, arguments read and written by id, an owning ProcUnit, and a
 * clone.
 */
using Sumo.Logic.Plants;

namespace Sumo.Support.DataManipulation
{
    internal interface IParameter
    {
        string Symbol { get; set; }
        void SetArg(int id, string value);
        string GetArg(int id);
        ProcUnit Owner { get; set; }
        IParameter Clone();
        int Count();
    }
}
