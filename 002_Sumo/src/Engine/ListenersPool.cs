/*
 * Keeps listeners grouped by variable name and passes them in bulk to
 * RunTimeVariablesPool.Instance. AddListener only records a listener; RegisterListeners subscribes
 * every stored pair, and UnregisterListeners undoes this for the pairs stored at that time.
 */
using System.Collections.Generic;

using Sumo.Engine.Interfaces;

namespace Sumo.Engine {
	internal class ListenersPool : IVariablesListenersCollection, IVariablesListenersContainer {

		Dictionary<string, List<IVariablesListener>> listeners = new Dictionary<string, List<IVariablesListener>>();

		public void AddListener(string name, IVariablesListener listener) {
			if(!listeners.ContainsKey(name)) {
				listeners.Add(name, new List<IVariablesListener>());
			}
			listeners[name].Add(listener);
		}

		public void RemoveListener(string name) {
			if(listeners.ContainsKey(name)) {
				listeners.Remove(name);
			}
		}

		/// <summary>
		/// Unregisters before emptying, because once the dictionary is cleared the pool no longer
		/// knows which pairs to unsubscribe.
		/// </summary>
		public void Clear() {
			UnregisterListeners();
			listeners.Clear();
		}

		public void RegisterListeners() {
			foreach(var item in listeners) {
				foreach(var list in item.Value) {
					RunTimeVariablesPool.Instance.ListenToVariable(item.Key, list);
				}
			}
		}

		public void UnregisterListeners() {
			foreach(var item in listeners) {
				foreach(var list in item.Value) {
					RunTimeVariablesPool.Instance.UnlistenToVariable(item.Key, list);
				}
			}
		}
	}
}
