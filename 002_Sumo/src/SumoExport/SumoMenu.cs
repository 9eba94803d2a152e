using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sumo.Support.Conversion;

namespace Sumo.SumoExport
{
    public class SumoMenu
    {
        ToolStripItemCollection _collection;
        SumoAPI _api;

        internal SumoMenu(SumoAPI api, ToolStripItemCollection coll)
        {
            this._api = api;
            this._collection = coll;
        }
        /// <summary>
        /// Selects the toolstripitem from the given collection with the matching name
        /// </summary>
        /// <param name="name"></param>
        /// <param name="collection"></param>
        /// <returns></returns>
        internal ToolStripMenuItem SelectToolStripItem(ToolStripItemCollection collection, string name)
        {
            foreach (var c in collection)
            {
                var item = c as ToolStripMenuItem;
                if (item != null)
                {
                    // Items match either by their bare name or by the "mi_" prefix.
                    if (item.Name == name || item.Name == "mi_" + name)
                        return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects the toolstripitem from the menu at the specified path
        /// </summary>
        /// <param name="path">The menu path</param>
        /// <returns></returns>
        internal ToolStripMenuItem SelectToolStripItem(ToolStripItemCollection collection, IList<string> path)
        {

            if (path == null || path.Count == 0)
                return null;
            // The walk always starts at this menu's root. The collection argument is not used
            // here.
            ToolStripItemCollection cur = this._collection;
            ToolStripMenuItem result = null;

            foreach (var p in path)
            {
                result = SelectToolStripItem(cur, p);
                // A disabled item anywhere on the path makes the whole path unreachable.
                if (result == null || !result.Enabled)
                    return null;
                else
                    cur = result.DropDownItems;
            }
            return result;

        }

        /// <summary>
        /// The first character is the separator: "/Simulate/Model" gives [Simulate, Model], and
        /// "|A|B" gives [A, B]. A path of 0 or 1 characters means the root.
        /// </summary>
        internal List<string> PathToList(string path)
        {
            if (path.Length <= 1)
                return new List<string>();

            var sep = path.Substring(0, 1);
            var p = new List<string>();
            p.AddRange(path.Substring(1).Split(sep.ToArray()));
            return p;
        }
        /// <summary>
        /// Simulates a CLICK
        /// </summary>
        /// <param name="path">The menu path</param>
        /// <returns></returns>
        public bool ClickItem(IList<string> path)
        {
            var f = SelectToolStripItem(this._collection, path);
            if (f == null)
                return false;

            f.PerformClick();
            return true;

        }

        public bool ClickItem(String path)
        {
            return ClickItem(PathToList(path));
        }

        /// <summary>
        /// Gets the menu item collection at the specified path, e.g. "Simulate/Model" is a submenu with different menutypes
        /// </summary>
        /// <param name="path">Menu Path</param>
        /// <returns>A collection of available menu items</returns>
        public IEnumerable<string> GetMenuItems(IList<string> path)
        {
            ToolStripItemCollection c = null;
            // An empty path lists the root items. A path that cannot be reached returns null, not
            // an empty list.
            if (path.Count == 0)
                c = this._collection;
            else
            {
                var m = SelectToolStripItem(this._collection, path);
                if (m == null)
                    return null;
                else
                    c = m.DropDownItems;
            }
            List<string> res = new List<string>();
            foreach (var item in c)
            {
                var f = item as ToolStripMenuItem;
                // Only enabled menu items are listed, and separators and other item types are
                // skipped.
                if (f != null && f.Enabled)
                    res.Add(f.Name);
            }
            return res;

        }

        /// <summary>
        /// Gets the menu item collection at the specified path, e.g. "Simulate/Model" is a submenu with different menutypes
        /// </summary>
        /// <param name="path">Menu Path</param>
        /// <returns>A collection of available menu items</returns>
        public IEnumerable<string> GetMenuItems(String path)
        {
            return GetMenuItems(PathToList(path));
        }


        /// <summary>
        /// Adds a new menu item at the specified menu path
        /// </summary>
        /// <param name="path">The menu path</param>
        /// <param name="name">The menuitem name</param>
        /// <param name="text">The viewed menu informative text</param>
        /// <returns>The menu item that has been added, to allow event registration.</returns>
        public SumoMenuItem AddMenuItem(IList<string> path, string name, string text)
        {
            ToolStripItemCollection c = null;
            if (path.Count == 0)
                c = this._collection;
            else
            {
                var m = SelectToolStripItem(this._collection, path);
                // Null signals that the parent path could not be reached or is disabled.
                if (m == null)
                    return null;
                else
                    c = m.DropDownItems;
            }

            var added = new SumoMenuItem(this._api, name, text);

            c.Add(added._tsmi);

            return added;

        }

        public SumoMenuItem AddMenuItem(String path, string name, string text)
        {
            return AddMenuItem(PathToList(path), name, text);
        }

    }

    public class SumoMenuItem
    {
        internal ToolStripMenuItem _tsmi;

        public string Name { get { return this._tsmi.Name; } }
        public string Text { get { return this._tsmi.Text; } }

        public bool Checked { get { return this._tsmi.Checked; } set { this._tsmi.Checked = value; } }


        public SumoEvent<SumoVoid> Clicked { get; private set; }

        internal SumoMenuItem(SumoAPI api, String name, string text)
        {
            this._tsmi = new ToolStripMenuItem();
            this._tsmi.Name = name;
            // The visible text goes through the language support, so it can be a translation key.
            LanguageSupport.Instance().AddControl(this._tsmi, LanguageSupport.MenuItemText, text);
            this.Clicked = new SumoEvent<SumoVoid>(api);
            this._tsmi.Click += _tsmi_Click;
        }

        void _tsmi_Click(object sender, EventArgs e)
        {
            this.Clicked.Raise(SumoVoid.Instance);
        }
    }
}
