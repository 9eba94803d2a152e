/*
 * Keeps the program-wide undo and redo history as a singleton. In both history lists, index 0
 * holds the newest command. Execute pushes onto the undo list, Undo moves a command to the redo
 * list and Redo moves it back, each raising an event. Every lookup takes the newest command whose
 * InContext accepts the given context, so separate contexts keep separate histories in one list.
 * Between BeginGroupCommandExecution and FinishGroupCommandExecution, commands are collected into
 * a GroupCommand, which is then executed as one entry.
 */
using System;
using System.Collections.Generic;
using Sumo.SumoExport;
using Sumo.Engine;
using Sumo.Support.EventArguments;

namespace Sumo.Support.Undomanager
{
    /// <summary>
    /// Lets a confirmation handler veto a command that cannot be undone, by setting Cancel.
    /// </summary>
    class NonUndoableCommandEventArgs : EventArgs
    {
        public ICommand Command { get; set; }
        public bool Cancel { get; set; }
        public NonUndoableCommandEventArgs(ICommand command)
        {
            Cancel = false;
            Command = command;
        }
    }

    class UndoableCommandEventArgs : EventArgs
    {
        public ICommand Command { get; set; }
        public UndoableCommandEventArgs(ICommand command)
        {
            Command = command;
        }
    }

    class UndoManager
    {
        /// <summary>
        /// Set only by top-level executions, not by commands added to a group.
        /// </summary>
        public ICommand LastExecutedCommand { get; set; }
        public UndoState State { get; private set; }
        public SumoCore Core { get; set; }

        public event EventHandler<NonUndoableCommandEventArgs> NonUndoableCommandConfirmation;
        public event EventHandler<UndoableCommandEventArgs> Undone;
        public event EventHandler<UndoableCommandEventArgs> Redone;
        public event EventHandler<UndoableCommandEventArgs> Executed;
        public event EventHandler<StringEventArgs> PopUpMessageToUndo;
        /// <summary>
        /// Informs the calling process that the license is not active.
        /// The first argument of this event is the inactive reason.
        /// </summary>
        public event EventHandler<IntEventArgs> LicenseInactive;

        public void PopUp(string msg)
        {
            if (PopUpMessageToUndo != null) PopUpMessageToUndo(this, new StringEventArgs(msg));
        }

        /// <summary>
        /// Scans from the newest entry, so this returns the most recent command in that context, or
        /// null when there is none.
        /// </summary>
        public ICommand GetLastExecutedInContext(object context)
        {
            foreach (ICommand icommand in _undostack)
            {
                if (icommand.InContext(context))
                {
                    return icommand;
                }
            }
            return null;
        }

        public string GetLastExecutedMessageInContext(object context)
        {
            foreach (ICommand icommand in _undostack)
            {
                if (icommand.InContext(context))
                {
                    return icommand.Message();
                }
            }
            // Returned when no undo entry matches the context.
            return "(null)";
        }

        public void Execute(ICommand command)
        {
            State = UndoState.Command;
            
            // An empty group stack means this is a top-level execution; otherwise the command
            // joins the innermost open group. Only the top-level path reads Core, so Core must be
            // set before it runs.
            if (_gcstack.Count == 0)
            {
                int inactiveReason = Core.CSumo_License_Is_Active();
                // A nonzero result is the inactive reason; it is passed to LicenseInactive and the
                // command is not run.
                if (inactiveReason != 0)
                {
                    if (LicenseInactive != null)
                    {
                        LicenseInactive(this, new IntEventArgs(inactiveReason));
                    }
                    return;
                }


                if (!command.Undoable())
                {
                    NonUndoableCommandEventArgs args = new NonUndoableCommandEventArgs(command);
                    if (NonUndoableCommandConfirmation != null)
                    {
                        NonUndoableCommandConfirmation(this, args);
                    }
                    if (args.Cancel)
                    {
                        return;
                    }
                    // Running a command that cannot be undone invalidates all stored history, so
                    // both lists are emptied unless the confirmation was cancelled.
                    _undostack.Clear();
                    _redostack.Clear();
                }
                command.Execute();
                _undostack.Insert(0, command);
                // A new change makes previously undone commands impossible to replay, so the redo
                // list is discarded.
                _redostack.Clear();
                LastExecutedCommand = command;

                if (Executed != null)
                {
                    Executed(this, new UndoableCommandEventArgs(command));
                }
            }
            else
            {
                if (!command.Undoable())
                {
                    // A group can hold only commands that can be undone, since the group is undone
                    // as a whole.
                    throw new InvalidOperationException("Not undoable commands should not be executed during GroupExecution time");
                }
                // The innermost group is at index 0, and AddCommand runs the command immediately.
                _gcstack[0].AddCommand(command);
            }
            State = UndoState.Inactive;
        }

        public void Undo(object context)
        {
            int inactiveReason = Core.CSumo_License_Is_Active();
            if (inactiveReason != 0)
            {
                if (LicenseInactive != null)
                {
                    LicenseInactive(this, new IntEventArgs(inactiveReason));
                }
                return;
            }


            State = UndoState.Undo;
            int idx = 0;
            // Finds the newest entry in the context. Example: with undo list [C, B, A], C outside
            // the context and B inside, idx stops at 1, so B is undone and moved to the front of
            // the redo list while C stays.
            foreach (ICommand icommand in _undostack)
            {
                if (icommand.InContext(context))
                {
                    break;
                }
                idx++;
            }
            // When nothing matches, idx equals Count and nothing is undone.
            if (_undostack.Count > idx)
            {
                ICommand toundo = _undostack[idx];
                _undostack.RemoveAt(idx);
                toundo.Undo();
                _redostack.Insert(0, toundo);
                if (Undone != null) Undone(this, new UndoableCommandEventArgs(toundo));
            }
            State = UndoState.Inactive;
        }

        public void Redo(object context)
        {
            int inactiveReason = Core.CSumo_License_Is_Active();
            if (inactiveReason != 0)
            {
                if (LicenseInactive != null)
                {
                    LicenseInactive(this, new IntEventArgs(inactiveReason));
                }
                return;
            }

            State = UndoState.Redo;
            int idx = 0;
            // Same search as Undo, over the redo list, whose front holds the most recently undone
            // command.
            foreach (ICommand icommand in _redostack)
            {
                if (icommand.InContext(context))
                {
                    break;
                }
                idx++;
            }
            if (_redostack.Count > idx)
            {
                ICommand toredo = _redostack[idx];
                _redostack.RemoveAt(idx);
                toredo.Redo();
                _undostack.Insert(0, toredo);
                if (Redone != null) Redone(this, new UndoableCommandEventArgs(toredo));
            }
            State = UndoState.Inactive;
        }

        /// <summary>
        /// Empties both histories without undoing anything; open groups are kept.
        /// </summary>
        public void Clear()
        {
            _undostack.Clear();
            _redostack.Clear();
        }

        public string GetUndoString(object context)
        {
            int idx = 0;
            foreach (ICommand icommand in _undostack)
            {
                if (icommand.InContext(context))
                {
                    break;
                }
                idx++;
            }
            if (_undostack.Count > idx)
            {
                return _undostack[idx].Message();
            }
            // "-" means no entry in the context can be undone.
            return "-";
        }

        public string GetRedoString(object context)
        {
            int idx = 0;
            foreach (ICommand icommand in _redostack)
            {
                if (icommand.InContext(context))
                {
                    break;
                }
                idx++;
            }
            if (_redostack.Count > idx)
            {
                return _redostack[idx].Message();
            }
            return "-";
        }

        /// <summary>
        /// Removes the newest undo entry in the context without undoing it, so its changes stay in
        /// place but can no longer be reverted.
        /// </summary>
        public void DropUndoCommand(object context)
        {
            int idx = 0;
            foreach (ICommand icommand in _undostack)
            {
                if (icommand.InContext(context))
                {
                    break;
                }
                idx++;
            }
            if (_undostack.Count > idx)
            {
                ICommand todrop = _undostack[idx];
                _undostack.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Same as DropUndoCommand for the redo list: the entry is discarded without being redone.
        /// </summary>
        public void DropRedoCommand(object context)
        {
            int idx = 0;
            foreach (ICommand icommand in _redostack)
            {
                if (icommand.InContext(context))
                {
                    break;
                }
                idx++;
            }
            if (_redostack.Count > idx)
            {
                ICommand todrop = _redostack[idx];
                _redostack.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Groups nest: the new group goes to index 0 and receives further Execute calls until it
        /// is finished.
        /// </summary>
        public void BeginGroupCommandExecution(GroupCommand gc)
        {
            _gcstack.Insert(0, gc);
        }

        /// <summary>
        /// Must follow a matching BeginGroupCommandExecution, since an empty group stack makes
        /// index 0 out of range. The popped group goes to Execute: if an outer group is still open
        /// it becomes a child of that group. Otherwise it is license-checked and pushed as one undo
        /// entry, its children having already run when they were added.
        /// </summary>
        public bool FinishGroupCommandExecution()
        {
            GroupCommand gc = _gcstack[0];
            _gcstack.RemoveAt(0);
            Execute(gc);
            return true;
        }

        /// <summary>
        /// Index 0 is the newest entry in each list.
        /// </summary>
        private List<ICommand> _undostack = new List<ICommand>();
        private List<ICommand> _redostack = new List<ICommand>();
        private List<GroupCommand> _gcstack = new List<GroupCommand>();

        /// <summary>
        /// Eagerly created singleton; the private constructor keeps it the only instance.
        /// </summary>
        private static UndoManager _instance = new UndoManager();
        private UndoManager()
        {
            State = UndoState.Inactive;
        }

        public static UndoManager Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}
