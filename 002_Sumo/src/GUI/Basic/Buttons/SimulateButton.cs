/*
 * Draws a button with an icon in a square on the left and Text beside it, and tracks the mouse in
 * State. Entering gives Hover and a left press gives Pressed. Dragging outside while pressed gives
 * PressedLeft, and moving back in returns to Pressed. Releasing the left button gives Hover. Every
 * state change also sets BackColor to the matching colour, and re-enabling the control resets it
 * to Normal.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Sumo.Support.Conversion;
using System.Drawing;
using Sumo.Support.DataManipulation;


namespace Sumo.GUI.Basic.Buttons {
	internal class SimulateButton : UserControl {

		public enum ButtonState { Normal = 0, Pressed = 1, PressedLeft = 2, Hover = 3 };

		/// <summary>
		/// Shared by every instance; the paint code sets their colour, and the pen's width, before
		/// each use.
		/// </summary>
		static SolidBrush _br = new SolidBrush(Color.Black);
		static Pen _pn = new Pen(Color.Gray);

		private System.ComponentModel.IContainer components;

		public SimulateButton() {
			DoubleBuffered = true;
			NormalColor = DConv.ColorBetween(Color.White, Color.LightBlue, 80);
			PressedColor = DConv.ColorBetween(Color.LightBlue, Color.Black, 20);
			PressedLeftColor = DConv.ColorBetween(Color.White, Color.LightBlue, 150);
			HoverColor = Color.LightBlue;
			State = ButtonState.Normal;
			BackColor = NormalColor;

			InitializeComponent();
		}

		public System.Drawing.Image Icon { get; set; }

		public Color NormalColor { get; private set; }
		public Color PressedColor { get; private set; }
		public Color PressedLeftColor { get; private set; }
		public Color HoverColor { get; private set; }
		public Color DisabledColor { get; private set; }

		public ButtonState State { get; private set; }

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public override string Text {
			get { return base.Text; }
			set {
				base.Text = value;
				Invalidate();
			}
		}

		private void SimulateButton_Paint(object sender, PaintEventArgs e) {
			// The border width follows the DPI ratio, which is 1 when no DPIHandler is set.
			float scale = SumoSettings.GUISettings.DPIHandler != null ? SumoSettings.GUISettings.DPIHandler.DPIRatio : 1;

			Graphics g = e.Graphics;

			// The icon fits a box 80% of the height and is centred at half the height on both
			// axes, so it sits in the left Height×Height square that the text rectangle skips.
			float iconTargetSize = this.Height * 0.8f;

			float iconTargetPos = this.Height * 0.5f;

			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			if(Icon != null) {

				float resizeRatio = DConv.ScaleItemToBox(Icon.Width, Icon.Height, iconTargetSize, iconTargetSize);

				float iconWidth = Icon.Width * resizeRatio;
				float iconHeight = Icon.Height * resizeRatio;

				// The scaled bitmap comes from ImageCache, keyed by "SimulateButton" and the
				// integer target size.
				var resizedBitmap = ImageCache.GetBitmap("SimulateButton", Icon, (int) iconWidth, (int) iconHeight);

				g.DrawImage(resizedBitmap, iconTargetPos - iconWidth / 2, iconTargetPos - iconHeight / 2);
			}

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;
			sf.LineAlignment = StringAlignment.Center;

			RectangleF textRect = new RectangleF(Height, 0, Width - Height, Height);
			_br.Color = ForeColor;
			g.DrawString(Text, Font, _br, textRect, sf);

			// Any non-Normal state gets a frame: gray while Pressed, white for Hover and
			// PressedLeft. The rectangle is one pixel smaller so its right and bottom edges stay
			// inside the control.
			if(State != ButtonState.Normal) {
				_pn.Color = State == ButtonState.Pressed ? Color.Gray : Color.White;
				_pn.Width = 2 * scale;
				g.DrawRectangle(_pn, 0, 0, this.Width - 1, this.Height - 1);
			}
		}

		private void SimulateButton_MouseEnter(object sender, EventArgs e) {
			if(State == ButtonState.Normal) {
				State = ButtonState.Hover;
				BackColor = HoverColor;
			}
		}

		private void SimulateButton_MouseLeave(object sender, EventArgs e) {
			// Only a hover is undone on leave, so a pressed state lasts until the button is
			// released.
			if(State == ButtonState.Hover) {
				State = ButtonState.Normal;
				BackColor = NormalColor;
			}
		}

		private void SimulateButton_MouseDown(object sender, MouseEventArgs e) {
			if(e.Button == MouseButtons.Left) {
				State = ButtonState.Pressed;
				BackColor = PressedColor;
			}
		}

		private void SimulateButton_MouseUp(object sender, MouseEventArgs e) {
			if(e.Button == MouseButtons.Left) {
				State = ButtonState.Hover;
				BackColor = HoverColor;
			}
		}

		private void SimulateButton_MouseMove(object sender, MouseEventArgs e) {
			if(State == ButtonState.Pressed) {
				// Bounds are inclusive, so an e.X equal to Width still counts as inside.
				if(e.X < 0 || e.Y < 0 || e.X > Width || e.Y > Height) {
					State = ButtonState.PressedLeft;
					BackColor = PressedLeftColor;
				}
			}
			else {
				if(State == ButtonState.PressedLeft && e.X >= 0 && e.Y >= 0 && e.X <= Width && e.Y <= Height) {
					State = ButtonState.Pressed;
					BackColor = PressedColor;
				}
			}
		}

		private void SimulateButton_EnabledChanged(object sender, EventArgs e) {
			// Disabling leaves State as it is; only enabling resets it.
			if(Enabled) {
				State = ButtonState.Normal;
				BackColor = NormalColor;
			}
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// SimulateButton
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Margin = new System.Windows.Forms.Padding(1);
			this.Name = "SimulateButton";
			this.Size = new System.Drawing.Size(150, 40);
			this.EnabledChanged += new System.EventHandler(this.SimulateButton_EnabledChanged);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.SimulateButton_Paint);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SimulateButton_MouseDown);
			this.MouseEnter += new System.EventHandler(this.SimulateButton_MouseEnter);
			this.MouseLeave += new System.EventHandler(this.SimulateButton_MouseLeave);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SimulateButton_MouseMove);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SimulateButton_MouseUp);
			this.ResumeLayout(false);
		}
	}
}
