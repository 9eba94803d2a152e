/*
 * Covers the conversion helpers. One test writes attributes with ProjectXmlHelper and reads them
 * back, with defaults for missing or unparsable values. Others check UnitConverter factors and
 * unit systems, DecimalFormatter, and DConv's chart file forms, colour ids and rounding.
 */
using System.Drawing;
using System.Xml;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Xunit;

namespace Sumo.Tests.Core
{
    public class ConversionRuleTests
    {
        [Fact]
        public void XmlParametersAreEscapedAndReadBackWithDefaultsForMissingOrBadValues()
        {
            var sb = new StringBuilderWrap();
            // The element is opened with StartXmlTag and closed by hand with "/>", so the text
            // loads as one self-closing element.
            ProjectXmlHelper.StartXmlTag(sb, "unit");
            // Quotes, angle brackets, an ampersand, an apostrophe and a newline would all break
            // the XML or be lost unless escaped. A literal newline in an attribute turns into a
            // space when XML is parsed, so only an escaped newline survives the exact round trip
            // checked below.
            ProjectXmlHelper.AddXmlParam(sb, "label", "A \"big\" <tank> & 'co'\nline2");
            ProjectXmlHelper.AddXmlParam(sb, "rotates", "3");
            ProjectXmlHelper.AddXmlParam(sb, "left", "nan");
            ProjectXmlHelper.AddXmlParam(sb, "top", "1.5e3");
            ProjectXmlHelper.AddXmlParam(sb, "showname", "False");
            ProjectXmlHelper.AddXmlParam(sb, "cyclestartms", "x");
            // A null value is read back as "", not as the default (see the "comment" check below).
            ProjectXmlHelper.AddXmlParam(sb, "comment", null);
            sb.Append("/>");

            var doc = new XmlDocument();
            doc.LoadXml(sb.ToString());
            XmlNode node = doc.DocumentElement;
            Assert.Equal("A \"big\" <tank> & 'co'\nline2", ProjectXmlHelper.ReadParamString(node, "label", ""));
            Assert.Equal("", ProjectXmlHelper.ReadParamString(node, "comment", "default"));
            Assert.Equal("default", ProjectXmlHelper.ReadParamString(node, "missing", "default"));
            Assert.Equal(3, ProjectXmlHelper.ReadParamInt(node, "rotates", 0));
            // "label" holds text, so the int read falls back to the default 7.
            Assert.Equal(7, ProjectXmlHelper.ReadParamInt(node, "label", 7));
            Assert.True(double.IsNaN(ProjectXmlHelper.ReadParamDouble(node, "left", 0)));
            // The exponent form "1.5e3" parses to 1500.
            Assert.Equal(1500.0, ProjectXmlHelper.ReadParamDouble(node, "top", 0));
            Assert.False(ProjectXmlHelper.ReadParamBool(node, "showname", true));
            Assert.True(ProjectXmlHelper.ReadParamBool(node, "missing", true));
            Assert.Equal(5L, ProjectXmlHelper.ReadParamLong(node, "cyclestartms", 5));
        }

        [Fact]
        public void UnitConversionsFollowTheRegisteredFactorsAndTheCurrentUnitSystem()
        {
            var converter = new UnitConverter();
            converter.Add("g/m3", "SI", "g/m3", 1);
            converter.Add("g/m3", "US", "lb/MG", 8.345);
            converter.Add("m3/d", "US", "MGD", 0.000264172);

            // FromNative multiplies by the registered factor: 10 g/m3 × 8.345 = 83.45 lb/MG.
            // ToNative divides back to 10.
            Assert.Equal(83.45, converter.FromNative(10, "lb/MG", "g/m3"), 6);
            Assert.Equal(10, converter.ToNative(83.45, "lb/MG", "g/m3"), 6);

            converter.CurrentUnitSystem = "US";
            Assert.Equal("lb/MG", converter.GetConversion("g/m3", "!!SystemDefault!!").UnitName);
            // "!!SystemDefault!!" resolves to the unit the current system (US) registered for
            // g/m3, here lb/MG.
            Assert.Equal(83.45, converter.FromNative(10, "!!SystemDefault!!", "g/m3"), 6);
            // a unit the system has no entry for stays in its native unit
            Assert.Equal(5, converter.FromNative(5, "!!SystemDefault!!", "kg"));

            Assert.Null(converter.GetConversion("g/m3", "MGD"));
            Assert.False(converter.CanConvert("g/m3", "MGD"));
            // MGD is registered for m3/d only, so converting g/m3 to it throws instead of
            // returning a value.
            Assert.Throws<System.FormatException>(() => converter.FromNative(1, "MGD", "g/m3"));
            // Registering the same native unit, system and unit again throws, even with a
            // different factor.
            Assert.Throws<System.InvalidOperationException>(() => converter.Add("g/m3", "US", "lb/MG", 9));

            // the day, whose time conversions the converter holds from the start, may get a system unit too
            converter.Add("d", "US", "h", 24);
            Assert.Equal("h", converter.GetConversion("d", "!!SystemDefault!!").UnitName);
        }

        [Fact]
        public void ValuesGetDecimalPlacesByTheirMagnitudeWhateverTheirSign()
        {
            Assert.Equal("0.0012", new DecimalFormatter().Format(0.0012));
            // The sign does not change the places: -0.0012 keeps four decimals like 0.0012.
            Assert.Equal("-0.0012", new DecimalFormatter().Format(-0.0012));
        }

        [Fact]
        public void ChartFileFormsRoundTripAndIdsSurviveAsColours()
        {
            Color c = Color.FromArgb(12, 200, 255);
            string r = DConv.ColToR(c);
            Assert.Equal(c.ToArgb(), DConv.ColFromR(r).ToArgb());
            // Components in this form run from 0 to 1, so 1 becomes 255.
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), DConv.ColFromR("rgb(1,0,0)").ToArgb());
            // The vector form accepts a line break between entries and exponent notation.
            Assert.Equal(new[] { 1.5, -2, 300000 }, DConv.DVecFromR("c(1.5,-2,\n3e5)"));
            Assert.Equal(4711, DConv.IDFromColor(DConv.ColorFromID(4711)));
            // Black maps to id 0.
            Assert.Equal(0, DConv.IDFromColor(Color.Black));
            // The expected result matches flipping the negative width and height (origin 5-3=2,
            // 5-2=3) and adding the last two arguments to the sizes (3+1, 2+1).
            Assert.Equal(new Rectangle(2, 3, 4, 3), DConv.FixRectangle(5, 5, -3, -2, 1, 1));
            Assert.Equal(200.0, DConv.FirstBiggerRound(170, 1.1));
            // Mirrors the line above: -170 rounds away from zero to -200.
            Assert.Equal(-200.0, DConv.FirstSmallerRound(-170, 1.1));
            Assert.Equal("name", DConv.getDQuoteStr("tl_name = \"name\""));
        }
    }
}
