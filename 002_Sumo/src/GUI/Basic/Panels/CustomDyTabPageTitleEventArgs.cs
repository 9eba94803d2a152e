using System;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace Sumo.GUI.Basic.Panels
{
    /// <summary>
    /// EventArgs class for the custom drawing of a TabPage title
    /// </summary>
    class CustomDyTabPageTitleEventArgs : EventArgs
    {
        /// <summary>
        /// A Graphics Object to draw with
        /// </summary>
        public Graphics Graphics
        {
            get;
            set;
        }

        /// <summary>
        /// The Rectange of the Button
        /// </summary>
        public Rectangle ButtonPos
        {
            // The setters stay public after construction, unlike DyTabPageSelectedEventArgs, so a
            // handler can change these values.
            get;
            set;
        }

        /// <summary>
        /// The Index of the TabPage for that the drawing is done
        /// </summary>
        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// Custom draw or not
        /// </summary>
        public bool CustomDraw
        {
            get;
            set;
        }
        
        /// <summary>
        /// Constructor for the EventArgs class
        /// </summary>
        /// <param name="gr">A Graphics Object to draw with</param>
        /// <param name="rec">The Rectange of the Button</param>
        /// <param name="index">The Index of the TabPage for that the drawing is done</param>
        public CustomDyTabPageTitleEventArgs(Graphics gr, Rectangle rec, int index)
        {
            this.Graphics = gr;
            this.ButtonPos = rec;
            this.Index = index;
            // Starts false, so the title counts as not custom drawn unless a handler sets this to
            // true.
            this.CustomDraw = false;
        }
    }
}
