/*
 * Turns a system code workbook into an ISystemCode holding a Human-to-ASCII map, unit conversions,
 * model options, species conversions, constants and settings, plus the file's MD5.
 * SystemCodeParser.Parse reads the named sheets in a fixed order and returns null on any failure,
 * reporting the cause through LastError. VariablesNames is a separate lookup that maps a generic
 * symbol to a name and symbol pair.
 */
using System;
using System.Collections.Generic;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;
using ProcessCodeReader;
using Sumo.Support.Initialization;

namespace Sumo.Logic.SystemCodes {
    interface ISystemCode {
        IUnitConverter UnitConverter { get; }

        ModelOptionTableCollection ModelOptions { get; }
        SpeciesConvCollection SpeciesConv { get; }
        ParameterCollection Constants { get; }
        ParameterCollection Settings { get; }

        Dictionary<String, String> SumoConv { get; }
        String MD5Check { get; }
    }

    class SystemCode : ISystemCode {
        public IUnitConverter UnitConverter { get; set; }

        public ModelOptionTableCollection ModelOptions { get; set; }
        public SpeciesConvCollection SpeciesConv { get; set; }
        public ParameterCollection Constants { get; set; }
        public ParameterCollection Settings { get; set; }

        public Dictionary<String, String> SumoConv { get; set; }
        public String MD5Check { get; set; }

        public SystemCode(String md5check) {
            MD5Check = md5check;
        }
    }

    class VariablesNames {
        Dictionary<String, KeyValuePair<String, String>> variablesNames;
        public VariablesNames(Dictionary<String, KeyValuePair<String, String>> data) {
            variablesNames = data;
        }

        /// <summary>
        /// A missing key returns String.Empty instead of throwing; Name reads the pair's Key and
        /// Symbol reads its Value.
        /// </summary>
        public String Name(String genericSymbol) {
            String name = String.Empty;
            if (variablesNames.ContainsKey(genericSymbol)) name = variablesNames[genericSymbol].Key;
            return name;
        }

        public String Symbol(String genericSymbol) {
            String symbol = String.Empty;
            if (variablesNames.ContainsKey(genericSymbol)) symbol = variablesNames[genericSymbol].Value;
            return symbol;
        }
    }

    class SystemCodeParser : ISystemCodeParser {
        /// <summary>
        /// Values for LastError; each call to Parse resets it to EverythingOk first.
        /// </summary>
        public const int EverythingOk = 0;
        public const int SystemCodeNotFound = 1;
        public const int OpenXMLNotFound = 2;
        public const int ParsingError = 3;

        public int LastError { get; private set; }
        public ISystemCode Parse(String filePath) {
            LastError = EverythingOk;
            try {
                SourceCode src = GlobalSumo.Settings.ProcessCode.GetSourceCode(filePath);
                SystemCode sys = new SystemCode(DConv.MD5ofFile(filePath));
                Dictionary<string, string> temp = new Dictionary<string, string>();
                ParseSumoConv(src.GetCode("Sumoconv"), temp);
                sys.SumoConv = temp;
                sys.UnitConverter = ParseUnitConverter(src.GetCode("Unit conv"));
                // HumanToAsciiConversion.Init receives sys after SumoConv, UnitConverter,
                // ModelOptions and SpeciesConv are set, but while Constants and Settings are still
                // null.
                sys.ModelOptions = new ModelOptionTableCollection();
                sys.ModelOptions.LoadSheet(src.GetTaggedCode<SumoCode>("Model options"));
                sys.SpeciesConv = new SpeciesConvCollection(src.GetCode("Species"));
                HumanToAsciiConversion.Init(sys);
                // Both collections are tagged with "@FILE_" plus the path and are then filled from
                // their sheets by UnitExpander.
                ParameterCollection constants = new ParameterCollection("Constants", "@FILE_" + filePath);
                sys.Constants = Translation.UnitExpander.UpdateParameterCollection(constants, 
                                                                                    src.GetCode("Constants"), 
                                                                                    "System Constants");
                ParameterCollection settings = new ParameterCollection("System settings", "@FILE_" + filePath);
                sys.Settings = Translation.UnitExpander.UpdateParameterCollection(settings,
                                                                                src.GetCode("System settings"),
                                                                                "System Settings");
                return sys;
            }
            catch (System.IO.FileNotFoundException fnfex) {
                SumoLogger.LogException(fnfex);
                SumoLogger.LogError(LogCategory.SETUP, "Encountered exception while parsing systemcode: " + fnfex.Message);
                // A missing-file error whose message names DocumentFormat.OpenXml is classed as
                // OpenXMLNotFound; any other missing file is classed as SystemCodeNotFound.
                if (fnfex.Message.Contains("DocumentFormat.OpenXml")) LastError = OpenXMLNotFound;
                else LastError = SystemCodeNotFound;
            }
            catch (Exception ex) {
                SumoLogger.LogException(ex);
                SumoLogger.LogError(LogCategory.SETUP, "Encountered exception while parsing systemcode: " + ex.Message);
                LastError = ParsingError;
            }
            return null;
        }

        /// <summary>
        /// Maps each Human value to its ASCII value, and a repeated Human key keeps the later row.
        /// </summary>
        private void ParseSumoConv(IList<SumoCode> lst, Dictionary<string, string> dict) {
            foreach (SumoCode sumo in lst) {
                dict[sumo.GetProperty("Human")] = sumo.GetProperty("ASCII");
            }
        }

        /// <summary>
        /// Rows are either header rows or "conversion factor" rows. A header row replaces the
        /// column map with its own column names and values, leaving out tags and the variable-type
        /// column. A factor row takes its source unit from the header's "in code" entry. A factor
        /// row with no header before it, or a header without "in code", throws, and Parse reports
        /// that as ParsingError.
        /// </summary>
        private IUnitConverter ParseUnitConverter(IList<SumoCode> lst) {
            // Entries are added to UnitConverter.MasterInstance, and that same instance is
            // returned.
            UnitConverter converter = UnitConverter.MasterInstance;
            Dictionary<String, String> columns = new Dictionary<string, string>();
            foreach (SumoCode sumo in lst) {
                if (sumo.GetProperty(ProcessCodeReader.Constants.ColumnName.VariableType) == "conversion factor") {
                    String from = columns["in code"];
                    foreach (var item in columns) {
                        String value = sumo.GetProperty(item.Key);
                        if (value != null) {
                            // Values that convert to NaN are skipped; every other column,
                            // including "in code" itself, is added with its header text.
                            Double val = SumoConverter.ToDouble(value);
                            if (!Double.IsNaN(val)) converter.Add(from, item.Key, item.Value, val);
                        }
                    }
                }
                else {
                    columns.Clear();
                    foreach (String name in sumo.PropertyNames) {
                        if (!name.IsTag() && name != ProcessCodeReader.Constants.ColumnName.VariableType) {
                            columns.Add(name, sumo.GetProperty(name));
                        }
                    }
                }
            }
            return converter;
        }
    }
}
