/*
 * Draws a picture tile: the image is scaled to fit the top 80% of the control over a tinted box,
 * with ButtonText centred below it and cut to fit with "…". Hovering switches the box to
 * BoxingColorHover, and setting Image or ButtonText repaints at once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.Buttons {
	internal class PictureButton : UserControl {

		string _text = "";

		SolidBrush _boxingBrush = new SolidBrush(Color.White);

		public PictureButton() {
			DoubleBuffered = true;
			InitializeComponent();
			BoxingColor = Color.FromArgb(80, Color.LightBlue);
			BoxingColorHover = Color.LightBlue;
		}

		public Image Image {
			get {
				return _image;
			}
			set {
				_image = value;
				Refresh();
			}
		}

		public string ButtonText {
			get {
				return _text;
			}
			set {
				_text = value;
				Refresh();
			}
		}


		public void SetPicture(Image image) {
			Image = image;
			BoxingColor = Color.FromArgb(80, Color.LightBlue);
			BoxingColorHover = Color.LightBlue;
			BackColor = Color.White;
		}

		/// <summary>
		/// Setter usable on any object; an object that is not a PictureButton makes the cast throw
		/// InvalidCastException.
		/// </summary>
		public static readonly Action<object, string> PictureButtonText = (x, val) => ((PictureButton)x).ButtonText = val;

		public Color BoxingColorHover { get; set; }
		public Color BoxingColor { get; set; }

		private void PictureButton_Paint(object sender, PaintEventArgs e) {
			// Falls back to ImageCache.SumoIcon. It assigns the field because the Image setter
			// calls Refresh, which would repaint from inside Paint.
			if(Image == null) {
				_image = ImageCache.SumoIcon;
			}

			if(Width <= 0 || Height <= 0) return;

			_boxingBrush.Color = _hover ? BoxingColorHover : BoxingColor;

			float imgw = Image.Width;
			float imgh = Image.Height;

			float fullw = this.Width;
			float fullh = this.Height * 0.8f;

			float canvasScaleX = fullw / imgw;
			float canvasScaleY = fullh / imgh;

			// Uses the smaller scale so the whole image fits, then shrinks it to 95%. For example,
			// a 64×32 image on a 100×100 control has scales 1.5625 and 2.5, giving about 95×47.5,
			// centred in the 80-pixel box.
			float canvasScale = (canvasScaleX < canvasScaleY) ? canvasScaleX : canvasScaleY;

			imgw *= canvasScale * 0.95f;
			imgh *= canvasScale * 0.95f;

			e.Graphics.FillRectangle(_boxingBrush, 0, 0, Width, fullh);

			e.Graphics.DrawImage(Image, this.Width / 2 - imgw / 2, fullh / 2 - imgh / 2, imgw, imgh);

			// The text area starts 5 pixels below the box and fills the remaining height.
			RectangleF textRect = new RectangleF(0, fullh + 5, Width, Height - fullh - 5);

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Near;

			string lengthlimited = DConv.LimitLength(e.Graphics, Font, ButtonText, textRect.Width, "…");

			e.Graphics.DrawString(lengthlimited, Font, new SolidBrush(ForeColor), textRect, sf);
		}

		private void PictureButton_MouseEnter(object sender, EventArgs e) {
			_hover = true;
			Refresh();
		}

		private void PictureButton_MouseLeave(object sender, EventArgs e) {
			_hover = false;
			Refresh();
		}

		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// PictureButton
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.Name = "PictureButton";
			this.Size = new System.Drawing.Size(100, 100);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.PictureButton_Paint);
			this.MouseEnter += new System.EventHandler(this.PictureButton_MouseEnter);
			this.MouseLeave += new System.EventHandler(this.PictureButton_MouseLeave);
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
				_boxingBrush.Dispose();
				Image.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;
		private Image _image = null;
		private bool _hover = false;
	}
}
