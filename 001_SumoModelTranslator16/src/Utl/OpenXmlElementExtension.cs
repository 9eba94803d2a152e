/*
 * Flattens the text of an Open XML element into one trimmed string.
 */
using System;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Utl
{
    public static class OpenXmlElementExtension
    {
        public static string ToSumoFormat(this OpenXmlElement source)
        {
            StringBuilder sb = SumoStringBuilderCache.Acquire(16);

            foreach (var node in source.Descendants())
            {
                var textnode = node as Text;
                if (textnode != null)
                {
                    sb.Append(textnode.InnerText);
                    continue;
                }

                var splineBreak = node as VerticalTextAlignment;
                // Descendants come in document order, so a run with a vertical alignment value
                // puts an underscore before its text: x followed by a subscript 1 reads x_1.
                if (splineBreak != null && splineBreak.Val.HasValue)
                    sb.Append("_");
            }

            return SumoStringBuilderCache.GetStringAndRelease(sb).Trim();
        }
    }
}
