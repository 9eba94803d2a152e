/*
 * Collects project issues as BasicError records in a list that keeps insertion order, applies no
 * deduplication or sorting, and holds them until Clear empties it.
 */
using System.Collections.Generic;

namespace Sumo.Logic.Projects
{
    using Sumo.Logic.Projects.Interfaces;

    /// <summary>
    /// Keeps a project's issues in the order they were added.
    /// </summary>
    class ErrorManager : BasicProjectErrorManager
    {
        public List<BasicError> ErrorsList { get; private set; }

        public ErrorManager()
        {
            ErrorsList = new List<BasicError>();
        }

        public void AddError(BasicErrorTypes type, string error, string suggestion, int priority = 0)
        {
            // Duplicate issues become separate entries, and a higher priority does not move an
            // entry forward.
            ErrorsList.Add(new BasicError(type, error, suggestion, priority));
        }

        public void Clear()
        {
            ErrorsList.Clear();
        }
    }
}
