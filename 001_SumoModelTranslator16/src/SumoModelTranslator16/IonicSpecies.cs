using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    /// <summary>
    /// A species of a model's Species table.
    /// </summary>
    [ComVisible(false)]
    public class IonicSpecies
    {
        public string Symbol { get; set; }
    }
}
