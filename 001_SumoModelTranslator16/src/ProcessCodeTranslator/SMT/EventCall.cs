using System;
using SumoModelTranslator16;
using SumoModelTranslator16.Interfaces;

namespace ProcessCodeTranslator.SMT
{
    /// <summary>
    /// Turns an event line into a call of "call_Event_&lt;Symbol&gt;", passing the expression as
    /// the only argument, or no argument when it is empty.
    /// </summary>
    internal class EventCall
    {
        internal EventCall() { }

        public string Symbol { get; set; }
        public string Expression { get; set; }
        public string Block { get; set; }
        public string Section { get; set; }

        internal ISortableModelCode ToModelCode()
        {
            string expression = ExpressionWithWorkaround();
            var codeBlock = new AssignmentBlock();
            codeBlock.CodeLocation = new CodeLocation(Block, Section);
            // EmptyParent with a null namespace gives the call no enclosing namespace.
            codeBlock.Parent = new EmptyParent(null);

            var lhs = new SimpleAssignment(Symbol, expression);
            lhs.Parent = codeBlock;
            string functionName = "call_Event_" + Symbol;
            return new FunctionCall(lhs, functionName, string.IsNullOrEmpty(expression) ? new string[] {} : new string[] {expression})
            {
                CodeLocation = codeBlock.CodeLocation
            };
        }

        private string ExpressionWithWorkaround()
        {
            if (Block == "Event")
            {
                /* EVENTCODE Event, DosingModelStart, When, Now - prevents zero time event execution in sumo, 
                   we pass the containing expression as an argument */
                return Expression;
            }

            // A trailing "Now" drops the argument, so the call gets an empty argument list.
            if (Expression.EndsWith("Now"))
            { // some obsolete syntax that is no longer in use
                return "";
            }
            return Expression;
        }
    }
}
