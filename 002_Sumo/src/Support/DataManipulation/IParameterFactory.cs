/*
 * Creates parameter tables and parameters, and answers per-column queries about them.
 */
namespace Sumo.Support.DataManipulation
{
    internal interface IParameterFactory
    {
        IParameterTable CreateTable();
        IParameter CreateParameter();
        int ColumnCount();
        string ColumnNameValid(int columnid, string name);
    }
}
