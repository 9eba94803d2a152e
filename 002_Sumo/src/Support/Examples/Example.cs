/*
 * Plain data record for one example project, filled in by ExampleCollection.LoadExamples;
 * Children, and Image until it is assigned, start out null.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Sumo.Support.Examples
{
    class Example
    {
        public Image Image { get; set; }

        public string DirPath { get; set; }

        public string FullPath { get; set; }

        public bool Editable { get; set; }
        
        public string Name { get; set; }
        
        public List<Example> Children { get; set; }
    }
}
