using System;

namespace Sumo.GUI.Basic.TableViews.Interfaces
{
    /// <summary>
    /// Used by IColumnDescriptor implementors for various notifications.
    /// Each column descriptor should store some information of a result of
    /// setting of parameter.
    /// Some of these are necessary in integration.
    /// </summary>
    [Flags]
    enum SetEvent 
    { 
        /// <summary>
        /// Bit flags that can be combined, e.g. Succeed|ValueChanged = 3; Failed = 0 is the absence
        /// of all flags.
        /// </summary>
        Failed = 0, Succeed = 1, ValueChanged = 2, UnitChanged = 4, FormatChanged = 8 
    }
}
