/*
 * Collects project errors, each with a type, message, suggestion and priority; priority defaults
 * to 0. The list can be cleared.
 */
using System.Collections.Generic;

namespace Sumo.Logic.Projects.Interfaces
{
    interface BasicProjectErrorManager
    {
        List<BasicError> ErrorsList { get;  }      
        void AddError(BasicErrorTypes type, string error, string suggestion, int priority = 0);
        
        // Needed by ErrorManager
        void Clear();
    }
}
