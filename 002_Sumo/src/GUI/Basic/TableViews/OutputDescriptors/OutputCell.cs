/*
 * Holds one output table value, which starts as NaN with the unset type NumOfTypes.
 */
using Sumo.Engine;
using System;

namespace Sumo.GUI.Basic.TableViews.OutputDescriptors
{
    class OutputCell
    {
        public double Value { get; set; }

        public CType_e Type { get; set; }

        public string StringValue { get; set; }

        public OutputCell()
        {
            Value = double.NaN;
            StringValue = string.Empty;
            Type = CType_e.NumOfTypes;
        }

        /// <summary>
        /// Unset and string cells never count as errors; booleans must be exactly 0 or 1; other
        /// types fail on NaN or infinity.
        /// </summary>
        public Boolean IsError()
        {
            if (Type == CType_e.NumOfTypes) return false;
            if (Type == CType_e.STRING) return false;
            if (Type == CType_e.BOOL)
            {
                return Value != 0 && Value != 1;
            }

            return double.IsNaN(Value) || double.IsInfinity(Value);
        }
    }
}
