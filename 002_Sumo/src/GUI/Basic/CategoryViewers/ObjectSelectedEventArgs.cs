/*
 * Wraps one displayed object together with its image, description and category. It serves both as
 * the click event's arguments and as the sortable list entry.
 */
using System;
using System.Drawing;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.CategoryViewers
{
    internal class ObjectSelectedEventArgs : EventArgs, IComparable
    {
        public IComparable Object { get; set; }
        public Image Image { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string LanguageComponent { get; set; }


        public string CategoryTranslate()
        {
            return CategoryTranslate(this.LanguageComponent, this.Category);
        }

        public static string CategoryTranslate(string component, string s)
        {
            // Builds a translation key from the category with its spaces removed, and passes the
            // raw category name as the fallback. For example, component MODELS and category "Cash
            // Flow" give @TR_MODELS_CATEGORY_CashFlow.
            return LanguageSupport.Instance().EntryWithFallback("@TR_" + component + "_CATEGORY_" + s.Replace(" ", ""), s);
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Ordering follows the wrapped objects, which is what CategoryViewer.Sort relies on.
            return this.Object.CompareTo((obj as ObjectSelectedEventArgs).Object);
        }

        #endregion

    }

}
