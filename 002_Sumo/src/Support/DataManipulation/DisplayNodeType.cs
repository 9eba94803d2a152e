/*
 * Node kinds in a display tree, numbered 0 to 6, with Max set to 7 after them.
 */
using System.Windows.Forms;

namespace Sumo.Support.DataManipulation
{
    enum DisplayNodeType
    {
        MajorCategory = 0,
        ProcUnit = 1,
        Port = 2,
        Pipe = 3,
        MinorCategory = 4,
        Table = 5,
        Variable = 6,
        Max = 7
    }

}
