/*
 * A read-write group information string; not exposed to COM.
 */
namespace SumoModelTranslator16.Interfaces
{
    using System.Runtime.InteropServices;
    // ReSharper disable once InconsistentNaming

    [ComVisible(false)]
    public interface IGroupInfoProvider
    {
        string GroupInfo { get; set; }
    }
}
