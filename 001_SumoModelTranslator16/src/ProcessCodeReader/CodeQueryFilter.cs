namespace ProcessCodeReader
{
    using System.Collections.Generic;

    /// <summary>
    /// Property bag used as a table header and as the selection criteria of a source code query.
    /// A property may hold null, which as a criterion stands for "tag not set".
    /// </summary>
    public class CodeQueryFilter : IProvideSumoProperty<string>
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public IEnumerable<string> PropertyNames
        {
            get { return properties.Keys; }
        }

        public void SetProperty(string propertyName, string propertyValue)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            properties[propertyName] = propertyValue;
        }

        public string GetProperty(string propertyName)
        {
            string value;
            if (string.IsNullOrEmpty(propertyName) || !properties.TryGetValue(propertyName, out value))
            {
                return null;
            }

            return value;
        }
    }
}
