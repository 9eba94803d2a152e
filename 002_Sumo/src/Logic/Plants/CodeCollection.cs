using System.Collections.Generic;

namespace Sumo.Logic.Plants
{
    using Sumo.Support.Conversion;

    /// <summary>
    /// The code pieces of a unit, indexed by symbol, and by symbol and Sumo symbol with
    /// non-ASCII characters translated to "_". Later additions overwrite earlier ones under the
    /// same key.
    /// </summary>
    internal class CodeCollection
    {
        public Dictionary<string, CodePiece> CodeBySymbol { get; private set; }
        public Dictionary<string, CodePiece> CodeByCppSymbol { get; private set; }
        public Dictionary<string, CodePiece> CodeByCppSumoSymbol { get; private set; }

        public CodeCollection()
        {
            CodeBySymbol = new Dictionary<string, CodePiece>();
            CodeByCppSymbol = new Dictionary<string, CodePiece>();
            CodeByCppSumoSymbol = new Dictionary<string, CodePiece>();
        }

        public void Add(CodePiece c)
        {
            CodeBySymbol[c.Symbol] = c;
            CodeByCppSymbol[HumanToAsciiConversion.Translate(c.Symbol, "_")] = c;
            CodeByCppSumoSymbol[HumanToAsciiConversion.Translate(c.SumoSymbol, "_")] = c;
        }

        public void Clear()
        {
            CodeBySymbol.Clear();
            CodeByCppSymbol.Clear();
            CodeByCppSumoSymbol.Clear();
        }
    }
}
