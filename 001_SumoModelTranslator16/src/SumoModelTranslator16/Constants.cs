using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    /// <summary>
    /// The system constants. They live in their own namespace, so "k" is "Sumo__Constant__k" in
    /// C++.
    /// </summary>
    [ComVisible(false)]
    public class Constants : Parameters
    {
        public const string ConstantNamespace = "Sumo__Constant__";

        protected override VariableType VariableType
        {
            get { return VariableType.Constant; }
        }

        public override string GetNamespace()
        {
            return ConstantNamespace;
        }
    }
}
