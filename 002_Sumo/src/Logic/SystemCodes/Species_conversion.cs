/*
 * Builds a lookup of species conversion rows keyed by Symbol, where each SpeciesConvParameter
 * keeps the row's Symbol, ASCII, Name, Unit and Rule as plain strings.
 */
using System;
using System.Collections.Generic;
using ProcessCodeReader;

namespace Sumo.Logic.SystemCodes {
    class SpeciesConvCollection {
        public Dictionary<string, SpeciesConvParameter> Parameters { get; private set; }

        public SpeciesConvCollection(IList<SumoCode> lst) {
            Parameters = new Dictionary<string, SpeciesConvParameter>();
            foreach (SumoCode sumo in lst) {
                SpeciesConvParameter par = new SpeciesConvParameter();
                par.Symbol = sumo.GetProperty("Symbol");
                par.ASCII = sumo.GetProperty("ASCII");
                par.Name = sumo.GetProperty("Name");
                par.Unit = sumo.GetProperty("Unit");
                par.Rule = sumo.GetProperty("Rule");
                // When symbols repeat, the later row replaces the earlier one in the dictionary.
                Parameters[par.Symbol] = par;
            }
        }
    }

    class SpeciesConvParameter {
        public String Symbol { get; set; }
        public String Name { get; set; }
        public String ASCII { get; set; }
        public String Unit { get; set; }
        public String Rule { get; set; }
    }
}
