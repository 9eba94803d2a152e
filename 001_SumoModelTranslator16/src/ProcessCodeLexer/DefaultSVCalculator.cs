using ProcessCodeReader;

namespace ProcessCodeLexer
{
    /// <summary>
    /// A DefaultSVCalculator is an implementation of IProcessStateVariable
    /// that accepts no code line as a candidate or derivative.
    /// </summary>
    public class DefaultSVCalculator : IProcessStateVariable
    {
        /// <summary>
        /// Does nothing, so an expander built without a calculator treats no line as a state
        /// variable.
        /// </summary>
        public void Execute() { }

        public bool TryAsCandidate(SumoCode codeLine) => false;

        public bool TryAsCandidate(SumoCode codeLine, SumoCode expansion) => false;

        public bool TryAsDerivative(SumoCode codeLine) => false;
    }
}
