/*
 * A condition that returns true whatever parameter it receives.
 */
namespace Sumo.Support.DataManipulation.BinaryLogic
{
	class LogicTrue : ILogicMethod
	{
		public bool GetValue(object parameter)
		{
			return true;
		}
	}
}
