/*
 * Contract for a node in an equation tree. Each node links to a parent and an owning equation,
 * takes string parameters, and produces its code, size and measurement unit. It also paints
 * itself, handles drops and click lookups, and saves itself to XML and loads itself back. Methods
 * that change the tree return nothing; instead they append their changes as commands to a list the
 * caller passes in, so the caller decides what to do with them.
 */
using System.Collections.Generic;
using System.Drawing;

using System.Xml;
using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
    interface IEqElement
    {
        // for parsing position 
        string Name { get; }
        IEqElement Parent { get; set; }
        GeneralEquation Tab { get; }

        int GetParameterCount();
        void SetParameters(params string[] args);

        string GetElementCode( List<string> ignoreMarks );
        SizeF GetElementSize( );

        // call this to remove any closures
        void RemoveDependents(object o, List<Sumo.SumoExport.ICommand> lst);
        bool IsDependent(object o);

        void Paint(Graphics gr, float left, float cy);

        // "Drag & Drop"; drops only
        void RegisterDropAreas( GeneralEquation equation );
        bool WillAcceptDrop(object o);
        void DropReset();

        void ObjectDropped(object o, List<SumoExport.ICommand> lst);
        string GetMeasurementUnit();
        bool IsWorking();
        
        // for click handling
        IEqElement GetLeafElementAtPosition(int x, int y);

        // for saving
        void ObjectXml(Sumo.Support.DataManipulation.IStringBuilder sbuilder, string tab);
        void FromXml(XmlNode node, GeneralEquation tab);
    }
}
