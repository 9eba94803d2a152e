/*
 * Exposes a COM entry point that turns tables of process units, connections, models and unit
 * settings into a compiled plant DLL. BuildSumoPlant first removes any old DLL. It then creates a
 * translator over the process code directory, registers each model and applies the unit settings
 * as global attributes and handlings. Next it builds a root plant class holding models,
 * parameters, structure and connections. The result is serialized to an XML file beside the DLL,
 * which an external compiler turns into the DLL. Directory lookups read the registry, trying the
 * current user before the local machine. A missing DLL at the end is reported as a failed
 * translation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using ProcessCodeReader;
using ProcessCodeTranslator;
using SumoModelTranslator16.ExcelIntegration;
using Utl;

namespace SumoModelTranslator16 {
    [ComVisible(true),
    Guid("259DCA21-339D-480E-9840-4F7453B95D0F"),
    ProgId("SMT16"),
    ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class PlantFactory16 : IExcelModelFactory16 {
        /// <summary>
        /// Each registry lookup tries the current-user root first and the local-machine root
        /// second.
        /// </summary>
        const string RegistryCurrentUser = @"HKEY_CURRENT_USER\SOFTWARE\Zenlania\Sumo16\";
        const string RegistryLocalMachine = @"HKEY_LOCAL_MACHINE\SOFTWARE\Zenlania\Sumo16\";

        const string ProcessCode = "Process code";

        /// <summary>
        /// The intermediate XML is written into the same directory as the target DLL.
        /// </summary>
        const string OutputXmlName = "excelPRO2D.xml";

        public void BuildSumoPlant(
            object processUnitTable,
            object connectionTable,
            object modelList,
            string sortingMode,
            string dllPath,
            object unitSetting ) {
            // Deleting the old DLL first means the existence check at the end reflects only this
            // run.
            if( File.Exists( dllPath ) ) {
                File.Delete( dllPath );
            }

            // The logger is disposed at the end of this block, before the final DLL check.
            using( var logger = new SmtLogger() ) {
                var result = CreateTranslator( modelList.ConvertModelList(), logger );
                var translator = result.Item1;
                var modelCatalog = result.Item2;
                // Only the exact string "-nosort" turns sorting off; any other value leaves it on.
                if( sortingMode == "-nosort" ) {
                    translator.DisableSorting();
                }
                var unitSetting16 = ComUtl.ConvertUnitSetting( unitSetting );
                translator.SetGlobalAttributes( unitSetting16.ConvertToAttributes() );
                translator.SetGlobalHandlings( unitSetting16.ConvertToHandlings() );
                var plantClass = CreatePlantClass(
                    processUnitTable.ConvertProcessUnitTable(),
                    connectionTable.ConvertConnectionTable(),
                    translator,
                    modelCatalog,
                    unitSetting16.Name );
                translator.LoadProcessUnit( plantClass );
                string path = Path.Combine( Path.GetDirectoryName( dllPath ), OutputXmlName );
                // A GUIFriendlyException is rethrown with its data appended to the message and
                // tagged as process code. Other exceptions propagate unchanged.
                try {
                    translator.SerializeToXml(path); 
                }
                catch (GUIFriendlyException ex) {
                    throw new GUIFriendlyException(ex.Message + ex.DataToString(), "", ExceptionSource.ProcessCode);
                }
                SLCompile(path,  dllPath );
            }

            // Compilation can end without throwing yet produce no DLL; that case is turned into an
            // ApplicationException here.
            if( !File.Exists( dllPath ) ) {
                throw new ApplicationException( "Translation failed!" );
            }
        }

        /// <summary>
        /// The compiler reads the serialized XML and writes the DLL. Its build path comes from the
        /// registry, so a missing entry throws before compiling starts.
        /// </summary>
        void SLCompile(string outputXmlPath, string dllPath ) {
            ISLCompiler slCompiler = new SLCompilerExecutableWrapper();
            slCompiler.SetInputFile( outputXmlPath );
            slCompiler.SetOutputFile( dllPath );
            slCompiler.SetLinesSplit( 1000 );
            slCompiler.SetBuildPath( GetBuildPath() );
            slCompiler.SLCompile();
        }

        [ComVisible( false )]
        public static string GetProcessCodePath() {
            return Path.Combine( GetBuildPath(), ProcessCode );
        }

        [ComVisible( false )]
        public static string GetBuildPath() {
            string path = GetRegistryElement( "Core", "buildPath" );

            if( string.IsNullOrEmpty( path ) ) {
                throw new Exception( "Unable to load build directory from registry." );
            }
            return path;
        }

        [ComVisible( false )]
        public static string GetInstallPath() {
            string path = GetRegistryElement( "PATHS", "INST" );

            if( string.IsNullOrEmpty( path ) ) {
                throw new Exception( "Unable to load installation directory from registry." );
            }
            return path;
        }

        /// <summary>
        /// Registry.GetValue returns null when a key is missing, and Convert.ToString turns that
        /// into an empty string. A missing or empty value under either root therefore falls
        /// through, and null means neither root had it.
        /// </summary>
        static string GetRegistryElement( string keyName, string valueName ) {
            {
                string path = Convert.ToString( Registry.GetValue(
                    RegistryCurrentUser + keyName,
                    valueName,
                    null ) );
                if( !string.IsNullOrEmpty( path ) ) {
                    return path;
                }
            }

            {
                string path = Convert.ToString( Registry.GetValue(
                    RegistryLocalMachine + keyName,
                    valueName,
                    null ) );
                if( !string.IsNullOrEmpty( path ) ) {
                    return path;
                }
            }

            return null;
        }

        /// <summary>
        /// The translator reads process code from a single directory and receives every catalog
        /// entry as a model. The catalog is returned too, because CreatePlantClass builds models
        /// and parameters from its keys.
        /// </summary>
        Tuple<ITranslateProcessCode, Dictionary<string, string>> CreateTranslator(
            IList<Setting> modelEntries,
            ISumoLogger logger ) {

            //Creates Translator and set Process code path
            var pcPaths = new HashSet<string>()
            {
                GetProcessCodePath()
            };

            var translator = ProcessCodeTranslator.Translator.Create( pcPaths, logger );
            var modelCatalog = modelEntries.ToModelCatalog();
            foreach( var pair in modelCatalog ) {
                translator.AddModel( pair.Key, pair.Value );
            }

            return Tuple.Create( translator, modelCatalog );
        }

        static ProcessCodeTranslator.ProcessUnit
            CreatePlantClass(
            IList<ProcessUnitTableEntry> processUnitEntries,
            IList<ConnectionTableEntry> connectionEntries,
            ITranslateProcessCode translator,
            Dictionary<string, string> modelCatalog,
            string className ) {
            // The callback fills the root's models with one "Model" entry per catalog key. The
            // parameter and structure sheets are set on the returned root afterwards.
            var plantClass = translator.CreateRoot(
                className,
                "",
                pu => {
                       var models = CreatePlantClassUnitSheet( modelCatalog );
                       pu.SetModels( models );
                   } );
            CreatePlantClassParametersSheet( plantClass, modelCatalog );
            CreatePlantClassStructureSheet( plantClass, processUnitEntries, connectionEntries );

            return plantClass;
        }

        static IEnumerable<SumoCode>
            CreatePlantClassUnitSheet( Dictionary<string, string> modelCatalog ) {
            // Select is lazy, so these entries are created only when the sequence is enumerated.
            return modelCatalog.Select( kv => {
                var s = new SumoCode();
                s.SetProperty( "Symbol", kv.Key );
                s.SetProperty( "$type", "Model" );
                return s;
            } );
        }

        static void CreatePlantClassParametersSheet( ProcessCodeTranslator.ProcessUnit plantClass, Dictionary<string, string> modelCatalog ) {
            plantClass.SetParameters( modelCatalog.Keys.Select( id => ToParameter( id ) ) );
        }

        /// <summary>
        /// For model "M1" this gives Name "M1.PAR.Name", Default "M1.PAR.Default" and Unit
        /// "M1.PAR.Unit". Only the two limits are wrapped in double quotes, for example
        /// "\"M1.PAR.Low limit\"".
        /// </summary>
        static SumoCode ToParameter( string modelId ) {
            var s = new SumoCode();
            s.SetProperty( "Symbol", "PAR" );
            s.SetProperty( "Name", modelId + ".PAR.Name" );
            s.SetProperty( "Default", modelId + ".PAR.Default" );
            s.SetProperty( "Low limit", '"' + modelId + ".PAR.Low limit" + '"' );
            s.SetProperty( "High limit", '"' + modelId + ".PAR.High limit" + '"' );
            s.SetProperty( "Unit", modelId + ".PAR.Unit" );
            return s;
        }

        /// <summary>
        /// Process unit entries become the plant structure and connection entries become its
        /// internal connections, each converted one to one.
        /// </summary>
        static void CreatePlantClassStructureSheet(
            ProcessCodeTranslator.ProcessUnit plantClass,
            IList<ProcessUnitTableEntry> processUnitEntries,
            IList<ConnectionTableEntry> connectionEntries ) {
            IEnumerable<SumoCode> unitSheetEntries = processUnitEntries.Select(
                puEntry => puEntry.ToSumoCode() );
            plantClass.SetStructure( unitSheetEntries );
            IEnumerable<SumoCode> connectSheetEntries = connectionEntries.Select(
                connectionEntry => connectionEntry.ToSumoCode() );
            plantClass.SetInternalConnections( connectSheetEntries );
        }
    }
}
