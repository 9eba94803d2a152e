/*
 * Edit control that holds an array of strings and shows one entry at a time in one of two stacked
 * text boxes. ShowTexts stores the array, writes the chosen entry into the hidden box, swaps which
 * box counts as current and moves that box into view while parking the other off to the right.
 * Entries beginning with GrayedTextPrefix appear without the prefix in GrayColor as placeholder
 * text, which is cleared on the first click or key press. Typing in the current box writes
 * straight back into the stored array.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

namespace Sumo.GUI.Basic.InputFields
{
    internal class RollingTextBox : UserControl
    {
        private const int _speed = 20;

        /// <summary>
        /// Marks an entry as placeholder text to be shown greyed rather than as a real value.
        /// </summary>
        public const string GrayedTextPrefix = "%¨!";

        private string[] _texts;
        /// <summary>
        /// Index into _texts of the entry shown in the current box.
        /// </summary>
        private int      _curr;
        /// <summary>
        /// Selects which of the two boxes is current. It is toggled on every ShowTexts call.
        /// </summary>
        private bool     _switched;

        private IContainer components;
        private TextBox tb1;
        private TextBox tb2;

        private TextBox CurrTextBox
        {
            get { return _switched ? tb2 : tb1; }
        }

        private TextBox OtherTextBox
        {
            get { return _switched ? tb1 : tb2; }
        }

        /// <summary>
        /// The setter only moves the index; it does not change what is displayed.
        /// </summary>
        public int Current
        {
            get
            {
                return _curr;
            }
            set
            {
                _curr = value;
            }
        }

        public string[] Texts
        {
            get
            {
                return _texts;
            }
        }

        public Color NormalColor { get; set; }
        public Color GrayColor
        {
            get ; set;
        }

        public string GetText(int i)
        {
            // A placeholder entry still carrying the prefix reads as empty, for example "%¨!Name"
            // gives "". Once edited, the array holds the box text without the prefix.
            if (Texts[i].StartsWith(GrayedTextPrefix))
                return "";

            return Texts[i];
        }

        public event EventHandler<KeyPressEventArgs> TBKeyPress;

        public RollingTextBox()
        {
            InitializeComponent();
            NormalColor = Color.Black;
            GrayColor = Color.Gray;
        }

        private void RollingTextBox_Load(object sender, EventArgs e)
        {
         
        }

        /// <summary>
        /// Precondition: current must be a valid index into args. Edits are written into this same
        /// array, not into a copy.
        /// </summary>
        public void ShowTexts(int current, params string[] args)
        {
            _texts = args;
            _curr = current;
            Height = tb1.Height;
            tb1.Top = 0;
            tb2.Top = 0;

            // The text goes into the hidden box before the swap, so its TextChanged does not match
            // CurrTextBox and does not overwrite _texts.
            SetOTBText(_texts[_curr]);
            _switched = !_switched;
            SetCTBPos();
            Visible = true;

            CurrTextBox.Select();
            CurrTextBox.SelectionStart = 0;
            // Placeholder text is left unselected with the caret at the start; real text is fully
            // selected so typing replaces it.
            CurrTextBox.SelectionLength = CurrTextBox.ForeColor == GrayColor ? 0 : CurrTextBox.Text.Length;
        }

        private void SetCTBPos()
        {
            CurrTextBox.Left = 0;
            CurrTextBox.Width = Width;
            // The non-current box is parked 10 pixels past the right edge, outside the visible
            // area.
            OtherTextBox.Left = Width + 10;

            Refresh();
        }

        private void SetOTBSize(int num)
        {
            // For example, with Width 200 and num 0 the size is 160 + 20 = 180. An index at or
            // past the end of _texts also adds 20.
            int size = Width - 40;

            if (num == 0)
                size += _speed;
            
            if (num >= _texts.Length)
                size += _speed;

            OtherTextBox.Width = size;
        }

        private void SetOTBText(string text)
        {
            // Null or empty texts take the normal branch and are shown as they are in NormalColor.
            if (!string.IsNullOrEmpty(text) && text.StartsWith(GrayedTextPrefix))
            {
                OtherTextBox.Text = text.Substring(GrayedTextPrefix.Length);
                OtherTextBox.ForeColor = GrayColor;
            }
            else
            {
                OtherTextBox.Text = text;
                OtherTextBox.ForeColor = NormalColor;
            }
        }

        private void tb_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBox tb = (TextBox)sender;

            // KeyPress fires before the character is inserted, so clearing the placeholder here
            // lets the typed character land in an empty box. The clear also writes "" into _texts
            // through TextChanged.
            if (tb.ForeColor == GrayColor)
            {
                tb.Text = "";
                tb.ForeColor = NormalColor;
            }

            if (TBKeyPress != null)
                TBKeyPress(sender, e);
        }

        private void tb_Click(object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (tb.ForeColor == GrayColor)
            {
                tb.Text = "";
                tb.ForeColor = NormalColor;
            }
        }

        private void tb_TextChanged(object sender, EventArgs e)
        {
            // Only the visible box writes back, at the index in _curr.
            if (sender == CurrTextBox)
                _texts[_curr] = CurrTextBox.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tb1 = new TextBox();
            tb2 = new TextBox();
            SuspendLayout();
            // 
            // tb1
            // 
            tb1.BackColor = Color.LightBlue;
            tb1.Location = new Point(17, 0);
            tb1.Margin = new Padding(4, 4, 4, 4);
            tb1.Name = "tb1";
            tb1.Size = new Size(132, 22);
            tb1.TabIndex = 0;
            tb1.Click += new EventHandler(tb_Click);
            tb1.TextChanged += new EventHandler(tb_TextChanged);
            tb1.KeyPress += new KeyPressEventHandler(tb_KeyPress);
            // 
            // tb2
            // 
            tb2.BackColor = Color.LightBlue;
            tb2.Location = new Point(99, 0);
            tb2.Margin = new Padding(4, 4, 4, 4);
            tb2.Name = "tb2";
            tb2.Size = new Size(132, 22);
            tb2.TabIndex = 1;
            tb2.Click += new EventHandler(tb_Click);
            tb2.TextChanged += new EventHandler(tb_TextChanged);
            tb2.KeyPress += new KeyPressEventHandler(tb_KeyPress);
            // 
            // RollingTextBox
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tb2);
            Controls.Add(tb1);
            Margin = new Padding(4, 4, 4, 4);
            Name = "RollingTextBox";
            Size = new Size(200, 25);
            Load += new EventHandler(RollingTextBox_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
