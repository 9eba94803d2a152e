using System;
using System.Drawing;

namespace Sumo.GUI.Basic.Panels
{
    /// <summary>
    /// EventArgs class for the selection of a TabPage
    /// </summary>
    class DyTabPageSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Original Mouse Position
        /// </summary>
        public Point Pos
        {
            // All values are fixed by the constructor; the private setters keep each instance
            // read-only to handlers.
            get;
            private set;
        }

        /// <summary>
        /// Index of the selected TabPage
        /// </summary>
        public int Index
        {
            get;
            private set;
        }

        /// <summary>
        /// Index of the previously selected TabPage
        /// </summary>
        public int OldIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Whether a Close-Button was pressed
        /// </summary>
        public bool TopButtonSelected
        {
            // True when the press hit the page's close button rather than the page title.
            get;
            private set;
        }

        /// <summary>
        /// Constructor for a selected page
        /// </summary>
        /// <param name="pos">Original Mouse Position</param>
        /// <param name="index">Index of the selected TabPage</param>
        /// <param name="oldindex">Index of the previously selected TabPage</param>
        /// <param name="topButtonSelected">Whether a Close-Button was pressed</param>
        public DyTabPageSelectedEventArgs(Point pos, int index, int oldindex, bool topButtonSelected = false)
        {
            // Values are stored exactly as passed, with no range check, so Index may equal
            // OldIndex.
            this.Pos = pos;
            this.Index = index;
            this.OldIndex = oldindex;
            this.TopButtonSelected = topButtonSelected;
        }

    }

}
