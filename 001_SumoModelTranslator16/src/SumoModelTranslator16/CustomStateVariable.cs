/*
 * Holds three public strings for a state variable: Name, ModelName and SvHandling.
 */
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    [ComVisible(false)]
    public class CustomStateVariable
    {
        public string Name;
        public string ModelName;
        public string SvHandling;
    }
}
