using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sumo.Logic.SystemCodes;
using Sumo.Support.EventArguments;

namespace Sumo.GUI.Basic.VariableTrees
{
    /// <summary>
    /// Offers the characters of symbols that a keyboard lacks: the human-readable texts of the
    /// system code's Sumoconv sheet. Each click raises InsertSymbol with that text.
    /// </summary>
    partial class InsertSymbolForm : Form
    {
        private static List<string> _symbols = new List<string>();

        public event EventHandler<StringEventArgs> InsertSymbol;

        /// <summary>
        /// Takes the symbols from the system code; called once it is parsed.
        /// </summary>
        public static void Init(ISystemCode systemCode)
        {
            _symbols = systemCode.SumoConv.Keys.Where(k => !string.IsNullOrEmpty(k)).ToList();
        }

        public InsertSymbolForm()
        {
            InitializeComponent();
            foreach (string symbol in _symbols)
            {
                Button bt = new Button();
                bt.Text = symbol;
                bt.Size = new System.Drawing.Size(36, 30);
                bt.UseVisualStyleBackColor = true;
                bt.Click += bt_symbol_Click;
                pn_symbols.Controls.Add(bt);
            }
        }

        private void bt_symbol_Click(object sender, EventArgs e)
        {
            if (InsertSymbol != null)
                InsertSymbol(this, new StringEventArgs(((Button)sender).Text));
        }

        private void bt_close_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
