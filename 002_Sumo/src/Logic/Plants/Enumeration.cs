/*
 * Small enumerations for plant logic: pipe hit points, interpolation kinds, start modes, connector
 * direction, comparison operators, attribute placement and the results of name checks.
 */
namespace Sumo.Logic.Plants
{
    enum PipeSelection { None, InputPoint, OutputPoint, MidPoint }
    /// <summary>
    /// MaxIT comes after the interpolation kinds and equals 3.
    /// </summary>
    enum InterpolationType { None, Linear, Cubic, MaxIT }
    enum SCSType { Initialize, ColdStart }
    enum ConIO { Inp, Outp };

    //Operator for Y.OP11
    enum BinaryOperator { Less, LessOrEqual, Equal, GreaterOrEqual, Greater, NotEqual }

    enum AttributePresent { NotPresent, AsAttribute, InAttributeGroup, InGUIGroup }

    // Needed for GUI
    enum AllowedNameResult
    {
        Valid,                  // green
        SameAsPrev,             // gray
        StartsWithSpecial,      // red
        InvalidCharacter,       // red
        NoNameGiven,            // red
        ProcUnitName,           // red?
        PipeName,               // red?
        ConnectorName,          // red?
        ModelName               // red?
    }
}
