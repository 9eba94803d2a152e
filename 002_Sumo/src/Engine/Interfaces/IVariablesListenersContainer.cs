/*
 * Contract for anything that can register and unregister its variable listeners.
 */
namespace Sumo.Engine.Interfaces
{
    interface IVariablesListenersContainer
    {
        void RegisterListeners();
        void UnregisterListeners();
    }
}
