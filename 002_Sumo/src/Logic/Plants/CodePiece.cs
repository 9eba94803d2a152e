namespace Sumo.Logic.Plants
{
    /// <summary>
    /// One output symbol of a unit's expanded code, with its unit of measure.
    /// </summary>
    internal class CodePiece
    {
        public string Symbol { get; set; }
        public string SumoSymbol { get; set; }
        public string Unit { get; set; }
        public bool IsArray { get; set; }
    }
}
