/*
 * Hands out registered data styles in round-robin order: registration appends distinct styles to a
 * list, and each GetDataStyle call returns the style at a cursor, then advances it and wraps to
 * the start after the last style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sumo.GUI.Charts.Interfaces;

namespace Sumo.GUI.Charts.Styles
{
    // Der SimpleDataStyleMgr verwaltet Farben und Stils, die gleichmäßig nach Definition
    // der von außen übergebenen DataStyle-Struktur generiert wird.
    class SimpleDataStyleMgr : IDataStyleMgr, ICloneable {
        List<DataStyle>      _styles;
        int                  _nextStyleIndex;

        public SimpleDataStyleMgr() {
            _styles = new List<DataStyle>();
            _nextStyleIndex = _styles.Count;
        }

        /// <summary>
        /// Copies the styles in order but not the cursor, so the clone starts handing out from the
        /// first style.
        /// </summary>
        public object Clone() {
            IDataStyleMgr    clone  = new SimpleDataStyleMgr();
            foreach (var e in _styles) {
                clone.RegisterDataStyleStyle( e );
            }
            return clone;
        }
        /// <summary>
        /// A style equal by value to one already registered is ignored, so the order of first
        /// registration is kept.
        /// </summary>
        public void RegisterDataStyleStyle(DataStyle style) {
            if ( _styles.Contains( style ) == false ) {
                _styles.Add( style );
            }
        }

        public DataStyle GetDataStyle() {
            // Asking before any style is registered throws rather than returning a default.
            if ( _styles.Count == 0 ) {
                throw new ApplicationException("No data style registered");
            }

            // With 3 styles, calls return indexes 0, 1 and 2, leaving the cursor at 3; the next
            // call sees 3 > 2, resets it and returns index 0 again.
            if ( _nextStyleIndex > _styles.Count - 1 ) {
                _nextStyleIndex = 0;
            }
            return _styles.ElementAt( _nextStyleIndex++);
        }
    }
}
