/*
 * Pairs a header property set with a list of code lines. The lines are snapshotted when set and
 * cloned on every get, so callers cannot alter the stored lines.
 */
namespace ProcessCodeReader
{
    using System.Collections.Generic;
    using System.Linq;
    using Constants;
    using Utl;

    public class SumoTableOf<T> where T:IProvideSumoProperty<string>, IClone<T>, new()
    {
        private readonly IProvideSumoProperty<string> header = new CodeQueryFilter();
        private IList<T> codeLines;

        public IProvideSumoProperty<string> Header
        {
            get { return header; }
        }

        public IList<T> GetCodeLines()
        {
            if (codeLines == null)
            {
                // Before SetCodeLines is called, an empty list is returned.
                return Empty<T>.Elements;
            }

            return codeLines.Select(cl => cl.Clone()).ToList();
        }

        public void SetCodeLines(IEnumerable<T> codeLines)
        {
            this.codeLines = codeLines.ToList();
        }
    }

    public class SumoTable : SumoTableOf<SumoCode>
    {

    }
}
