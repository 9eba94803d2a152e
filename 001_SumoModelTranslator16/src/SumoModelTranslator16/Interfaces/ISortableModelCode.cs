/*
 * Model code that reports typed left-hand identifiers and right-hand identifiers, writes itself as
 * C++ into a StringBuilder, and can rename a right-hand variable. Flags mark loop breakers,
 * extendable code and nesting expressions.
 */
namespace SumoModelTranslator16.Interfaces
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;

    // ReSharper disable once InconsistentNaming
    [ComVisible(false)]
    public interface ISortableModelCode
    {
        IList<TypedIdentifier> GetLHSIdentifiers();
        IList<Identifier> GetRHSIdentifiers();
        void ToCPPString(ref StringBuilder strBuilder);
        void NormalizeCode();
        bool CanBeLoopbreaker { get; }
        bool IsExtendable { get; }
        bool IsCodeNestingExpression { get; }
        CodeLocation CodeLocation { get; set; }
        void ReplaceRightHandSideEquationVariable(string from, string to);
    }
}
