/*
 * Holds one parsed table row as a string property bag keyed by column header text, plus "$row" for
 * the sheet row number. Clone gives the copy its own dictionary, and equality compares the ordered
 * key/value pairs.
 */
namespace ProcessCodeReader
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Constants;
    using Utl;

    public class SumoCode : IEquatable<SumoCode>, IProvideSumoProperty<string>, IClone<SumoCode>
    {
        protected readonly Dictionary<string, string> PropertyCatalog = new Dictionary<string, string>(5);

        public SumoCode()
        {
        }

        private SumoCode(SumoCode source)
        {
            PropertyCatalog = new Dictionary<string, string>(source.PropertyCatalog);
        }

        public void SetProperty(string propertyName, string propertyValue)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            // Indexer assignment, so setting an existing name replaces its value instead of
            // throwing.
            PropertyCatalog[propertyName] = propertyValue;
        }

        public string GetProperty(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            // A missing name returns null rather than throwing. The parser relies on this with ??
            // when reading the Rule column.
            if (!PropertyCatalog.Keys.Contains(propertyName))
            {
                return null;
            }

            return PropertyCatalog[propertyName];
        }

        public IEnumerable<string> PropertyNames
        {
            get { return PropertyCatalog.Keys; }
        }

        public SumoCode Clone()
        {
            return new SumoCode(this);
        }

        public bool Equals(SumoCode other)
        {
            if (other == null)
            {
                return false;
            }

            // Pairs are compared in enumeration order, so the same pairs enumerated in a different
            // order compare unequal.
            return (PropertyCatalog.SequenceEqual(other.PropertyCatalog));
        }
     
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(GetProperty(ColumnName.Symbol));
            sb.Append("=");
            // Uses the first property whose name starts with Expression. For example, Symbol "x"
            // and Expression "a+b" give "x=a+b"; without such a property the result is just "x=".
            var key = PropertyNames.FirstOrDefault(p => p.StartsWith(ColumnName.Expression));
            if (key != null)
            {
                sb.Append(GetProperty(key));
            }

            return sb.ToString();
        }
    }
}
