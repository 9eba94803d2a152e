/*
 * Defines the value type that carries a chart series colour, plus an exception type for running
 * out of styles.
 */
using System;
using System.Drawing;

namespace Sumo.GUI.Charts.Interfaces
{
    // Die von der Farb-/Stilverwaltung ausgegebene Farben-/Stils-Struktur
    struct DataStyle {
        public Color Color {
            get;
            set;
        }
    }

    class AvailableStylesLimitReachedException : Exception {
        public AvailableStylesLimitReachedException() {}
    }
}
