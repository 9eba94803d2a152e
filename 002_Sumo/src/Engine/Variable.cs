/*
 * Holds the metadata of one model variable: its names, parameter, owning core, array sizes and the
 * names of the variables that give each dimension's size. Unit is fetched once from the unit
 * provider after the owner's model is loaded, then cached. GetCurrentSize reads a dimension's live
 * size from the owner core and writes it back into Sizes. GetSizeChanged uses that read to detect
 * a change in the first dimension, and FixSize clears the flags so the next check reads again.
 */
using System;
using System.Collections.Generic;
using Sumo.Support.DataManipulation;
using Sumo.Engine.Interfaces;
using Sumo.Support.Conversion;

namespace Sumo.Engine
{
    /// <summary>
    /// The interface-like class representing a single variable of the model
    /// </summary>
    class Variable
    {
        #region Fields

        private List<int> _sizes = new List<int>();
        private string _unit = "?";
        private bool _unitfilled = false;
        private IUnitProvider _proxy = null;

        #endregion

        #region Autoprops

        public int ArrayIndex { get; set; }

        public int NameIndex { get; set; }

        public string FullName { get; set; }
        
        public string FullNameWithSumoSymbol { get; set; }
        
        public string Name { get; set; }
        
        public string FormattedName { get; set; }
        
        public Parameter Parameter { get; set; }

        public List<string> DimensionVariables { get; private set; }
        
        public SumoCore Owner { get; set; }

        #endregion

        #region Properties

        public string Unit
        {
            get
            {
                if (_unitfilled) return _unit;
                // Until the owner's ModelLoaded reaches 1 (as an int), "?" is returned without
                // caching, so a later read asks the provider again.
                if ((int)Owner.ModelLoaded < 1) return "?";
                else
                {
                    _unit = _proxy.GetUnit(this);
                    _unitfilled = true;
                    return _unit;
                }
            }
            set 
            {
                _unit = value;
                _unitfilled = true;
            }
        }

        public List<int> Sizes { get { return _sizes; } }

        public int intType { get; set; }

        public CType_e Type { get; set; }

        #endregion

        #region Interface (partially private)

        private bool _sizeChanged;
        private bool _alreadyCheckedSize;

        /// <summary>
        /// Resets the change check; call it after accepting the current size so GetSizeChanged
        /// compares afresh.
        /// </summary>
        public void FixSize()
        {
            _sizeChanged = false;
            _alreadyCheckedSize = false;
        }

        /// <summary>
        /// Once checked, the answer stays cached until FixSize, and a detected change stays true.
        /// </summary>
        public bool GetSizeChanged()
        {
            if (_sizeChanged) return true;
            if (_alreadyCheckedSize) return false;

            // Needs at least one entry in Sizes. The GetCurrentSize call also overwrites Sizes[0];
            // e.g. stored 10 and live 12 gives true and Sizes[0] = 12.
            int initialsize = this.Sizes[0];
            _sizeChanged = GetCurrentSize(0) != initialsize;
            _alreadyCheckedSize = true;

            return _sizeChanged;
        }

        /// <summary>
        /// Gets the dimension size of the given array variable, minus offset
        /// </summary>
        /// <param name="dimension"></param>
        /// <returns></returns>
        public int GetCurrentSize(int dimension)
        {
            // A negative dimension counts as size 1.
            if (dimension < 0) return 1;
            if (this.DimensionVariables.Count > dimension)
            {
                try
                {
                    string dmcur = this.DimensionVariables[dimension];
                    // Reads the named dimension variable from the owner core; any exception here,
                    // including a failed conversion, makes the size 1.
                    int val = Convert.ToInt32(Owner.CSumo_Var_Get(dmcur));
                    if (this.Sizes.Count > dimension)
                    {
                        if (dimension == 0 && !_alreadyCheckedSize && this.Sizes[0] != val) _sizeChanged = true;
                        this.Sizes[dimension] = val;
                    }
                    return val;
                }
                catch (Exception) { return 1; }
            }
            else
            {
                // With no dimension variable, the stored size is used, or 1 past the end of Sizes.
                if (this.Sizes.Count > dimension) return this.Sizes[dimension];
                else return 1;
            }
        }

        #endregion

        #region Constructor

        public Variable(IUnitProvider proxy)
        {
            _proxy = proxy;
            this.Parameter = null;
            // Starts empty, so GetCurrentSize uses the stored sizes until dimension names are
            // added.
            this.DimensionVariables = new List<string>();
        }

        #endregion
    }
}
