/*
 * Checks that Expander expands a code line containing the SV placeholder into one line per
 * component on a model's Components sheet, and keeps lines without the placeholder unchanged. A
 * workbook with two components is written and read through ProcessCode, registered under the key
 * "M1" in an ExpansionSource, and given to the expander with a DefaultPreProcessor.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProcessCodeLexer;
using ProcessCodeReader;
using Utl;
using Xunit;
using static Sumo.Tests.Reader.TestWorkbook;

namespace Sumo.Tests.Reader
{
    public class ExpanderTests
    {
        [Fact]
        public void CodeLinesExpandOverModelComponentsAndPlainLinesAreKept()
        {
            // The first row puts the title "Components" in the second column, above the table's
            // header row.
            var path = Write(Sheet("Components",
                new[] { null, "Components" },
                new[] { "Symbol", "Name", "Handling", "Rule" },
                new[] { "S_A", "Substrate A", "Integrated", null },
                new[] { "S_B", "Substrate B", "Integrated", null }));
            try
            {
                var model = new ProcessCode(new SmtLogger()).GetSourceCode(path);
                var models = new ExpansionSource();
                models.Add("M1", model);
                var expander = new Expander(models, null, new DefaultPreProcessor());

                var derivative = new SumoCode();
                // SV appears in both Symbol and Expression, so each component's symbol replaces it
                // in both: dSV_dt becomes dS_A_dt and -k*SV becomes -k*S_A.
                derivative.SetProperty("Symbol", "dSV_dt");
                derivative.SetProperty("Expression", "-k*SV");
                derivative.SetProperty("Rule", "");
                var plain = new SumoCode();
                plain.SetProperty("Symbol", "k");
                plain.SetProperty("Expression", "2");
                plain.SetProperty("Rule", "");

                var expanded = new List<SumoCode>();
                expander.ExpandCodeLines(new DefaultPreProcessor(), new List<SumoCode> { derivative, plain }, "Code", expanded, null, null);

                // The expanded lines follow the component order on the sheet, and the plain line
                // keeps its place after them.
                Assert.Equal(new[] { "dS_A_dt", "dS_B_dt", "k" }, expanded.Select(l => l.GetProperty("Symbol")));
                Assert.Equal(new[] { "-k*S_A", "-k*S_B", "2" }, expanded.Select(l => l.GetProperty("Expression")));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
