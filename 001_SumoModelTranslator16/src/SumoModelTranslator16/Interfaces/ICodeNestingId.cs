/*
 * Exposes a read-only nesting identifier; hidden from COM.
 */
namespace SumoModelTranslator16.Interfaces
{
    using System.Runtime.InteropServices;

    // ReSharper disable once InconsistentNaming
    [ComVisible(false)]
    public interface ICodeNestingId
    {
        string NestingId { get; }
    }
}
