using System.Collections.Generic;
using System.Linq;
using Sumo.GUI.Basic.Buttons;

namespace Sumo.Support.DataManipulation
{
    /// <summary>
    /// One node of a DisplayParameterTree: a category, unit, port, pipe, table or variable.
    /// Variables carry the core name (SumoName) that charts and tables listen to, the symbol,
    /// the number of decimals to show (-1: not given) and the array rule of the process code.
    /// Alive is set by searches and marks the nodes that are shown.
    /// </summary>
    class DisplayTreeNode : ITreePosition
    {
        public DisplayTreeNode()
        {
            Children = new List<DisplayTreeNode>();
            Alive = true;
            Decimals = -1;
            FormattedName = "";
            SumoName = "";
            Symbol = "";
            Rule = "";
        }

        public DisplayNodeType Category { get; set; }

        public string FormattedName { get; set; }

        public string SumoName { get; set; }

        public string Symbol { get; set; }

        public string Rule { get; set; }

        public int Decimals { get; set; }

        public bool Alive { get; set; }

        public IImageWrapper Image { get; set; }

        /// <summary>
        /// The plant object the node stands for (ProcUnit, Pipe, Connector), if any.
        /// </summary>
        public object Tag { get; set; }

        public DisplayTreeNode Parent { get; set; }

        public List<DisplayTreeNode> Children { get; private set; }

        public List<ITreePosition> GetChildren()
        {
            return Children.Cast<ITreePosition>().ToList();
        }

        public ITreePosition GetParent()
        {
            return Parent;
        }

        public IImageWrapper GetImage()
        {
            return Image;
        }

        public string GetText()
        {
            return FormattedName;
        }

        public override string ToString()
        {
            return FormattedName;
        }
    }
}
