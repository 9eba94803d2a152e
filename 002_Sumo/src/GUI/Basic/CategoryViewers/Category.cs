using System;
using System.Collections.Generic;

namespace Sumo.GUI.Basic.CategoryViewers
{
    /// <summary>
    /// A collapsible group of selectable objects in a category viewer. It starts closed with an
    /// empty object list.
    /// </summary>
    class Category
    {
        #region Variables

        public float YPos { get; set; }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a category
        /// </summary>
        public Category()
        {
            // Created once here and, with its private setter, never replaced. Callers fill it in
            // place.
            Objects = new List<ObjectSelectedEventArgs>();
            Closed = true;
        }

        #endregion

        #region Information

        /// <summary>
        /// The objects in this category
        /// </summary>
        public List<ObjectSelectedEventArgs> Objects { get; private set; }

        /// <summary>
        /// Whether this category is closed
        /// </summary>
        public Boolean Closed { get; set; }

        #endregion
    }
}
