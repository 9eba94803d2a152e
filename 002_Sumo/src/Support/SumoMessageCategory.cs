/*
 * Categories for grouping messages, from initialization through to quick help.
 */
namespace Sumo.Support
{
    internal enum SumoMessageCategory
    {
        Initialization,
        ProjectIssues,
        ModelBuilding,
        CoreMessages,
        Other,
        QuickHelp
    }
}
