using System.Collections.Generic;

namespace Sumo.GUI.Basic.TableViews.Interfaces
{
    /// <summary>
    /// This interface is to be implemented e.g. by wrapper class
    /// for Sumo's DataParameter or by user in implementing IListener 
    /// interface.
    /// This interface represents a same class as IDParameter interface
    /// in library version of Adjustable data table, but in this way we 
    /// remove a dependancy.
    /// Parameter has similar info and a Tag property for 
    /// connection to the actual parameter class.
    /// </summary>
    interface ITableViewParameter
    {
        /// <summary>
        /// Symbol for tab
        /// </summary>
        string Symbol { get; set; }

        /// <summary>
        /// Value for tab
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Default value
        /// </summary>
        double Default { get; set; }

        /// <summary>
        /// Value user chosing, unit is CurrentUnit
        /// </summary>
        double Value { get; set; }

        /// <summary>
        /// Current unit, list of availible are in IUnitConverter::GetAvailibleConversions(NativeUnit)
        /// </summary>
        string CurrentUnit { get; set; }

        /// <summary>
        /// Unit in the underlying code
        /// </summary>
        string NativeUnit { get; set; }

        /// <summary>
        /// How many decimals to show
        /// </summary>
        int Decimals { get; set; }

        /// <summary>
        /// Low limit for acceptable value. Need not be set very strictly.
        /// </summary>
        double LowLimit { get; set; }

        /// <summary>
        /// High limit for acceptable value. Not need not be set very strictly.
        /// </summary>
        double HighLimit { get; set; }

        /// <summary>
        /// Tag points back to the wrapped parameter object.
        /// </summary>
        bool Errorous { get; set; }
        object Tag { get; set; }

        bool IsArray { get; set; }

        /// <summary>
        /// Read-only list, meaningful when IsArray is true.
        /// </summary>
        List<double> ArrayValues { get; }

        string Rule { get; set; }  // handling flag: default/expression

        bool AOST { get; set; }
        string Comment { get; set; }
        string DefaultComment { get; set; }
    }

}
