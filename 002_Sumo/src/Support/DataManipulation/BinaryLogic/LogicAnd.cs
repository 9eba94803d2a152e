/*
 * Combines child conditions with AND, passing the same parameter to each and stopping at the first
 * false; an empty list yields true.
 */
using System.Collections.Generic;
namespace Sumo.Support.DataManipulation.BinaryLogic
{
	class LogicAnd : ILogicMethod
	{
		public List<ILogicMethod> Arguments
		{
			get;private set;
		}
		public LogicAnd()
		{
			Arguments = new List<ILogicMethod>();
		}

		public bool GetValue(object parameter = null)
		{
			foreach (var n in Arguments)
			{
				if (!n.GetValue(parameter)) return false;
			}
			return true;
		}

		
	}
}
