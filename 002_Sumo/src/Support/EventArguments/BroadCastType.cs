/*
 * The two broadcast kinds an event argument can carry: Status or StatusTemp.
 */
namespace Sumo.Support.EventArguments
{
    internal enum BroadCastType
	{
		Status,
		StatusTemp
	}
}
