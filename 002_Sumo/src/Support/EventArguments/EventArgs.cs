/*
 * Payload classes for the program's events, each filling its properties from its constructor
 * arguments. Except for BoldItemEventArgs, every property has a private setter, so a receiver
 * reads exactly what the raiser passed in. Most of the classes derive from EventArgs;
 * BoldItemEventArgs and ProcUnitArgs do not.
 */
using System;
using System.Drawing;
using Sumo.Engine;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;

namespace Sumo.Support.EventArguments
{
    /// <summary>
    /// Index is fixed at construction, but Bold and Color have public setters. A handler can
    /// therefore change them, and the code that raised the event can read the changed values
    /// afterwards.
    /// </summary>
    class BoldItemEventArgs
    {
        public int Index { get; private set; }
        public bool Bold { get; set; }
        public Color Color { get; set; }

        public BoldItemEventArgs(int index, bool bold, Color color)
        {
            Index = index;
            Bold = bold;
            Color = color;
        }
    }

    class BuildFinishedArgs : EventArgs
    {
        public BuildFinishedArgs(string modelFilePath, WorkingTable plant)
        {
            ModelFilePath = modelFilePath;
            Plant = plant;
        }

        public string ModelFilePath { get; private set; }
        public WorkingTable Plant { get; private set; }
    }

    /// <summary>
    /// Carries an error text together with a BuildState value; the constructor takes the text first
    /// and the state second.
    /// </summary>
    class BuildErrorArgs : EventArgs
    {
        public BuildErrorArgs(string error, BuildState state)
        {
            Error = error;
            BuildState = state;
        }

        public BuildState BuildState { get; private set; }

        public string Error { get; private set; }
    }

    class CallbackEndedEventArgs : EventArgs
    {
        public CallbackEndedEventArgs(double time, double stopTime)
        {
            Time = time;
            StopTime = stopTime;
        }

        public double Time { get; private set; }
        public double StopTime { get; private set; }
    }

    class CoreMessageEventArgs : EventArgs
    {
        public string Code { get; private set; }

        public string Message { get; private set; }

        public CoreMessageEventArgs(string code, string message)
        {
            Code = code;
            Message = message;
        }
    }

    class IntEventArgs : EventArgs
    {
        public IntEventArgs(int v)
        {
            Value = v;
        }

        public int Value { get; private set; }
    }

    /// <summary>
    /// Holds both the previous and the new Model together with a WorkingTable, so a handler can
    /// compare before and after without keeping its own copy.
    /// </summary>
    class ModelChangedArgs : EventArgs
    {
        public ModelChangedArgs(WorkingTable table, Model oldModel, Model newModel)
        {
            Table = table;
            OldModel = oldModel;
            NewModel = newModel;
        }

        public WorkingTable Table { get; private set; }

        public Model OldModel { get; private set; }

        public Model NewModel { get; private set; }
    }

    class ModelLoadedArgs : EventArgs
    {
        public ModelLoadedArgs(SumoCore core, bool success)
        {
            Core = core;
            Success = success;
        }

        public SumoCore Core { get; private set; }

        public bool Success { get; private set; }
    }

    class BoolEventArgs : EventArgs
    {
        public BoolEventArgs(bool v)
        {
            Value = v;
        }

        public bool Value { get; private set; }
    }

    class FloatEventArgs : EventArgs
    {
        public FloatEventArgs(float v)
        {
            Value = v;
        }

        public float Value { get; private set; }
    }

    class PipeEventArgs : EventArgs
    {
        public Pipe Pipe { get; private set; }

        public PipeEventArgs(Pipe p)
        {
            Pipe = p;
        }
    }

    /// <summary>
    /// Untyped payload: handlers must cast Object back to whatever type the raiser passed.
    /// </summary>
    class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(object o)
        {
            Object = o;
        }

        public object Object { get; private set; }
    }

    /// <summary>
    /// Wraps a single ProcUnit; like BoldItemEventArgs, it does not derive from EventArgs.
    /// </summary>
    class ProcUnitArgs
    {
        public ProcUnitArgs(ProcUnit unit)
        {
            Unit = unit;
        }

        public ProcUnit Unit { get; private set; }
    }
}
