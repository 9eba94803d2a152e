/*
 * Lets plugins subscribe callbacks to host events, and runs those callbacks so that one faulty
 * plugin cannot stop the others. Events creates one SumoEvent per host event and gives each the
 * shared SumoAPI, which the event uses to check plugin registration through its Plugins lookup. A
 * SumoEvent keeps its handler lists keyed by plugin. Subscribe and Unsubscribe edit those lists,
 * and the internal Raise walks them, calling each action with the same argument. If a plugin's
 * handler throws and the plugin's own exception callback throws as well, that plugin loses all its
 * subscriptions to that event.
 */
using Sumo.Support.Logging;
using Sumo.Support.Conversion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sumo.SumoExport
{
    public class Events
    {
        SumoAPI _api;

        public SumoEvent<SumoVoid> GUILoaded { get; private set; }

        public Events(SumoAPI api)
        {
            this._api = api;
            // GUILoaded carries no data, so it is typed on SumoVoid; the private constructor of
            // SumoVoid leaves Instance as the only value that can be passed.
            this.GUILoaded = new SumoEvent<SumoVoid>(api);
        }
    }

    public class SumoVoid
    {
        private SumoVoid() { }
        public static readonly SumoVoid Instance = new SumoVoid();
    }

    public class SumoEvent<T>
    {
        SumoAPI _api;
        /// <summary>
        /// Each plugin maps to its actions in subscription order. A plugin key exists only while
        /// its list is non-empty, because Unsubscribe removes a plugin's entry as soon as its list
        /// empties.
        /// </summary>
        Dictionary<ILoadableSumoPlugin, List<Action<T>>> _handlers = new Dictionary<ILoadableSumoPlugin, List<Action<T>>>();

        internal SumoEvent(SumoAPI api)
        {
            this._api = api;

        }

        /// <summary>
        /// Subscribes to the event
        /// </summary>
        /// <param name="plugin">Plugin that will receive the events</param>
        /// <param name="action">Action to be called upon event, </param>
        /// <returns>Return true if the subscription did not exist, false otherwise</returns>
        public bool Subscribe(ILoadableSumoPlugin plugin, Action<T> action)
        {
            // Only plugins registered with the API may subscribe; an unknown plugin gets false and
            // nothing is stored.
            if (this._api.Plugins.ContainsKey(plugin))
            {
                if (!this._handlers.ContainsKey(plugin))
                    this._handlers[plugin] = new List<Action<T>>();

                // Duplicates are found by delegate equality, so subscribing the same method on the
                // same target twice returns false and keeps a single entry.
                if (_handlers[plugin].Contains(action))
                    return false;
                
                _handlers[plugin].Add(action);
                return true;
                
            }
            else
                return false;

        }

        /// <summary>
        /// Unsubscribe from an event.
        /// </summary>
        /// <param name="plugin">The plugin who subscribed</param>
        /// <param name="action">The specific action to unsubscribe. If left empty, all subscribed handlers from the plugin will be cleared.</param>
        /// <returns></returns>
        public bool Unsubscribe(ILoadableSumoPlugin plugin, Action<T> action = null)
        {
            if (this._api.Plugins.ContainsKey(plugin))
            {
                if (!this._handlers.ContainsKey(plugin))
                    return false;

                // A null action removes every handler of the plugin at once and still returns
                // true.
                if (action == null)
                    this._handlers.Remove(plugin);
                else
                {
                    if (!_handlers[plugin].Contains(action))
                        return false;

                    _handlers[plugin].Remove(action);

                    if (_handlers[plugin].Count == 0)
                        this._handlers.Remove(plugin);
                }

                return true;
            }
            else
                return false;
        }

        internal void Raise(T parameter)
        {

            HashSet<ILoadableSumoPlugin> toRemove = new HashSet<ILoadableSumoPlugin>();

            // Both the plugin map and each handler list are copied with ToList, so a handler may
            // subscribe or unsubscribe during the raise without breaking enumeration. The copies
            // taken here are what gets called for this raise.
            foreach (var kvp in this._handlers.ToList())
            {
                foreach (var action in kvp.Value.ToList())
                {
                    try
                    {
                        action(parameter);
                    }
                    catch (Exception ex1)
                    {
                        SumoLogger.LogException(ex1);
                        // The plugin's own UnhandledException gets the first chance to handle a
                        // handler failure; if it returns normally, the plugin's remaining handlers
                        // keep running.
                        try
                        {
                            kvp.Key.UnhandledException(ex1);
                        }
                        catch (Exception ex2)
                        {
                            SumoLogger.LogError(LogCategory.PLUGIN, "Force remove event subscription due to double-exception: " + this._api.Plugins[kvp.Key].FullPath);
                            SumoLogger.LogException(ex2);
                            toRemove.Add(kvp.Key);
                            // After a second exception, the plugin's remaining handlers are
                            // skipped for this raise, while other plugins still run.
                            break;
                        }

                    }
                }
            }
            // Removal is deferred until after all handlers have run.
            foreach (var p in toRemove)
            {
                this._handlers.Remove(p);
                // The user is told which plugin lost its subscription, named by the file path held
                // in the plugin registry.
                Sumo.Support.Logging.SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_PLUGIN_EVENT_FORCEREMOVE", this._api.Plugins[p].FullPath));
            }
        }
    }
}
