/*
 * Implements INamespaceProvider around a single namespace string: GetNamespace returns it, both
 * container lookups return null, and Parent is a plain settable property.
 */
namespace ProcessCodeTranslator.SMT
{
    using SumoModelTranslator16;
    using SumoModelTranslator16.Interfaces;

    /// <summary>
    /// A dummy class for a dummy interface implementation purpose.
    /// </summary>
    internal class EmptyParent : INamespaceProvider
    {
        private readonly string nameSpace;

        public EmptyParent(string nameSpace)
        {
            // Null or empty input becomes "Sumo__", so GetNamespace never returns null or an empty
            // string.
            this.nameSpace = string.IsNullOrEmpty(nameSpace) ? "Sumo__" : nameSpace;
        }

        public INamespaceProvider Parent { get; set; }

        public string GetNamespace()
        {
            return nameSpace;
        }

        public IntegratedModel GetContainerIntegratedModel()
        {
            return null;
        }

        public ProcessUnit GetContainerProcessUnit()
        {
            return null;
        }
    }
}
