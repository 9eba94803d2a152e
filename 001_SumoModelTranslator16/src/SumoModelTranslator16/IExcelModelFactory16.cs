/*
 * COM entry point bound through IDispatch that builds a plant from unit, connection and model
 * tables passed as untyped objects, plus sorting mode, DLL path and unit settings.
 */
namespace SumoModelTranslator16
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("24328A2C-A9F1-4509-8540-34E91F54A1EB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IExcelModelFactory16
    {
        void BuildSumoPlant(
            object processUnitTable,
            object connectionTable,
            object modelList,
            string sortingMode,
            string dllPath,
            object unitSetting);
    }
}
