/*
 * Base for commands used by the undo manager. Execute, Undo and Redo each run the subclass's
 * action and then its optional hook. Every command counts as undoable unless a subclass overrides
 * Undoable.
 */
using Sumo.SumoExport;

namespace Sumo.Support.Undomanager
{
    abstract class UndoableCommandBase : ICommand
    {
        public object Context { get; set; }

        public abstract string Message();
        public void Execute()
        {
            doExecute();
            doExecuteHook();
        }
        protected abstract void doExecute();
        public void Undo()
        {
            doUndo();
            doUndoHook();
        }
        protected abstract void doUndo();
        public void Redo()
        {
            doRedo();
            doRedoHook();
        }
        protected abstract void doRedo();

        public virtual bool InContext(object context)
        {
            // A null context matches any command, so calls without a context act on the newest
            // entry overall. Otherwise reference equality with Context decides.
            return context == Context || context == null;
        }
        public virtual bool Undoable()
        {
            return true;
        }

        protected virtual void doExecuteHook()
        {
        }
        protected virtual void doUndoHook()
        {
        }
        protected virtual void doRedoHook()
        {
        }
    }
}
