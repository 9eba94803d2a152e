/*
 * Turns tab-separated clipboard text into a numeric table and shows it in a read-only grid. The
 * first line must begin with "symbol" and end with "unit", and the cells between them become
 * Headers. Each later line gives one row's symbol, its values and its unit. The parsed result is
 * kept in the public arrays, and the add button is enabled only after a parse succeeds.
 */
using System;
using System.Windows.Forms;
using Sumo.Support.Conversion;
using Sumo.Support.Logging;

namespace Sumo.GUI.Charts.Tables
{
    partial class ImportDataTableForm : Form
    {
        public ImportDataTableForm()
        {
            InitializeComponent();
        }

        #region paste
        public string[] Headers;
        /// <summary>
        /// Indexed [value column, data row]: Cells[0, 2] is the first value column of the third
        /// data row.
        /// </summary>
        public double[,] Cells;
        public string[] Symbols;
        public string[] Units;

        /// <summary>
        /// Translates the message key with its arguments and shows it in an information box with a
        /// translated title.
        /// </summary>
        void MessageError(string msg, params string[] args)
        {
            SumoMessageBox.Show(
                LanguageSupport.Instance().Translate(msg, args),
                LanguageSupport.Instance().Translate("@TR_DATAINPUT_INFORMATIONTITLE"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Asterisk);

        }

        private void bt_paste_Click(object sender, EventArgs e)
        {
            // Each check below returns before the grid is cleared, so a rejected paste leaves the
            // previous import and the add button state unchanged.
            if (!ClipboardWrapper.ContainsText())
            {
                MessageError("@ERROR_DATAINPUT_NODATAONCLIPBOARD");
                return;
            }
            // Carriage returns are removed so that CRLF text splits cleanly on '\n'.
            string ctext = ClipboardWrapper.GetText().Replace("\r", "");
            if (ctext == "")
            {
                MessageError("@ERROR_DATAINPUT_NODATAONCLIPBOARD");
                return;
            }
            string[] lines = ctext.Split('\n');
            // A header line plus at least one more line is required.
            if (lines == null || lines.Length < 2 || lines[0] == "")
            {
                MessageError("@ERROR_DATAINPUT_NODATAONCLIPBOARD");
                return;
            }

            string[] firstPart = lines[0].Split('\t');
            if (firstPart == null || firstPart.Length < 2)
            {
                MessageError("@ERROR_DATAINPUT_NODATAONCLIPBOARD");
                return;
            }

            if (firstPart[0].ToLowerInvariant() != "symbol")
            {
                MessageError("@ERROR_DATAINPUT_FIRSTROWNOSYMBOL");
                return;
            }

            if (firstPart[firstPart.Length - 1].ToLowerInvariant() != "unit")
            {
                MessageError("@ERROR_DATAINPUT_FIRSTROWNOUNIT");
                return;
            }
            dgv_data.Columns.Clear();
            dgv_data.Rows.Clear();

            // N counts the value columns between symbol and unit: "Symbol\tA\tB\tUnit" gives N = 2
            // and Headers = {A, B}.
            int N = firstPart.Length - 2;
            Headers = new string[N];
            for (int i = 1; i < firstPart.Length-1; i++)
                Headers[i - 1] = firstPart[i];

            int M = lines.Length-1;
            while (String.IsNullOrWhiteSpace(lines[M])) M--;

            Cells = new double[N, M];
            Symbols = new string[M];
            Units = new string[M];

            for (int i = 1; i <= M; i++)
            {
                lines[i] = lines[i].Trim();
                // A blank line inside the data still takes a row slot, with a null symbol and unit
                // and zero values.
                if (lines[i] == "") continue;

                firstPart = lines[i].Split('\t');
                Symbols[i-1] = firstPart[0];

                // A row shorter than the header leaves its missing values at 0.
                for (int k = 1; k <= N && k < firstPart.Length; k++)
                    Cells[k-1, i-1] = SumoConverter.ToDouble(firstPart[k]);

                // The unit is read from position N+1 only; any cells after it are ignored.
                if (firstPart.Length > N + 1)
                    Units[i - 1] = firstPart[N + 1];
            }
            //rebuild grid
            dgv_data.Columns.Clear();

            // The column order is Symbol, one column per header, then Unit, which matches the cell
            // indexes used when the rows are filled.
            DataGridViewTextBoxColumn dgc = new DataGridViewTextBoxColumn();
            dgc.HeaderText = "Symbol";
            dgv_data.Columns.Add(dgc);
            foreach (string colname in Headers)
            {
                dgc = new DataGridViewTextBoxColumn();
                dgc.HeaderText = colname;
                dgv_data.Columns.Add(dgc);
            }
            dgc = new DataGridViewTextBoxColumn();
            dgc.HeaderText = "Unit";
            dgv_data.Columns.Add(dgc);

            for (int i = 0; i < Symbols.Length; i++)
            {
                dgv_data.Rows.Add();
                DataGridViewRow row = dgv_data.Rows[dgv_data.Rows.Count - 1];
                row.Cells[0].Value = Symbols[i];
                // The unit column comes after the symbol column and the N value columns.
                row.Cells[Headers.Length + 1].Value = Units[i];
                for (int k = 0; k < Headers.Length; k++)
                    row.Cells[k + 1].Value = Cells[k, i];
            }

            bt_ok.Enabled = true;

        }
        #endregion
    }
}
