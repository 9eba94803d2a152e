/*
 * Plain data holder for a text label bound to a WorkingTable, created with the system default
 * font.
 */
using System.Drawing;
namespace Sumo.Logic.Plants
{
    internal class DBoardLabel
	{
		public int Identifier { get; set;}
		public bool Visible { get; set;}
		public string Text { get; set; }
		public Font Font { get; set;}
		public WorkingTable Table { get; set;}

		public DBoardLabel()
		{
			this.Font = SystemFonts.DefaultFont;
		}
	}
}
