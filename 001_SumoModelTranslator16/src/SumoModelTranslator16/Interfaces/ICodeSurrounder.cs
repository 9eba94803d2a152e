/*
 * Writes sortable model code into a caller-owned StringBuilder passed by ref, and exposes a
 * nesting Level, loop expressions and indentation strings.
 */
namespace SumoModelTranslator16.Interfaces
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;

    // ReSharper disable once InconsistentNaming
    [ComVisible(false)]
    public interface ICodeSurrounder
    {
        int Level { get; }
        IList<LoopExpression> LoopExpressions { get; }
        bool CreateLoopExpressions();
        void Surround(ISortableModelCode modelCode, ref StringBuilder strBuilder);
        string Indent();
        string IndentBody();
    }
}
