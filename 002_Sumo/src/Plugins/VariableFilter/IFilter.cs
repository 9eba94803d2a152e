/*
 * Filter that maps one name-keyed dictionary of variables to another.
 */
using System.Collections.Generic;
using Sumo.Engine;

namespace Sumo.Plugins.VariableFilter
{
    interface IFilter
    {
        Dictionary<string, Variable> Execute(Dictionary<string, Variable> variables);
    };
}
