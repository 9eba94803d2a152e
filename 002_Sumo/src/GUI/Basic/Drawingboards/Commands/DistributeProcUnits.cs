/*
 * Builds an undoable command that spreads selected process units evenly along one axis. The
 * constructor does all the work up front: it sorts the units by position, keeps the first and last
 * units in place, and records both the old and the new top-left corners. Execute and redo apply
 * the new corners, and undo restores the old ones by list index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sumo.Logic.Plants;
using System.Drawing;
using Sumo.Support.Conversion;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.Projects;

namespace Sumo.GUI.Basic.Drawingboards.Commands
{
    class DistributeProcUnits : ProjectModifyingCommand
    {
        #region ProcUnit comparer
        /// <summary>
        /// Orders units by the left edge when horizontal, otherwise by the top edge, so the first
        /// and last units stay as the outer bounds.
        /// </summary>
        class PosComparer : IComparer<ProcUnit>
        {
            bool _horizontal;
            public PosComparer(bool horizontal)
            {
                _horizontal = horizontal;
            }
            public int Compare(ProcUnit x, ProcUnit y)
            {
                if(_horizontal)
                    return x.TopLeftLocation.X.CompareTo(y.TopLeftLocation.X);
                return x.TopLeftLocation.Y.CompareTo(y.TopLeftLocation.Y);
            }
        }
        #endregion

        private bool _horizontal;

        private List<ProcUnit> _selected = new List<ProcUnit>();
        private List<PointF> _old = new List<PointF>();
        private List<PointF> _new = new List<PointF>();

        public DistributeProcUnits(BasicProject project, IEnumerable<ProcUnit> selected, bool horizontal)
            : base (project)
        {
            _horizontal = horizontal;
            _selected.AddRange(selected);
            _selected.Sort(new PosComparer(_horizontal));

            float start, end, space, x;
            if (_horizontal)
            {
                start   = _selected.First().TopLeftLocation.X;
                end     = _selected.Last().TopLeftLocation.X + _selected.Last().Width;
            }
            else
            {
                start   = _selected.First().TopLeftLocation.Y;
                end     = _selected.Last().TopLeftLocation.Y + _selected.Last().Height;
            }
            // The span runs from the first unit's leading edge to the last unit's trailing edge;
            // the units' own widths or heights are then subtracted to leave the total free gap.
            space = end - start;
            foreach (ProcUnit p in _selected)
            {
                if (_horizontal)
                    space -= p.Width;
                else
                    space -= p.Height;
            }
            // The free gap is split into Count - 1 equal spaces; e.g. X 0 (width 10), 30 (width
            // 10) and 100 (width 20) give span 120, gap 80, space 40, and new X values 0, 50 and
            // 100.
            x = start; space /= _selected.Count - 1;
            foreach (ProcUnit p in _selected)
            {
                // Old and new positions are stored at the same index as the sorted units, which
                // the execute, undo and redo loops rely on.
                _old.Add(p.TopLeftLocation);
                if (_horizontal)
                {
                    _new.Add(new PointF(x, p.TopLeftLocation.Y));
                    x += p.Width + space;
                }
                else
                {
                    _new.Add(new PointF(p.TopLeftLocation.X, x));
                    x += p.Height + space;
                }
            }
        }

        protected override void doExecute()
        {
            for(int i = 0; i < _selected.Count; i++)
                _selected[i].TopLeftLocation = _new[i];
        }

        protected override void doUndo()
        {
            for (int i = 0; i < _selected.Count; i++)
                _selected[i].TopLeftLocation = _old[i];
        }

        protected override void doRedo()
        {
            for (int i = 0; i < _selected.Count; i++)
                _selected[i].TopLeftLocation = _new[i];
        }

        /// <summary>
        /// The undo text is chosen by direction from the two translation keys.
        /// </summary>
        public override string Message()
        {
            return LanguageSupport.Instance().Translate(
                _horizontal
                    ? "@TR_GUI_UNDO_DISTRIBUTEUNITS_HORIZONTAL"
                    : "@TR_GUI_UNDO_DISTRIBUTEUNITS_VERTICAL");
        }
    }
}
