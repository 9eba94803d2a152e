/*
 * Internal and hidden from COM; gives a component a settable reference to its parent process unit.
 */
namespace SumoModelTranslator16.Interfaces
{
    using System.Runtime.InteropServices;
    // ReSharper disable once InconsistentNaming

    [ComVisible(false)]
    internal interface IProcessUnitComponent
    {
        ProcessUnit ParentProcessUnit { get; set; }
    }
}
