/*
 * Singly linked list of PointD values that grows only by appending at the tail. It keeps running
 * minimum and maximum X and Y, and a flag that stays true while X never decreases. start and end
 * are the head and tail. tagfast is a cursor that TimeLine uses to resume painting. An empty list
 * reports its minimums as +infinity and its maximums as -infinity.
 */
using System;

namespace Sumo.GUI.Charts.Timecharts.CustomCharts
{
    /// <summary>
    /// List of PointD vectors with quick access to its mins and maxs
    /// </summary>
    internal class PointDListNode
    {
        public PointD value;
        /// <summary>
        /// next is volatile so that a reader walking the list sees the link once Add sets it.
        /// </summary>
        public volatile PointDListNode next;
    }
    internal class PointDList
    {
        public PointDListNode start;
        public PointDListNode tagfast;
        public PointDListNode end;

        private int _count;
        /// <summary>
        /// The extremes start at opposite infinities so that the first Add sets all four.
        /// </summary>
        double _yMax = Double.NegativeInfinity;
        double _xMax = Double.NegativeInfinity;

        double _yMin = Double.PositiveInfinity;
        double _xMin = Double.PositiveInfinity;

        public bool MonotonGrowing { get; set; }

        public PointDList()
        {
            MonotonGrowing = true;
        }

        public int Count
        {
            get
            {
                return _count;
            }
        }

        public double YMax
        {
            get
            {
                return _yMax;
            }
        }

        public double XMax
        {
            get
            {
                return _xMax;
            }
        }

        public double YMin
        {
            get
            {
                return _yMin;
            }
        }

        public double XMin
        {
            get
            {
                return _xMin;
            }
        }

        public void Clear()
        {
            start = null;
            end = null;
            _count = 0;

            _xMax = Double.NegativeInfinity;
            _yMax = Double.NegativeInfinity;
            _yMin = Double.PositiveInfinity;
            _xMin = Double.PositiveInfinity;

            MonotonGrowing = true;
        }

        public void Add(PointD p)
        {
            PointDListNode pdln = new PointDListNode();
            pdln.value.X = p.X;
            pdln.value.Y = p.Y;
            if (p.Y > _yMax) _yMax = p.Y;
            if (p.X > _xMax) _xMax = p.X;
            if (p.Y < _yMin) _yMin = p.Y;
            if (p.X < _xMin) _xMin = p.X;
            // Only a strictly smaller X clears the flag; an equal X keeps it true. Only Clear sets
            // it back to true.
            if (end != null && end.value.X > p.X)
                MonotonGrowing = false;
            // The node is filled in before it is linked, so it is complete as soon as it becomes
            // reachable from start.
            if (start == null)
                start = pdln;
            else
                end.next = pdln;
            end = pdln;
            _count++;
        }
    }
}
