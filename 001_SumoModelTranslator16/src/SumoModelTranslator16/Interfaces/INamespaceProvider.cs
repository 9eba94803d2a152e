/*
 * Links an item to a settable Parent of the same kind, returns its namespace string, and finds the
 * integrated model and process unit that contain it.
 */
namespace SumoModelTranslator16.Interfaces
{
    using System.Runtime.InteropServices;

    // ReSharper disable once InconsistentNaming
    [ComVisible(false)]
    public interface INamespaceProvider
    {
        INamespaceProvider Parent { get; set; }
        string GetNamespace();
        IntegratedModel GetContainerIntegratedModel();
        ProcessUnit GetContainerProcessUnit();
    }
}
