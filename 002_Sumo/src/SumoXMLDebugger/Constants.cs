/*
 * Holds the string tokens the XML debugger uses: XML names for the model, its settings, variable
 * and code-block sections and their attributes, plus internal tokens for variable namespaces,
 * system parameters and algebraic loops.
 */
namespace SumoXMLDebugger
{
    static class Constants
    {
        // XML tokens
        public const string XML_Model = "model";
        public const string XML_SystemSettings = "systemsettings";
        public const string XML_VariableDefinitions = "variabledefinitions";
        public const string XML_CodeBlocks = "codeblocks";
        public const string XML_SystemParameter = "systemparameter";
        public const string XML_Variable = "variable";
        public const string XML_Block = "block";
        public const string XML_Section = "blocksection";
        /// <summary>
        /// The constant names do not match their values: the variable name is read from "cname",
        /// while the block name uses "name" and the section name uses "id".
        /// </summary>
        public const string XML_VarName = "cname";
        public const string XML_SumoType = "type";
        public const string XML_Solver = "solver";
        public const string XML_SetValues = "setvalues";
        public const string XML_DataType = "datatype";
        public const string XML_DefaultValue = "value";
        public const string XML_BlockName = "name";
        public const string XML_SectionName = "id";
        public const string XML_Code = "code";
        
        // Internal tokens
        public const string VAR_NameSpaceDelimiter = "__";
        public const string VAR_NoNameSpace = "?";
        public const string VAR_SystemParameter = "SystemParameter";
        public const string VAR_AlgebraicLoop = "AlgebraicLoop";
    }
}
