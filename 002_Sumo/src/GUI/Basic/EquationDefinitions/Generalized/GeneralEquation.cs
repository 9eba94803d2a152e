/*
 * Contract for marks attached to an equation unit or port: each mark can paint itself, clone onto
 * another element, detach, and react when elements are added to the equation by appending
 * commands.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
    interface IEqMark
    {
        string Name { get; }
        EqUnitOrPort AttachedTo { get; }

        /// <summary>
        /// Reports for the given element whether this mark is marked, enabled, disabled or hidden.
        /// </summary>
        Markable_e Markable(EqUnitOrPort element);

        void Paint(Graphics gr, RectangleF rec);
        IEqMark CloneToAttached( EqUnitOrPort element );
        void Detach();

        // listener to allow Marks to effect the parents
        void UnitOrPortAddedToEq(EqUnitOrPort element, List<SumoExport.ICommand> lst);
        IEqMark Prototype { get; }
    }

    enum Markable_e
    {
        Marked, Enabled, Disabled, Hidden
    }
}
