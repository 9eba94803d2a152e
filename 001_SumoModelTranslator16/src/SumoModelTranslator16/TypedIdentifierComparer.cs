/*
 * Compares typed identifiers by CPPSymbol only, so sets and distinct queries treat identifiers
 * with the same C++ symbol as one variable.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    /// <summary>
    /// Typed identifiers are the same variable when their C++ symbols are equal.
    /// </summary>
    [ComVisible(false)]
    public class TypedIdentifierComparer : IEqualityComparer<TypedIdentifier>
    {
        public bool Equals(TypedIdentifier x, TypedIdentifier y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            // A single null never equals a non-null identifier; two nulls were already equal by
            // reference.
            if (x == null || y == null)
            {
                return false;
            }
            return x.CPPSymbol == y.CPPSymbol;
        }

        public int GetHashCode(TypedIdentifier obj)
        {
            // Two null symbols compare equal and both hash to 0, which keeps hashing consistent
            // with Equals; a null obj throws.
            return obj.CPPSymbol == null ? 0 : obj.CPPSymbol.GetHashCode();
        }
    }
}
