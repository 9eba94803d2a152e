/*
 * Parsed system code: its unit converter, model option tables, constant and setting parameters,
 * species conversions, the SumoConv string map and an MD5 check string.
 */
using System.Collections.Generic;

namespace Sumo.Logic.SystemCodes
{
    using Sumo.Support.Conversion;
    using Sumo.Support.DataManipulation;

    interface ISystemCode
    {
        IUnitConverter UnitConverter { get; }
        ModelOptionTableCollection ModelOptions { get; }
        ParameterCollection Constants { get; }
        ParameterCollection Settings { get; }
        SpeciesConvCollection SpeciesConv { get;  }
        Dictionary<string,string> SumoConv { get;  }  
        string MD5Check { get;  }
    }
}
