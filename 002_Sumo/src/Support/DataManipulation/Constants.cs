using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Sumo.Support.DataManipulation
{
    /// <summary>
    /// Shared constants and regexes; several nested classes hold mutable statics that their static
    /// constructors or DPICheck overwrite at run time.
    /// </summary>
    static class Constants
    {
        /// <summary>
        /// Contains constant strings/variables that needs to be same in all Sumo versions
        /// </summary>
        public static class Versioning
        {
            // For variablenames.dat, file.dataPath
            public const string VersionNumber = "16-build143";

            // Where (base) version .ini is located
            // Used for sharing registry ini-settings
            // Registry.cs
            public const string RegistryVersion = "Sumo16";
            // All registry adds this name -> HKEY_CURRENT_USER\Software\GARRILIN\Sumo16
            // This is needed for keeping multiple versions of Sumo in same machine.

            // Where user ini files are located
            // AppData has this name -> %AppData%\Local\GARRILIN\Sumo16 or ...\Sumo12-plantv42
            public const string AppDataVersion = "Sumo16";

            // Used for identifying session that was originated from older version of
            // Sumo. In that case session clean up is done and also version is
            // stamped to project/session
            // file.cs
            public const string ProjectVersion = "1"; // project version
            public const string PlantVersion = "4.2";

            /// <summary>
            /// Mutable static, not const: it starts empty and any writer replaces it at run time.
            /// </summary>
            public static string PlantwideTemplateMD5 = "";

        }

        /// <summary>
        /// Contains constant strings and variables referenced to core.dll and system code
        /// </summary>
        public static class Core
        {
            /// <summary>
            /// The "__" delimiter here differs from the ".." delimiter in SMT; the two are not
            /// interchangeable.
            /// </summary>
            public const string NamespaceDelimiter = "__";
            public const string PlantNamespace = "Sumo__Plant__";
            public const string SLCompilerDLL = "slcompiler.dll";
            public const string SLCompilerFlags = "-O0";

            // for generating time strings
            public static readonly Regex CoreDateTime = new Regex(@"([0-9]+)-([0-9]+)-([0-9]+)T([0-9]+):([0-9]+):([0-9]+)", RegexOptions.Compiled);

        }

        public static class DPI
        {
            /// <summary>
            /// 10 is only the value before the static constructor runs; after that it is the
            /// measured pixel height of "10000.0" in the default system font.
            /// </summary>
            public static float DefaultFontHeight = 10;

            public static float DPIScale = 1;

            /// <summary>
            /// Runs once, before first access to DPI; Popup.DPICheck may overwrite
            /// DefaultFontHeight again later with a Graphics-based measurement.
            /// </summary>
            static DPI()
            {
                Constants.DPI.DefaultFontHeight = TextRenderer.MeasureText("10000.0", SystemFonts.DefaultFont).Height;
            }
        }

        /// <summary>
        /// Constatns and regexes associated with parameter tables
        /// </summary>
        public static class ParameterTables
        {
            // Constant strings used inside parameter tables like symbol, value etc
            public const string Symbol = "symbol";
            public const string Value = "value";
            public const string Handling = "handling";
            public const string Name = "name";
            public const string StateVariable = "statevariable";
            public const string Data = "data";

            // array regex: responsible for value range
            public static readonly Regex ArrayRegex = new Regex(@"\[(.*?)\]", RegexOptions.Compiled);
            /// <summary>
            /// Captures only a trailing bracket group, e.g. "x[3]" gives "3", while "x[3]y" does
            /// not match.
            /// </summary>
            public static readonly Regex ArrayElementRegex = new Regex(@"\[([^\]]+)\]$", RegexOptions.Compiled);

            // checks whether symbol = value or symbol = default
            public static readonly Regex ParamValue = new Regex(@"^((value.*)|(default.*))$", RegexOptions.Compiled);
            public static readonly Regex SymbolKey = new Regex(@"^symbol$", RegexOptions.Compiled);

            /// <summary>
            /// Matches "default name" or "expression name" with no parenthesis after the keyword;
            /// group 2 is the rest of the line.
            /// </summary>
            public static readonly Regex ArrayHeaderElementRegex = new Regex(@"^(default|expression)\s+([^(]+)$", RegexOptions.Compiled);
            /// <summary>
            /// Interval header such as "default x (1 to 5)": group 2 must be digits, group 3 is any
            /// text up to ")".
            /// </summary>
            public static readonly Regex ArrayHeaderIntervalRegex = new Regex(@"^(default|expression)\s+[^\s]+\s*\(([0-9]+)\s+to\s+([^)]+)\s*\)$", RegexOptions.Compiled);
            /// <summary>
            /// Tail interval whose start is "something-N", e.g. "default x (n-2 to n)" gives group
            /// 2 "n-2" and group 3 "n".
            /// </summary>
            public static readonly Regex ArrayHeaderTailIntervalRegex = new Regex(@"^(default|expression)\s+[^\s]+\s*\(([^\-\)]+\-[0-9]+)\s+to\s+([^)]+)\s*\)$", RegexOptions.Compiled);
        }

        /// <summary>
        /// Constants related to process units
        /// </summary>
        public static class ProcUnit
        {
            public const string Name = "name";
            public const string CompName = "class";
            public const string Left = "left";
            public const string Top = "top";
            public const string Rotates = "rotates";
            public const string HMirror = "horizontalmirror";
            public const string VMirror = "verticalmirror";
            public const string ShowName = "showname";
            public const string ModelParameter = "modelparameter";
            public const string CustomModelParameter = "custommodelparameter";
            public const string Attribute = "attribute";
            public const string InputDataTable = "inputdata";
            public const string Label = "label";
            public const string LabelVisible = "labelvisible";
            public const string CenterX = "centerx";
            public const string CenterY = "centery";
            /// <summary>
            /// Anchored at both ends, so one space or dot anywhere rejects the whole name; an empty
            /// name also fails because of "+".
            /// </summary>
            public static readonly Regex ValidCharsInPlantV4Name = new Regex("^[a-zA-Z0-9_]+$");
        }

        /// <summary>
        /// Progress values on a 0..94 scale; extraction takes 2..41 (start 2, length 40) and the
        /// model DLL takes 51..90, so the fixed steps must stay in the gaps between these ranges.
        /// </summary>
        public static class Loading
        {
            // new loading values
            public const int CreateProjectDirectory = 1;
            public const int ExtractDataStart = 2;
            public const int ExtractDataLength = 40;
            public const int SetDataPath = 43;
            public const int InitializeProject = 44;
            public const int LoadingPlant = 45;
            public const int LoadingLayout = 46;
            public const int LoadingModelOptions = 47;
            public const int LoadingCharts = 48;
            public const int SetTabs = 49;
            public const int SetCharts = 50;

            // actual load DLL ...
            public const int LoadModelDLLStart = 51;
            public const int LoadModelDLLLength = 40;

            public const int PopulateErrorBoard = 92;
            public const int ApplyProjectSettings = 93;
            public const int LoadingFinished = 94;

            // match a string preceding a unique id, will remove at load time
            public static readonly Regex AutosaveSuffix = new Regex(@"\.[0-9_]+$", RegexOptions.Compiled);
        }

        /// <summary>
        /// Constants related to popups
        /// </summary>
        public static class Popup
        {
            // language numerical is 10.0E-8 so width as being width of it
            public static float SpaceForNumbers = 50;
            public const float CloseButtonSize = 16;
            public const float Margin = 5;
            public const float ShadowDist = 4;
            public const float ShadowClose = 4;

            /// <summary>
            /// 50 is only a fallback; the static constructor replaces it with the measured width of
            /// a sample number string.
            /// </summary>
            static Popup()
            {
                SpaceForNumbers = TextRenderer.MeasureText("1.2345E-10", SystemFonts.DefaultFont).Width;
            }

            /// <summary>
            /// Graphics.MeasureString can give a different size than TextRenderer, so after this
            /// call both SpaceForNumbers and DPI.DefaultFontHeight follow this Graphics; the width
            /// is truncated to whole pixels.
            /// </summary>
            public static void DPICheck(Graphics gr)
            {
                SizeF size = gr.MeasureString("1.2345E-10", SystemFonts.DefaultFont);
                SpaceForNumbers = (int)size.Width;
                Constants.DPI.DefaultFontHeight = size.Height;
            }
        }

        /// <summary>
        /// Constants related to tablecharts
        /// </summary>
        public static class TableChart
        {
            public const int ColumnLineSelectRadius = 5;
            public const int MinColumnWidth = 20; // up to tablecharts to decide this

            // for moving selection cell
            public static int MoveSpeed = 20;
            public static int MoveMargin = 20;

            /// <summary>
            /// Magnitudes below this are treated as negligible by the table charts.
            /// </summary>
            public static double NegligibleLimit = 1E-30;
        }

        public static class SVExtension
        {
            /// <summary>
            /// Cache with no eviction or locking: one Regex per distinct string, kept for the
            /// process lifetime, and not safe for concurrent first use.
            /// </summary>
            private static Dictionary<string, Regex> _matches = new Dictionary<string, Regex>();

            /// <summary>
            /// Only "." is escaped, so other regex metacharacters in str keep their regex meaning.
            /// "a.b" matches "a.b", "a.b[1]", "a.b_x" and "a.b c", but not "a.bc".
            /// </summary>
            public static Regex RegexFor(string str)
            {
                if (!SVExtension._matches.ContainsKey(str))
                {
                    SVExtension._matches[str] = new Regex(str.Replace(".", @"\.") + @"([\[\s\._,].*|$)");
                }
                return SVExtension._matches[str];
            }
        }

        public static class UnitConversion
        {
            public const string SystemDefault = "!!SystemDefault!!";
            public const string Unknown = "?";

            public static string RemoveUnknown(string unit)
            {
                // "?" marks an unknown unit and is shown as an empty string.
                if (unit == Unknown)
                    return "";

                return unit;
            }

            /// <summary>
            /// 24*3600*1000 = 86,400,000; int holds it, but multiplying by more than 24 days
            /// overflows int.
            /// </summary>
            public static readonly int DAY_TO_MS = 86400000;
            public static readonly int HOURS_TO_MS = 3600000;

            /// <summary>
            /// Splits a trailing optional-negative integer exponent, e.g. "m-3" gives ("m", "-3")
            /// and "kg" gives ("kg", ""); the lazy first group lets the digits go to group 2.
            /// </summary>
            public static readonly Regex UnitExpRegex = new Regex(@"^(.*?)(-?[0-9]*)$");
        }

        public static class SMT
        {
            public const string DefaultHandlingGUI = "default";
            public const string NamespaceDelimiter = "..";

            // Replacer is used for replacing model name if it has Abbreviation tag with abbreviation text.
            public static readonly Regex LanguageReplacer = new Regex(@"MODEL\.[^\.]*\.Name", RegexOptions.Compiled);
        }
        
        public static class UndoManager
        {
            /// <summary>
            /// Identity-only tokens used as undo contexts; compare them by reference.
            /// </summary>
            public static readonly object ModelModifyingCommand = new object();
            public static readonly object PlantModifyingCommand = new object();
            public static readonly object ProjectModifyingCommand = new object();
        }

        /// <summary>
        /// - Includes font family for using Awesome-font
        /// </summary>
        public static class FontFamilies
        {
            public static FontFamily FontAwesome { get; private set; }
            // Kept alive for the process lifetime because FontAwesome depends on them.
            private static PrivateFontCollection fonts;
            private static IntPtr fontData;
            static FontFamilies()
            {
                // Static constructor: if the resource fails to load, a TypeInitializationException
                // is thrown on every later access to FontFamilies.
                using (var stream = new MemoryStream(global::Sumo.Properties.Resources.fontawesome_webfont))
                {
                    fonts = new PrivateFontCollection();
                    // This may look scary but it is the recommended way of doing this
                    // beacuse we want to add a font from a custom location.
                    int length = (int)stream.Length;
                    // AddMemoryFont needs unmanaged memory, so the managed bytes are copied into a
                    // CoTaskMem block first.
                    IntPtr data = Marshal.AllocCoTaskMem(length);
                    byte[] fontdata = new byte[length];
                    stream.Read(fontdata, 0, length);
                    Marshal.Copy(fontdata, 0, data, length);
                    // If a font in this collection has the same name as a font installed on the computer, the font in the collection is used.
                    fonts.AddMemoryFont(data, length);
                    fontData = data;
                    // Assumes the resource holds at least one family; with none, Families[0]
                    // throws.
                    FontAwesome = fonts.Families[0];
                }
            }
        }

        // useful predicates defined as regexes allowing direct use in select traits
        // not meant to be nice though...
        public static class ImageConditions
        {
            public static readonly Regex Simulating    = new Regex("Simulating", RegexOptions.Compiled);
            public static readonly Regex Modelling     = new Regex("Modelling", RegexOptions.Compiled);
            public static readonly Regex ParameterCheck = new Regex(@"Parameter\s*\(([^\)]+)\)", RegexOptions.Compiled);
            public static readonly Regex VariableCheck = new Regex(@"Variable\s*\(([^\)]+)\)", RegexOptions.Compiled);
            /// <summary>
            /// The "+" on group 2 keeps only the last operator character, so "a &lt;= b" captures
            /// "=" as the operator.
            /// </summary>
            public static readonly Regex ValueCheck    = new Regex(@"([^\<\=\>]+)\s*([\<\=\>])+\s*([^\<\=\>]+)", RegexOptions.Compiled);
        }

        /// <summary>
        /// This way error priorities are easily customizable
        /// </summary>
        public static class IssuePriorities
        {
            /// <summary>
            /// The values are not unique (ModelOptions and SystemCode are both 110) and not in
            /// declaration order, so any ordering by priority must not rely on either.
            /// </summary>
            public const int Chart = 0;
            public const int PlantWide = 10;
            public const int Pipe = 90;
            public const int ProcUnit = 100;
            public const int ModelOptions = 110;
            public const int Model = 105;
            public const int SystemCode = 110;
            public const int InputData = 5;
        }

        public static class Logging
        {
            /// <summary>
            /// Sortable, file-name safe stamp, e.g. "20240101_093005123".
            /// </summary>
            public const string CloseDateFormat = "yyyyMMdd_HHmmssfff";
            public const string LogTimeStampFormat = "yyyy-MM-dd HH:mm:ss.fff";
        }

        // used for finding these from static dictionaries - also used by dynamic plugin
        public static class Logic
        {
            public const string Model    = "model";
            public const string ProcUnit = "procunit";
        }

        /// <summary>
        /// Holds various excel sheet names regarding pH en parameters
        /// </summary>
        public static class Sheets
        {
            public const string Components = "Components";
            public const string Parameters = "Parameters";
            public const string Species = "Species";
            public const string CalculatedVariables = "Calculated variables";
            public const string Ph = "pH";
        }

        /// <summary>
        /// Constants related to WorkingTable
        /// </summary>
        public static class WorkingTable
        {
            public const float MinZoom = 0.05f;
            public const float MaxZoom = 8.0f;
        }

        /// <summary>
        /// XML-tags used when dealing with data file in Sumo
        /// - For all intents and purpose a string is the best
        /// </summary>
        public static class XML
        {
            // general
            public const string StartOpeningTag = "<";
            public const string StartClosingTag = "</";

            public const string EndTag = ">\n";
            public const string EndTagSingle = "/>\n";

            public const string Id = "id";
            public const string Key = "key";
            public const string Value = "value";

            // for verification during loading/integrity checks
            public const string MD5Check = "md5check";
        }

    }
}
