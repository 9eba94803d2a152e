/*
 * The stages of a build, declared in order from Starting to Finishing.
 */
namespace Sumo.Support.EventArguments
{
    internal enum BuildState
    {
        Starting,
        Translation,
        Intermediate,
        Compilation,
        Finishing
    }
}
