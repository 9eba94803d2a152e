/*
 * Contract for a cloneable manager that stores data styles and hands them out.
 */
using System;

namespace Sumo.GUI.Charts.Interfaces
{
    interface IDataStyleMgr : ICloneable
    {
        void RegisterDataStyleStyle(DataStyle style);
        DataStyle GetDataStyle();
    }

}
