/*
 * Sheet names the workbook reader looks up, as they appear in the workbook.
 */
namespace ProcessCodeTranslator.Constants
{
    public class SheetName
    {
        public const string SystemSettings = "System settings";
        public const string Functions = "Functions";
        public const string Constants = "Constants";
        public const string Sumoconv = "Sumoconv";
        public const string Unit = "Unit";
        public const string Code = "Code";
        public const string Structure = "Structure";
        public const string ProcessUnitParameters = "Parameters";
        public const string ProcessUnitComponents = "Components";
        /// <summary>
        /// The model and process-unit parameter sheets share the name "Parameters", and the two
        /// component sheets share "Components", so the name alone cannot tell them apart; context
        /// must.
        /// </summary>
        public const string ModelParameters = "Parameters";
        public const string ModelComponents = "Components";
        public const string Cvar = "Calculated variables";
        public const string EquilibriumMatrix = "pH";
        public const string Species = "Species";
        public const string KineticMatrix = "Model";
    }
}
