/*
 * Adds integrated model code into a container passed by reference; hidden from COM.
 */
namespace SumoModelTranslator16.Interfaces
{
    using System.Runtime.InteropServices;

    // ReSharper disable once InconsistentNaming
    [ComVisible(false)]
    public interface IModelCodeProvider
    {
        void FillIntegratedModelCode(ref ModelCodeContainer codeContainer);
    }
}
