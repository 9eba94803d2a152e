/*
 * Receiver of variable values: timed numeric or string updates, system state loads, clearing and
 * redraw cues.
 */
namespace Sumo.Engine.Interfaces
{
    interface IVariablesListener
    {
        void LoadSystemStateValue(double value);
        void SetVariable(double time, double value);
        void SetVariable(double time, string value);
        void DrawAllowedNow();
        void Empty();
        bool GetAlways();
    }
}
