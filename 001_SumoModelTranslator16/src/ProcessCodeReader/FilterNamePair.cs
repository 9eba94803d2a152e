namespace ProcessCodeReader
{
    using System.Collections.Generic;

    /// <summary>
    /// A filter value and a table name taken together, with value equality, so code lines can be
    /// grouped by both.
    /// </summary>
    public class FilterNamePair<TF, TN> : System.IEquatable<FilterNamePair<TF, TN>>
    {
        public FilterNamePair(TF filter, TN name)
        {
            Filter = filter;
            Name = name;
        }

        public TF Filter { get; private set; }

        public TN Name { get; private set; }

        public bool Equals(FilterNamePair<TF, TN> other)
        {
            if (other == null)
            {
                return false;
            }

            return EqualityComparer<TF>.Default.Equals(Filter, other.Filter) &&
                   EqualityComparer<TN>.Default.Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FilterNamePair<TF, TN>);
        }

        public override int GetHashCode()
        {
            return (EqualityComparer<TF>.Default.GetHashCode(Filter) * 397) ^
                   EqualityComparer<TN>.Default.GetHashCode(Name);
        }
    }
}
