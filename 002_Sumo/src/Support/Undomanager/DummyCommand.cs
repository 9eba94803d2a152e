/*
 * A placeholder command whose only working member is Message, which returns "None". Every other
 * ICommand member throws NotImplementedException, so an instance can stand where a command's label
 * is read but not where it is run, checked or undone.
 */
using System;
using Sumo.SumoExport;

namespace Sumo.Support.Undomanager
{
    class DummyCommand : ICommand
    {
        public bool Undoable()
        {
            throw new NotImplementedException();
        }
        public bool InContext(object context)
        {
            throw new NotImplementedException();
        }
        public void Execute()
        {
            throw new NotImplementedException();
        }
        public void Undo()
        {
            throw new NotImplementedException();
        }
        public void Redo()
        {
            throw new NotImplementedException();
        }
        public string Message()
        {
            return "None";
        }
    }
}
