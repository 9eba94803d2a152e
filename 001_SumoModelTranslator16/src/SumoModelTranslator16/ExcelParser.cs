using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using ProcessCodeReader;
using SumoModelTranslator16.Interfaces;
using Utl;

namespace SumoModelTranslator16
{
    /// <summary>
    /// Shared state of a translation: the plant being translated, the log and the cancel flag,
    /// plus the helpers that turn table rows into model objects.
    /// </summary>
    [ComVisible(false)]
    public static class ExcelParser
    {
        private const string ModuleName = "SMT";
        private static ISumoLogger logger;

        /// <summary>
        /// The plant being translated. Only one plant can be translated at a time.
        /// </summary>
        public static IntegratedModel PlantInstance { get; set; }

        /// <summary>
        /// Set to stop a running XML generation; it is cleared when a new one starts.
        /// </summary>
        public static bool IsXmlGenerationCanceled { get; set; }

        /// <summary>
        /// A model reference id in a symbol, for example "MODEL_1" in "MODEL_1..k".
        /// </summary>
        public static readonly Regex ModelParameterPattern = new Regex(@"MODEL_[A-Za-z0-9]+", RegexOptions.Compiled);

        public static void SetLogger(ISumoLogger sumoLogger)
        {
            logger = sumoLogger;
        }

        /// <summary>
        /// Without a logger the message goes to the trace only.
        /// </summary>
        public static void Log(string msg, int level = 1)
        {
            if (logger == null)
            {
                System.Diagnostics.Trace.WriteLine(msg);
                return;
            }
            logger.LogInfo(ModuleName, msg);
        }

        /// <summary>
        /// An empty line.
        /// </summary>
        public static void Log(int level = 1)
        {
            if (logger == null)
            {
                System.Diagnostics.Trace.WriteLine("");
                return;
            }
            logger.NewLine();
        }

        /// <summary>
        /// The port part of "Unit..port".
        /// </summary>
        public static string GetConnectionPlaceholderName(string unitAndPortName)
        {
            int separator = unitAndPortName.LastIndexOf("..");
            return separator < 0 ? unitAndPortName : unitAndPortName.Substring(separator + 2);
        }

        /// <summary>
        /// Reads the model workbook "&lt;name&gt;.xlsm" from the model base folder (or the
        /// additional one): state variables from its Species sheet, parameters and code.
        /// </summary>
        public static Model CreateModel(string modelName)
        {
            var model = new Model { Name = modelName };
            model.StateVariables = new ParentedList<StateVariable>(model);
            model.Species = new ParentedList<IonicSpecies>(model);
            model.MeasuredVariables = new MeasuredVariables();

            var fileName = new[] { FolderConfiguration.ModelBasePath, FolderConfiguration.AdditionalModelBasePath }
                .Where(path => !string.IsNullOrEmpty(path))
                .Select(path => Path.Combine(path, modelName + ".xlsm"))
                .FirstOrDefault(File.Exists);
            if (fileName == null)
            {
                throw new FileNotFoundException("Model workbook not found: " + modelName + ".xlsm", modelName + ".xlsm");
            }

            var source = Reader.GetSourceCode(fileName);
            foreach (var line in source.GetCode("Species"))
            {
                var stateVariable = new StateVariable(line.GetProperty("Symbol"))
                {
                    Unit = line.GetProperty("Unit") ?? string.Empty,
                    Rules = (line.GetProperty("Rule") ?? "").ToRules(),
                    Parent = model
                };
                foreach (var propertyName in line.PropertyNames)
                {
                    stateVariable.SetProperty(propertyName, line.GetProperty(propertyName));
                }
                model.StateVariables.Add(stateVariable);
                model.Species.Add(new IonicSpecies { Symbol = stateVariable.Symbol });
            }
            model.Parameters = ReadParameters(source);
            model.ModelCode = ReadCode(source);
            return model;
        }

        /// <summary>
        /// The code tables of the Code sheet of a workbook, one assignment block per table.
        /// </summary>
        public static CodeContainer GetCodeFromFile(string fileName)
        {
            return ReadCode(Reader.GetSourceCode(fileName));
        }

        /// <summary>
        /// The parameter tables of the Parameters sheet of a workbook.
        /// </summary>
        public static Parameters GetParametersFromFile(string fileName)
        {
            return ReadParameters(Reader.GetSourceCode(fileName));
        }

        private static ProcessCode processCode;

        private static ProcessCode Reader
        {
            get { return processCode ?? (processCode = new ProcessCode(logger)); }
        }

        /// <summary>
        /// A table is written to the first location of its "Codelocation(...)" info, or to the
        /// load block when it names none.
        /// </summary>
        private static CodeContainer ReadCode(SourceCode source)
        {
            var code = new CodeContainer();
            foreach (var table in source.GetTablesOf("Code"))
            {
                var location = (table.Header.GetProperty("$info") ?? "").Replace(" ", "").ToCodeLocations().FirstOrDefault()
                    ?? new CodeLocation("LoadBlock", "setvalues");
                var block = new AssignmentBlock { CodeLocation = location, Parent = code };
                block.Assignments.GroupInfo = table.Header.GetProperty("$name");
                foreach (var line in table.GetCodeLines())
                {
                    block.Assignments.Add(new SimpleAssignment(line.GetProperty("Symbol"), line.GetProperty("Expression"))
                    {
                        Unit = line.GetProperty("Unit") ?? string.Empty,
                        Rules = (line.GetProperty("Rule") ?? "").ToRules(),
                        Parent = block
                    });
                }
                code.AssignmentBlocks.Add(block);
            }
            return code;
        }

        /// <summary>
        /// One list per table; a table typed Kinetic, Stoichiometric or Equilibrium gives its
        /// parameters that type.
        /// </summary>
        private static Parameters ReadParameters(SourceCode source)
        {
            var parameters = new Parameters();
            foreach (var table in source.GetTablesOf("Parameters"))
            {
                ParameterType type;
                var list = new ParentedInfoTypeList<Parameter>(parameters)
                {
                    GroupInfo = table.Header.GetProperty("$name"),
                    Type = Enum.TryParse(table.Header.GetProperty("$type"), true, out type) ? type : ParameterType.Undef
                };
                foreach (var line in table.GetCodeLines())
                {
                    list.Add(new Parameter(line.GetProperty("Symbol"), line.GetProperty("Name"), line.GetProperty("Value") ?? line.GetProperty("Default"),
                        line.GetProperty("Unit"), line.GetProperty("Low limit"), line.GetProperty("High limit"), (line.GetProperty("Rule") ?? "").ToRules())
                    {
                        Parent = parameters
                    });
                }
                parameters.ParameterEntries.Add(list);
            }
            return parameters;
        }

        /// <summary>
        /// A row with a symbol starts a new table; the rows after it without a symbol add
        /// expressions to it. Every row gets the columns of all rows of its table.
        /// </summary>
        public static IList<CodeArrayTable> CreateCodeArrayTables(TableEntityCreateContext context)
        {
            var tables = new List<CodeArrayTable>();
            CodeArrayTable table = null;
            foreach (var row in context.EntityRows)
            {
                if (!string.IsNullOrEmpty(row.Symbol) || table == null)
                {
                    table = new CodeArrayTable
                    {
                        Symbol = row.Symbol ?? string.Empty,
                        Rules = row.Rules ?? new List<string>(),
                        CodeLocation = new CodeLocation(context.EntityCodeLocation.CodeBlockName, context.EntityCodeLocation.Section),
                        Parent = context.Parent
                    };
                    tables.Add(table);
                }
                table.CodeArrayRows.Add(row);
            }
            foreach (var codeArrayTable in tables)
            {
                var columns = codeArrayTable.CodeArrayRows.SelectMany(r => r.ExpressionsWithColumn.Keys).Distinct().ToList();
                foreach (var row in codeArrayTable.CodeArrayRows)
                {
                    row.ExtendExpressions(columns);
                }
                codeArrayTable.ExpressionHeaders = codeArrayTable.CodeArrayRows.First().CreateExpressionHeaders().ToList();
            }
            return tables;
        }

        /// <summary>
        /// What a table of entities (array rows) is made from: the rows, the component owning
        /// them and the code location they are written to.
        /// </summary>
        public class TableEntityCreateContext
        {
            public INamespaceProvider Parent { get; set; }
            public IList<CodeArrayRow> EntityRows { get; set; }
            public CodeLocation EntityCodeLocation { get; set; }
        }
    }
}
