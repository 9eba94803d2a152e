using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sumo.GUI.Basic.VariableTrees;
using Sumo.Logic.SystemCodes;
using Xunit;

namespace Sumo.Tests.Gui
{
    [Collection("Gui")]
    public class InsertSymbolFormTests
    {
        [Fact]
        public void OffersTheSystemCodesHumanCharactersAndEachClickInsertsOne()
        {
            var sys = new SystemCode("md5") { SumoConv = new Dictionary<string, string> { { "µ", "u" }, { "°C", "degC" }, { "", "x" } } };
            InsertSymbolForm.Init(sys);
            var inserted = new List<string>();
            using (var f = new InsertSymbolForm())
            {
                f.InsertSymbol += (s, e) => inserted.Add(e.Message);
                f.Show();
                Button[] symbols = f.Controls.Find("pn_symbols", true).Single().Controls.OfType<Button>().ToArray();
                Assert.Equal(new[] { "µ", "°C" }, symbols.Select(b => b.Text));

                symbols[1].PerformClick();
                symbols[0].PerformClick();
            }
            Assert.Equal(new[] { "°C", "µ" }, inserted);
        }
    }
}
