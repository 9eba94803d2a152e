/*
 * Lets an expander sort code lines into derivatives and state-variable candidates; Execute then
 * resolves what was collected.
 */
namespace ProcessCodeLexer
{
    using ProcessCodeReader;

    public interface IProcessStateVariable
    {
        bool TryAsDerivative(SumoCode codeLine);

        bool TryAsCandidate(SumoCode codeLine);

        bool TryAsCandidate(SumoCode codeLine, SumoCode expansion);

        void Execute();
    }
}
