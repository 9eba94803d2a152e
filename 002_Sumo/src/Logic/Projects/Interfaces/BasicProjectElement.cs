/*
 * Project part that writes itself as XML text and restores itself from an XmlNode.
 */
using System.Xml;

using CodersLab.Windows.Controls;

namespace Sumo.Logic.Projects.Interfaces
{
    using Sumo.Support.DataManipulation;

    interface BasicProjectElement
    {
        void ObjectXML(IStringBuilder sbuilder, string tab);
        void FromXML(XmlNode node);
    }
}
