/*
 * Combines child conditions with OR, passing the same parameter to each and stopping at the first
 * true; an empty list yields false.
 */
using System.Collections.Generic;
namespace Sumo.Support.DataManipulation.BinaryLogic
{
	class LogicOr : ILogicMethod
	{
		public List<ILogicMethod> Arguments
		{
			get;private set;
		}
		public LogicOr()
		{
			Arguments = new List<ILogicMethod>();
		}

		public bool GetValue(object parameter = null)
		{
			foreach (var n in Arguments)
			{
				if (n.GetValue(parameter)) return true;
			}
			return false;
		}
	}
}
