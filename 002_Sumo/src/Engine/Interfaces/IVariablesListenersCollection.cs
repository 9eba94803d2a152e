/*
 * Container of listeners keyed by name, which also carries the register and unregister contract.
 */
namespace Sumo.Engine.Interfaces
{
    interface IVariablesListenersCollection : IVariablesListenersContainer
    {
        void AddListener(string name, IVariablesListener listener);
        void RemoveListener(string name);
        void Clear();
    }
}
