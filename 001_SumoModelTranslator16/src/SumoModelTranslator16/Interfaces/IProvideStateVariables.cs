/*
 * Exposes a settable, parented list of StateVariable items.
 */
namespace SumoModelTranslator16.Interfaces
{
    public interface IProvideStateVariables
    {
        ParentedList<StateVariable> StateVariables { get; set; }
    }
}
