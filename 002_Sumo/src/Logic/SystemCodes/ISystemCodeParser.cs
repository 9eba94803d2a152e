/*
 * Builds an ISystemCode from the file at the given path.
 */
using System.Security.Cryptography;

namespace Sumo.Logic.SystemCodes
{
    using Sumo.Logic.Projects.Interfaces;
    using Sumo.Support.Conversion;
    using Sumo.Support.DataManipulation;
    using Sumo.Support.Initialization;
    using Sumo.Support.Logging;

    interface ISystemCodeParser
    {
        ISystemCode Parse(string filePath);
    }
}
