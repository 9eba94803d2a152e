/*
 * Abstract user control that serves as the base for tabs showing one equation's numbers within a
 * BasicProject. Subclasses supply the title, the name, XML saving and loading, plant-wide code
 * generation, a parameter tree entry and a list of dynamic parameters. StartUpdate and StopUpdate
 * send WM_SETREDRAW straight to the default window procedure to pause and resume painting, so
 * callers should pair them around bulk changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects.Interfaces;
using Sumo.Logic.Projects.V1;
using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Basic.EquationDefinitions
{
    /// <summary>
    /// A basic tab for showing equation specific numbers.
    /// </summary>
    internal abstract class EquationTab
       : UserControl, BasicProjectElement
    {
        protected BasicProject _project;

        public abstract string Title { get; set; }
        public abstract string SumoName { get; set; }

        /// <summary>
        /// Windows message that switches drawing off when wParam is zero and back on when it is
        /// nonzero.
        /// </summary>
        private const int WM_SETREDRAW = 0x000B;

        public EquationTab(BasicProject project)
        {
            DoubleBuffered = true;
            _project = project;
        }

        public virtual void StartUpdate()
        {
            // wParam zero turns painting off. Reading Handle creates the window handle if it does
            // not exist yet.
            Message msgSuspendUpdate = Message.Create(Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);

            NativeWindow window = NativeWindow.FromHandle(Handle);
            window.DefWndProc(ref msgSuspendUpdate);
        }

        public virtual void StopUpdate()
        {
            // A nonzero wParam turns painting back on.
            System.IntPtr wparam = new IntPtr(1);
            Message msgResumeUpdate = Message.Create(Handle, WM_SETREDRAW, wparam, IntPtr.Zero);

            NativeWindow window = NativeWindow.FromHandle(Handle);
            window.DefWndProc(ref msgResumeUpdate);

            // Nothing drawn while redraw was off is shown until the control is invalidated, so a
            // repaint is forced here.
            Invalidate();
        }

        public abstract void Init();
        public abstract void ObjectXML(IStringBuilder sbuilder, string tab);
        public abstract void FromXML(XmlNode node);
        public abstract void CreatePlantWideCode(List<ProcessCodeReader.SumoCode> param, List<ProcessCodeReader.SumoCode> code);
        public abstract void OnSuccessfulModelLoad(Sumo.Engine.ProtoEngine engine);
        public abstract void AddToTree(DisplayParameterTree dpt);
        public abstract List<Parameter> DynamicParameters { get; }
    }
}
