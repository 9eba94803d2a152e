/*
 * Contract for a named parameter table that exposes its parameters as a string-keyed dictionary
 * and as a list, clones itself, and writes XML.
 */
using System.Collections.Generic;
using Sumo.Logic.Plants;

namespace Sumo.Support.DataManipulation
{
    internal interface IParameterTable
    {
        Dictionary<string, IParameter> Table { get; }
        IList<IParameter> Rows { get; }
        string Name { get; set; }
        string TypeCell { get; set; }
        bool IsModelDependent { get; set; }

        IParameterTable Clone();

        /// <summary>
        /// Writes the table as XML into the builder, using tab as indentation.
        /// </summary>
        void ObjectXML(IStringBuilder sbuilder, string tab);

    }
}
