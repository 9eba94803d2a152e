/*
 * Bundles child commands into one undo step. Each child runs as soon as it is added and is
 * recorded in order. Executing the group itself does nothing more, so the children do not run
 * twice when UndoManager executes the finished group. Undo walks the children newest first and
 * Redo oldest first, so changes are reversed or replayed in the order they depend on each other.
 */
using System.Collections.Generic;
using Sumo.Support.Conversion;
using Sumo.SumoExport;

namespace Sumo.Support.Undomanager
{
    class GroupCommand : UndoableCommandBase
    {
        private LinkedList<ICommand> _commands = new LinkedList<ICommand>();
        private string _message = "";
        private string[] _args;

        public GroupCommand()
        {
        }

        public GroupCommand(string msg)
        {
            _message = msg;
        }

        protected override void doExecute()
        {
        }

        public virtual void AddCommand(ICommand command)
        {
            // The child runs before it is recorded, so a child that throws is never added.
            command.Execute();
            _commands.AddLast(command);
        }

        protected override void doUndo()
        {
            // Reverse order: with children A then B, B is undone before A, since B may build on
            // A's result.
            for (LinkedListNode<ICommand> lln = _commands.Last; lln != null; lln = lln.Previous)
            {
                lln.Value.Undo();
            }
        }

        protected override void doRedo()
        {
            for (LinkedListNode<ICommand> lln = _commands.First; lln != null; lln = lln.Next)
            {
                lln.Value.Redo();
            }
        }

        public override string Message()
        {
            // An explicit message wins and is translated with its arguments, or with an empty
            // array when none were set. Otherwise the newest child's message labels the group, and
            // an empty group yields an empty string.
            if (_message != "")
            {
                if (_args != null)
                {
                    return LanguageSupport.Instance().Translate(_message, _args);
                }
                return LanguageSupport.Instance().Translate(_message, new string[] {  });
            }
            if (_commands.Last != null)
            {
                return _commands.Last.Value.Message();
            }
            return "";
        }

        public void SetMessage(string msg, params string[] args)
        {
            _message = msg;
            _args = args;
        }

        public int CommandCount()
        {
            return _commands.Count;
        }

        protected override void doExecuteHook()
        {
        }

        protected override void doUndoHook()
        {
        }

        protected override void doRedoHook()
        {
        }

        public override bool InContext(object context)
        {
            // The group belongs to a context if any child does; otherwise it falls back to its own
            // Context, where a null context matches.
            foreach (ICommand c in _commands)
            {
                if (c.InContext(context))
                {
                    return true;
                }
            }
            return base.InContext(context);
        }
    }
}
