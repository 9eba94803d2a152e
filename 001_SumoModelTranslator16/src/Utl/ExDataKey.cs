/*
 * Keys for Exception.Data entries; SymbolExpander fills Sheet, Symbol, Row and ExceptionMessage
 * when it wraps expansion errors. Values count up from 0 in declaration order.
 */
namespace Utl
{
    public enum ExDataKey
    {
        File,
        Sheet,
        Row,
        Column,
        ProcessUnit,
        Model,
        ParentProcessUnit,
        PropertyName,
        PropertyValue,
        PropertyPart,
        Symbol,
        Code,
        CodeAlternative,
        Items,
        Count,
        CurrentPrefix,
        Block,
        Section,
        ExceptionMessage,
        PlantInstance,
        NotWorkingUnits,
        FILE,
        ProProUnitTemplate,
        Max
    }
}
