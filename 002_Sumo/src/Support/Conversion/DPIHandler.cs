/*
 * Tracks the horizontal DPI of a form's screen and raises DPIChanged when it changes. Move and
 * ResizeEnd both rerun the check, but only while the form lies wholly inside one screen. FireFrom
 * raises the event on demand and also publishes the scale ratio globally.
 */
using System;
using System.Windows.Forms;

namespace Sumo.Support.Conversion
{
	class DPIHandler
	{
		public int CurrentDPI
		{
			get; set;
		}
		public Form Owner
		{
			get; set;
		}
		public event EventHandler<DPIChangedEventArgs> DPIChanged;
		public DPIHandler(System.Windows.Forms.Form f)
		{
			DPIRatio = 1.0f;
			Owner = f;
			Owner.Move += Owner_Move;
			Owner.ResizeEnd += Owner_Move;
			using (var g = f.CreateGraphics())
				CurrentDPI = (int)g.DpiX;
		}

		void Owner_Move(object sender, EventArgs e)
		{
			// While the form straddles screens, CurrentDPI keeps its old value until the form sits
			// fully on one screen.
			if (!CanPerformScaling()) return;
			int olddpi = CurrentDPI;
			using (var g = Owner.CreateGraphics())
			{
				CurrentDPI = (int)g.DpiX;
				// The Graphics in the event args is disposed when this using block ends, so
				// handlers must not keep it.
				if (olddpi != CurrentDPI && DPIChanged != null)
					DPIChanged(this, new DPIChangedEventArgs(olddpi, CurrentDPI, g));
			}
		}

		private bool CanPerformScaling()
		{
			if (Screen.FromControl(Owner).Bounds.Contains(Owner.Bounds)) return true;
			return false;
		}

		public float DPIRatio
		{
			get; set;
		}

		public void FireFrom(int olddpi)
		{
			// Example: CurrentDPI 144 with olddpi 96 gives 1.5, which is stored here and in
			// Constants.DPI.DPIScale.
			DPIRatio = ((float)CurrentDPI) / ((float)olddpi);
			Support.DataManipulation.Constants.DPI.DPIScale = DPIRatio;
			if (DPIChanged != null)
			{
				using (var g = Owner.CreateGraphics())
					DPIChanged(this, new DPIChangedEventArgs(olddpi, CurrentDPI, g));
			}
		}
	}

	class DPIChangedEventArgs : EventArgs
	{
		public System.Drawing.Graphics Graphics
		{
			get; private set;
		}
		public int OldDPI
		{
			get; private set;
		}
		public int NewDPI
		{
			get; private set;
		}
		public DPIChangedEventArgs(int olddpi, int newdpi, System.Drawing.Graphics gr)
		{
			OldDPI = olddpi;
			NewDPI = newdpi;
			Graphics = gr;
		}
	}
}
