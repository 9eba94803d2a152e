/*
 * The translator's main surface. It loads and finds process units, registers models, and expands a
 * code line's symbol or properties against a named model and a rule. It also sets global
 * attributes, handlings and search paths. Source code is handled by file name (get, peek, remove),
 * along with plantwide code and XML output. Sorting can be turned off.
 */
namespace ProcessCodeTranslator
{
    using System;
    using System.Collections.Generic;
    using ProcessCodeLexer;
    using ProcessCodeReader;
    using Utl;

    public interface ITranslateProcessCode
    {
        void LoadProcessUnit(ProcessUnit pu);

        ProcessUnit CreateRoot(string name, string unitName, Action<ProcessUnit> processUnitSetup);

        ProcessUnit FindProcessUnit(string name);

        IList<SumoCode> GetSystemCode(string sheetName);

        IPreProcess GetPreprocessor();

        /// <summary>
        /// Like SymbolExpander.Expand, it returns a status and hands the expanded lines back
        /// through the out parameter.
        /// </summary>
        ExpansionStatus ExpandSymbol(
            SumoCode codeLine,
            string modelId,
            string modelName,
            Rule rule,
            out IList<SumoCode> expansion);

        IList<SumoCode> ExpandProperties(
            SumoCode codeLine,
            string modelId,
            string modelName,
            Rule rule,
            HashSet<string> symbols);

        IList<SumoCode> GetModelCode(string modelName, string sheetName);

        void AddModel(string modelId, string modelName);

        void AddModelWithCheck(string modelId, string modelName);

        void SetGlobalAttributes(IList<SumoCode> attributes);

        void SetGlobalHandlings(GroupedList<SumoCode> handlins);

        void AddSearchPath(ISet<string> searchPathEntries);

        void SetPlantwideCode(string fileName);
        void SerializeToXml(string fileName);

        SourceCode GetSourceCode(string fileName);

        SourceCode PeekSourceCode(string fileName);

        void RemoveSourceCode(string fileName);

        void DisableSorting();
    }
}
