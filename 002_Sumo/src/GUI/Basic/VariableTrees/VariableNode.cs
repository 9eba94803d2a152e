/*
 * Model node of the variable tree: a name, its delimited full path, an optional engine variable,
 * children and the count of variables below it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Sumo.Engine;

namespace Sumo.GUI.Basic.VariableTrees
{
  class VariableNode : IVariableNode, IComparable
  {
    List<VariableNode> _children = new List<VariableNode>();

    public List<VariableNode> Children
    {
      get { return _children; }
    }

    public IVariableNode Parent { get; set; }
    public Variable Variable { get; set; }
    public string Name { get; set; }
    public string FullName { get; set; }
    public int Leafs { get; set; }
    public int CompareTo(Object obj)
    {
      VariableNode other = (VariableNode)obj;
      // Nodes with more than one variable below them sort first, then by name, so z with 3 leaves
      // precedes a with 1.
      if (other.Leafs > 1 && Leafs <= 1) return 1;
      if (other.Leafs <= 1 && Leafs > 1) return -1;
      return Name.CompareTo(other.Name);
    }
  }
}
