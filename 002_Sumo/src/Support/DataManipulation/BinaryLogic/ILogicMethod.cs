/*
 * Contract for an object that returns a boolean, optionally from a parameter.
 */
namespace Sumo.Support.DataManipulation.BinaryLogic
{
    interface ILogicMethod
    {
        bool GetValue(object parameter = null);
    }
}
