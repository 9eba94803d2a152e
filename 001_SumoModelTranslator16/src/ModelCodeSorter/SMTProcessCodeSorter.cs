/*
 * Defines the nodes of a directed graph over model code items, and the placeholder code item used
 * for named functions. Each ModelCodeSorter wraps one ISortableModelCode and keeps its predecessor
 * (Inp) and successor (Out) lists. It also keeps a separate counter of unresolved incoming edges,
 * which IncIn raises, DecIn lowers and Ready tests for zero. Reset zeroes the counter, clears both
 * lists and Finished, so a node can be rewired for another pass. Node equality and hashing follow
 * the identity of the wrapped code object. The string constructors wrap a ModelCodeSorterFunction
 * and mark the node as not to be sorted.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;
using SumoModelTranslator16;
using SumoModelTranslator16.Interfaces;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;

namespace ModelCodeSorter
{
    /// <summary>
    /// The node objects of the model code DAG.
    /// </summary>
    [ComVisible(false)]
    public class ModelCodeSorter : IEquatable<ModelCodeSorter>, IEqualityComparer<ModelCodeSorter>
    {
        /// <summary>
        /// Predecessor and successor nodes; adding to these lists does not touch _in, so the edge
        /// counter is kept in step only through IncIn and DecIn.
        /// </summary>
        List<ModelCodeSorter> _inp = new List<ModelCodeSorter>();
        List<ModelCodeSorter> _out = new List<ModelCodeSorter>();
        /// <summary>
        /// Count of incoming edges not yet resolved; DecIn refuses to take it below zero.
        /// </summary>
        int _in = 0;

        bool _needsort = true;      // whether this equation is to be sorted

        bool _finished = false;

        string _key = "";

        ISortableModelCode _code;       // the actual piece of code for this node of the DAG

        public ISortableModelCode Code
        {
            get { return _code; }
        }

        public int Tag;					//Used to tag a node (for instance, it's initiliation order)

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public bool NeedSort
        {
            get { return _needsort; }
            set { _needsort = value; }
        }

        /// <summary>
        /// Clears graph state but keeps Code, Key, NeedSort and Tag, so the same nodes can be
        /// reused for a fresh sort.
        /// </summary>
        public void Reset()
        {
            _in = 0;
            Finished = false;
            _inp.Clear();
            _out.Clear();
        }

        public void IncIn()
        {
            _in += 1;
        }

        public void DecIn()
        {
            // Guards against more decrements than IncIn calls, e.g. when an edge is resolved
            // twice; the message names the node's code.
            if (_in <= 0)
                throw new Exception(_code.ToString() + " incoming edge below zero");

            _in -= 1;
        }

        public int GetIn()
        {
            return _in;
        }

        /// <summary>
        /// Are the prerequired equations evaluated?
        /// </summary>
        /// <returns> True if no indicident edges left </returns>
        public bool Ready()
        {
            return (_in == 0);
        }

        public ModelCodeSorter()
        {
        }

        public ModelCodeSorter(ISortableModelCode code, string key)
        {
            _code = code;
            _key = key;
        }

        public ModelCodeSorter(ISortableModelCode code, string key, bool needsort)
        {
            _code = code;
            _key = key;
            _needsort = needsort;
        }

        /// <summary>
        /// Function nodes carry nothing to order: the wrapped ModelCodeSorterFunction reports no
        /// left- or right-hand identifiers, so NeedSort is false and the name doubles as Key.
        /// </summary>
        public ModelCodeSorter(string function)
        {
            _code = new ModelCodeSorterFunction(function);
            _key = function;
            _needsort = false;
        }

        public ModelCodeSorter(string something, CodeLocation cl)
        {
            ModelCodeSorterFunction mcs = new ModelCodeSorterFunction(something);
            mcs.SetCodeLocation(cl);

            _code = mcs;
            _key = something;
            _needsort = false;
        }

        /// <summary>
        /// Like the location constructor, plus a loop breaker node whose code's left-hand
        /// identifiers GetLoopBreakers later returns.
        /// </summary>
        public ModelCodeSorter(string function, CodeLocation cl, ModelCodeSorter loopbreaker)
        {
            ModelCodeSorterFunction mcs = new ModelCodeSorterFunction(function);
            mcs.SetCodeLocation(cl);

            _code = mcs;
            _key = function;
            _needsort = false;

            mcs.LoopBreaker = loopbreaker;
        }

        public bool Finished
        {
            get { return _finished; }
            set { _finished = value; }
        }

        public List<ModelCodeSorter> Out
        {
            get { return _out; }
        }

        public List<ModelCodeSorter> Inp
        {
            get { return _inp; }
        }

        public bool Equals(ModelCodeSorter other)
        {
            if (other == null)
                return false;

            // Exact type match comes first, so a derived-type instance never equals a base
            // instance even when both wrap the same code object; otherwise identity of the wrapped
            // code decides, not Key.
            if (GetType() != other.GetType())
                return false;
            else
                return ReferenceEquals(_code, other._code);
        }

        public bool Equals(ModelCodeSorter x, ModelCodeSorter y)
        {
            // Unlike Equals(other), this skips the type check, and any null argument, including
            // two nulls, yields false.
            if (x == null || y == null)
                return false;

            return ReferenceEquals(x._code, y._code);
        }

        public int GetHashCode(ModelCodeSorter obj)
        {
            // Hashes the wrapped code object, in line with the reference comparison above; a node
            // without code hashes to 0.
            return obj._code == null ? 0 : obj._code.GetHashCode();
        }
    }

    /// <summary>
    /// Represnts the function of a model code node.
    /// </summary>
    [ComVisible(false)]
    public class ModelCodeSorterFunction : ISortableModelCode
    {
        /// <summary>
        /// Holds the single identifier built from the function name; ToString reads its scalar C++
        /// symbol.
        /// </summary>
        readonly List<TypedIdentifier> _lhs = new List<TypedIdentifier>();
        static readonly List<Identifier> _empty = new List<Identifier>();
        /// <summary>
        /// Starts at the shared default location; static fields are initialised before any instance
        /// exists, so the static declared below is already set here.
        /// </summary>
        CodeLocation _codeloc = _scodeloc;
        static readonly CodeLocation _scodeloc = new CodeLocation("#Functions", "0");

        public IList<TypedIdentifier> GetLHSIdentifiers()
        {
            // Returns a new empty list on each call, so a function node reports no assigned
            // identifiers to the sorter.
            return new List<TypedIdentifier>();
        }

        public IList<Identifier> GetRHSIdentifiers()
        {
            // One shared empty list for every instance, since function nodes have no inputs.
            return _empty;
        }

        public CodeLocation GetCodeLocation()
        {
            return _codeloc;
        }

        public CodeLocation CodeLocation
        {
            get { return _codeloc; }
            set { _codeloc = value; }
        }

        public ModelCodeSorterFunction(string name)
        {
            _lhs.Add(new TypedIdentifier(name, new List<string>(), null, VariableType.Algebraic, string.Empty));
        }

        public void SetCodeLocation(CodeLocation cl)
        {
            _codeloc = cl;
        }

        public void ToCPPString(ref StringBuilder strBuilder)
        {
            // ToString ends in a newline; trimming it lets the statement close on one line, e.g. a
            // symbol f is written as f; followed by a single newline.
            strBuilder.Append(ToString().Trim(new Char[] { '\n' }));
            strBuilder.Append(";\n");
        }

        public override string ToString()
        {
            return _lhs[0].ScalarCPPSymbol + "\n";
        }

        public void NormalizeCode()
        {
        }

        public bool IsExtendable
        {
            get { return false; }
        }

        public bool IsCodeNestingExpression
        {
            get { return false; }
        }

        public ModelCodeSorter LoopBreaker   // used for temporary solution of algebraic loops difficult to solve
        // used for nested ifthenelse (to save a previous else-branch assignment)
        {
            get;
            set;
        }

        public bool CanBeLoopbreaker
        {
            get { return false; }
        }

        public IList<TypedIdentifier> GetLoopBreakers()
        {
            // With no loop breaker this returns null rather than an empty list; otherwise the
            // breaker node's own code supplies the identifiers, which is an empty list when that
            // code is itself a ModelCodeSorterFunction.
            if (LoopBreaker == null)
                return null;

            return LoopBreaker.Code.GetLHSIdentifiers();
        }

        public void ReplaceRightHandSideEquationVariable(string from, string to)
        {
            // Function nodes have no right-hand side; this member always throws
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }}
