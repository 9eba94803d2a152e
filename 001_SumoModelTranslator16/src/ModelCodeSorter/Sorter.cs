/*
 * Orders model equations so that each one is computed after the values it reads, and moves
 * algebraic loops into sections of their own. ModelCodeSort walks every configured block type and
 * section of the container and builds a graph keyed by left-hand-side symbol. That graph holds the
 * section's equations, the function and parameter names, and the equations of known blocks.
 * Connect wires the input edges, and SortBlockRec then runs an in-degree ordering that calls
 * SelectLoopBreaker whenever no node is ready. Nested code blocks are sorted by SortInnerGraph at
 * the moment they are emitted. FillResults writes nodes back into the container, grouped by their
 * assigned CodeLocation, and the returned map describes each loop section with its parent and
 * child links.
 */
using System;
using System.Collections.Generic;
using Utl;
using System.Linq;
using System.Runtime.InteropServices;
using SumoModelTranslator16;
using SumoModelTranslator16.Interfaces;
using SumoModelTranslator16.Utilities;

namespace ModelCodeSorter
{
    /// <summary>
    /// Per-run state: InitSorter rebuilds _funcsort and _loopsections on each ModelCodeSort call,
    /// while _loopsection and _missingLhsCounter keep counting across calls on the same instance.
    /// </summary>
    [ComVisible(false)]
    public class Sorter
    {
        /// <summary>
        /// Number used to name the next unnamed loop section; SortBlockRec increments it each time
        /// it starts a loop body, so the first loop this instance finds is named "1".
        /// </summary>
        private int _loopsection = 1;
        /// <summary>
        /// Suffix for the placeholder LHS symbols "#0", "#1" and so on, given to equations that
        /// assign nothing.
        /// </summary>
        private int _missingLhsCounter = 0;
        /// <summary>
        /// Nodes for function, C++ function and system parameter names; they are added to every
        /// section graph so that right-hand-side references to them resolve.
        /// </summary>
        private Dictionary<string, ModelCodeSorter> _funcsort = new Dictionary<string,ModelCodeSorter>();
        /// <summary>
        /// Loop sections keyed by section name; ModelCodeSort returns this instance.
        /// </summary>
        private Dictionary<string, LoopSection> _loopsections = new Dictionary<string, LoopSection>();

        /// <summary>
        /// Container being sorted; set by ModelCodeSort and used by SortInnerGraph and for loop
        /// configuration lookups.
        /// </summary>
        ModelCodeContainer modelCode;

        /// <summary>
        /// Sorts the children of a nested code block; NextStep calls it when the block itself is
        /// placed.
        /// </summary>
        private void SortInnerGraph(ModelCodeBlock mcb)
        {
            SorterSettings.Log("Sorting inner block: " + mcb.ToString() + " (" + mcb.SortingMode.ToString() + ")", 2);

            if (mcb.SortingMode == SortingMode.NoSort)
                return;

            // LHS symbols of the whole block; in an if block each branch must assign exactly this
            // set.
            HashSet<string> ifprops = new HashSet<string>();
            HashSet<string> current_ifprops = new HashSet<string>();
            IList<TypedIdentifier> lhs = mcb.GetLHSIdentifiers();

            foreach (Identifier lhsId in lhs)
                ifprops.Add(lhsId.ScalarCPPSymbol);

            // If-style block: branches are not reordered against each other, only the children
            // inside each branch are sorted.
            if (mcb.SortingMode == SortingMode.SortOnlyChildren)
            {
                SorterSettings.Log("If block found.", 1);
                //Check inner if blocks
                foreach (ModelCodeBlock mc in mcb.ModelCodes)
                {
                    if (ExcelParser.IsXmlGenerationCanceled)
                        return;

                    if (mc.GetLHSIdentifiers().Count() != ifprops.Count)
                        throw new ModelCodeSorterError("Every case should have the same lefthandside in an if block (count mismatch)", "@ERROR_SORTER_IFBLOCK_COUNT", ExceptionSource.ProcessCode) { Data = { [ExDataKey.Code] = mc.ToString() } };

                    current_ifprops.Clear();

                    foreach (Identifier lhsId in mc.GetLHSIdentifiers())
                        current_ifprops.Add(lhsId.ScalarCPPSymbol);

                    // Example: the block assigns {a,b}; a branch assigning only {a} fails the
                    // count check, and a branch assigning {a,c} passes the count but fails this
                    // intersection check.
                    if (current_ifprops.Intersect(ifprops).Count() != ifprops.Count)
                        throw new ModelCodeSorterError("Every case should have the same lefthandside in an if block", "@ERROR_SORTER_IFBLOCK", ExceptionSource.ProcessCode) { Data = { [ExDataKey.Code] = mc.ToString() } };

                    SortInnerGraph(mc);
                }
            }
            else if (mcb.SortingMode == SortingMode.Sort)
            {
                // Shared node for values read from outside the block; its NeedSort is false, so
                // Connect resolves those symbols without adding edges and no child waits on them.
                ModelCodeSorter loopstarter = new ModelCodeSorter();
                loopstarter.NeedSort = false;
                Dictionary<string, ModelCodeSorter> graph = new Dictionary<string, ModelCodeSorter>();//Graph[lhsidentifier]
                Dictionary<string, ModelCodeSorter> lgraph = new Dictionary<string, ModelCodeSorter>();//LGraph[lower(lhsidentifier)]
                List<ModelCodeSorter> inblock = new List<ModelCodeSorter>();//Elements To Sort
                //Simulate inputs for this block
                bool inputFound = true;
                // Each RHS symbol of the block that the block does not assign itself is mapped to
                // loopstarter, so Connect does not reject it as unknown.
                foreach (Identifier id in mcb.GetRHSIdentifiers())
                {
                    inputFound = true;

                    foreach (TypedIdentifier lhs_id in lhs)
                    {
                        if (lhs_id.ScalarCPPSymbol == id.ScalarCPPSymbol)
                        {
                            inputFound = false;
                            break;
                        }
                    }

                    if (inputFound)
                    {
                        graph[id.ScalarCPPSymbol] = loopstarter;
                        lgraph[id.ScalarCPPSymbol.ToLower()] = loopstarter;
                    }
                }
                AddEquationsToGraph(mcb.ModelCodes, graph, lgraph, inblock);
                Connect(graph);
                List<ModelCodeSorter> sorted = new List<ModelCodeSorter>();
                // Children start in the location of the first child; those still there after
                // sorting go back into the block in sorted order, while equations moved into loop
                // sections go to the container through FillResults.
                CodeLocation blockloc = inblock[0].Code.CodeLocation;
                SortBlockRec(inblock, sorted, null, blockloc);
                mcb.ModelCodes.Clear();

                foreach (ModelCodeSorter mcs in sorted)
                    if (Equals(mcs.Code.CodeLocation, blockloc))
                        mcb.ModelCodes.Add(mcs.Code);

                FillResults(modelCode, sorted.Where(mcs => !Equals(mcs.Code.CodeLocation, blockloc)).ToList());
            }
        }

        private void AddEquationsToGraph(IEnumerable<ISortableModelCode> equations, IDictionary<string, ModelCodeSorter> graph, IDictionary<string, ModelCodeSorter> lgraph, ICollection<ModelCodeSorter> inblock)
        {
            foreach (ISortableModelCode mc in equations)
            {
                if (MemoryGarbage(mc))
                    throw new ModelCodeSorterError("Memory garbage in a block that needs to be sorted: " + mc.ToString(), "@ERROR_SORTER_MEMORYGARBAGE", ExceptionSource.ProcessCode) { Data = { [ExDataKey.Code] = mc.ToString() } };

                IList<TypedIdentifier> lhsids = mc.GetLHSIdentifiers().ToList();
                if (!lhsids.Any())
                {
                    // An equation with no LHS still needs a graph key; the counter keeps each
                    // placeholder unique for the life of the sorter.
                    lhsids.Add(new TypedIdentifier("#" + _missingLhsCounter++, null, null, VariableType.Algebraic, ""));
                    SorterSettings.Log($"Missing LHS identifier in code block: {mc.ToString()}, code location: {mc.CodeLocation.CodeBlockName}");
                }
                // One node per equation, named by its first LHS and registered under every LHS it
                // assigns.
                ModelCodeSorter mcs = new ModelCodeSorter(mc, lhsids.First().ScalarCPPSymbol);

                foreach (TypedIdentifier id in lhsids)
                {
                    if (graph.ContainsKey(id.ScalarCPPSymbol))
                        throw new ModelCodeSorterError("Two equations with the same lefthandside in the same block", "@ERROR_SORTER_SAMELEFT", ExceptionSource.ProcessCode) { Data = { [ExDataKey.Symbol] = id.ScalarCPPSymbol, [ExDataKey.Code] = mc.ToString(), [ExDataKey.CodeAlternative] = graph[id.ScalarCPPSymbol].Code.ToString() } };

                    string typoid = id.ScalarCPPSymbol.ToLower();
                    // Symbols that differ only in case are rejected too, for example x and X in
                    // the same section.
                    if (lgraph.ContainsKey(typoid))
                        throw new ModelCodeSorterError("Two equations with the same lefthandside in the same block (typo)", "@ERROR_SORTER_SAMELEFT_TYPO", ExceptionSource.ProcessCode) { Data = { [ExDataKey.Symbol] = id.ScalarCPPSymbol, [ExDataKey.Code] = mc.ToString(), [ExDataKey.CodeAlternative] = lgraph[typoid].Code.ToString() } };

                    graph.Add(id.ScalarCPPSymbol, mcs);
                    lgraph.Add(typoid, mcs);
                    // An equation with several LHS symbols is added once per symbol; the Finished
                    // flag in NextStep keeps it from being emitted twice, and CleanUpFinished
                    // drops the extra entries.
                    inblock.Add(mcs);
                }
            }
        }
        /// <summary>
        /// Adds the _funcsort nodes to a section graph; a function name that the section also
        /// assigns, exactly or ignoring case, is an error.
        /// </summary>
        private void AddFunctionsToGraph(Dictionary<string, ModelCodeSorter> graph, Dictionary<string, ModelCodeSorter> lgraph)
        {
            foreach (var keypair in _funcsort)
            {
                string typoid = keypair.Key.ToLower();

                if (graph.ContainsKey(keypair.Key))
                    throw new ModelCodeSorterError("Function name used as a variable", "@ERROR_SORTER_FUNCTIONASVARIABLE", ExceptionSource.ProcessCode) { Data = { [ExDataKey.Symbol] = keypair.Key } };
                if (lgraph.ContainsKey(typoid))
                    throw new ModelCodeSorterError("Function name used as a variable", "@ERROR_SORTER_FUNCTIONASVARIABLE_TYPO", ExceptionSource.ProcessCode) { Data = { [ExDataKey.Symbol] = keypair.Key } };

                graph.Add(keypair.Key, keypair.Value);
                lgraph.Add(typoid, keypair.Value);
            }
        }
        /// <summary>
        /// For each node that needs sorting, each RHS symbol must be a key in the graph; an edge
        /// from its producer is added only when the producer also needs sorting and the symbol is
        /// not one of the node's own LHS symbols.
        /// </summary>
        private void Connect(Dictionary<string, ModelCodeSorter> graph)
        {
            // Function and known-block nodes are shared between section graphs, so every node is
            // reset before new edges are added.
            foreach (ModelCodeSorter mcs in graph.Values)
                mcs.Reset();

            foreach (ModelCodeSorter mcs in graph.Values)//for each node
            {
                if (mcs.NeedSort)
                {
                    IList<Identifier> rhsids = mcs.Code.GetRHSIdentifiers();
                    IList<TypedIdentifier> lhsids = mcs.Code.GetLHSIdentifiers();

                    foreach (Identifier rhsid in rhsids)//foreach inputs
                    {
                        if (ExcelParser.IsXmlGenerationCanceled)
                            return;

                        if (!graph.ContainsKey(rhsid.ScalarCPPSymbol))//variable should be an lhs of a node
                            throw new ModelCodeSorterError($"Variable not found: {rhsid.ScalarCPPSymbol} in model equation: {mcs.Code.ToString()}", "@ERROR_SORTER_VARIABLENOTFOUND", ExceptionSource.ProcessCode) { Data = { [ExDataKey.Symbol] = rhsid.ScalarCPPSymbol, [ExDataKey.Code] = mcs.Code.ToString() } };

                        // A self-reference such as x = x + 1 adds no edge, so the node does not
                        // wait on itself.
                        if (lhsids.FirstOrDefault(lhsId => lhsId.ScalarCPPSymbol == rhsid.ScalarCPPSymbol) == null)
                        {
                            ModelCodeSorter input = graph[rhsid.ScalarCPPSymbol];

                            // Producers with NeedSort false add no in-degree, so reading them
                            // never delays a node.
                            if (input.NeedSort)
                            {
                                input.Out.Add(mcs);//virtual output connection
                                mcs.Inp.Add(input);//virtual input connection
                                mcs.IncIn();//increase in degree of node
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// One pass over inblock: each ready, unfinished node is marked finished and, when it needs
        /// sorting, is placed at codeloc and appended to result, after which the input counts of
        /// its outputs are lowered. Returns the nodes not taken, or null once the breaker of the
        /// current loop is ready, meaning the loop body is complete.
        /// </summary>
        private List<ModelCodeSorter> NextStep(List<ModelCodeSorter> inblock, List<ModelCodeSorter> result, ModelCodeSorter breaker, CodeLocation codeloc)
        {
            if (breaker != null && breaker.Ready())
                return null;

            List<ModelCodeSorter> remain = new List<ModelCodeSorter>();

            for (int i = 0; i < inblock.Count; i++)
            {
                ModelCodeSorter mcs = inblock[i];

                // Outputs are decremented during the pass, so a node later in the list can become
                // ready and be taken in the same pass.
                if (mcs.Ready() && !mcs.Finished)
                {
                    mcs.Finished = true;

                    if (mcs.NeedSort)
                    {
                        mcs.Code.CodeLocation = codeloc;
                        result.Add(mcs);

                        // A nested block is sorted as soon as it is placed.
                        if (mcs.Code is ModelCodeBlock)
                            SortInnerGraph((ModelCodeBlock)mcs.Code);

                        foreach (ModelCodeSorter output in mcs.Out)
                            output.DecIn();
                    }
                }
                else
                    remain.Add(mcs);
            }

            return remain;
        }
        /// <summary>
        /// Removes finished nodes, such as loop breakers and nodes that a nested loop's recursion
        /// already placed.
        /// </summary>
        private static List<ModelCodeSorter> CleanUpFinished(IEnumerable<ModelCodeSorter> tocleanup)
        {
            return tocleanup.Where(mcs => !mcs.Finished).ToList();
        }
        /// <summary>
        /// Sorts inblock into result. When breaker is set, this call sorts the body of one
        /// algebraic loop; it ends when the breaker becomes ready, and the breaker is then appended
        /// last.
        /// </summary>
        private void SortBlockRec(List<ModelCodeSorter> inblock, List<ModelCodeSorter> result, ModelCodeSorter breaker, CodeLocation codeloc)
        {
            if (codeloc == null)
                codeloc = breaker == null ? inblock[0].Code.CodeLocation : new CodeLocation("AlgebraicLoop", _loopsection.ToString());

            if (breaker != null)
                _loopsection++;

            List<ModelCodeSorter> remained = NextStep(inblock, result, breaker, codeloc);
            // Number of nodes taken by the pass, or -1 once the breaker is ready; for example, 5
            // nodes with 3 left gives 2, and 0 means no progress.
            int remaincount = remained == null ? -1 : inblock.Count - remained.Count;
            inblock = remained;

            while (remaincount != -1)
            {
                if (ExcelParser.IsXmlGenerationCanceled)
                    return;

                if (remaincount == 0)//if there are no nodes with fin == 0 then it must be an algebraic loop or an algebraic loop which have some depending sub-algebraic loop
                {
                    // Nodes finished in earlier passes or inside a nested loop are still in the
                    // list and must not be picked as breakers again.
                    inblock = CleanUpFinished(inblock);

                    if (inblock.Count == 0)
                        break;//probably: an algebraic loop which have a depending sub-algebraic loop: we don't have to do anything here, at least not now

                    Tuple<ModelCodeSorter, List<ModelCodeSorter>> p = SelectLoopBreaker(inblock);//select an element which is in the algebraic loop, this is a breaker: Item1 is the breaker, Item2 is its Dependencies list

                    ModelCodeSorter loopbreaker = p.Item1;
                    List<ModelCodeSorter> subinblock = p.Item2;

                    loopbreaker.Finished = true;//break the input so this can be finished (also: it needs to be at its right place in execution)
                    loopbreaker.Out.ForEach(mcs => mcs.DecIn());//this node is already finished (break the loop) so decrease the input count of the connected nodes which are waiting to the loop results

                    // The loop configuration for the breaker's code may supply a section name,
                    // which is used only when no loop section with that name exists yet.
                    SumoModelTranslator16.Utilities.AlgebraicLoopConfiguration.ConfigurationData config = modelCode.GetLoopConfig(loopbreaker.Code);

                    string subname = _loopsection.ToString();

                    if (!string.IsNullOrEmpty(config.SectionName) && !_loopsections.ContainsKey(config.SectionName))
                    {
                        subname = config.SectionName;
                    }

                    // The call node is emitted at the current position in the enclosing section;
                    // its name ends in _ode() only when the enclosing section is not itself an
                    // algebraic loop.
                    ModelCodeSorter sub = new ModelCodeSorter(codeloc.CodeBlockName == "AlgebraicLoop" ? "call_AlgebraicLoop_" + subname + "()" : "call_AlgebraicLoop_" + subname + "_ode()", codeloc, loopbreaker);
                    sub.NeedSort = true;
                    result.Add(sub);//store this node because it is a loop node, we need to call the loop functions in order to get the current value

                    _loopsections[subname] = new LoopSection();
                    _loopsections[subname].Init(config);
                    _loopsections[subname].LoopID = subname;

                    _loopsections[subname].LoopBreaker = loopbreaker.Code;

                    // Nested loop: link it to its parent, and add it to AllInheritantLoops of the
                    // parent and every ancestor; for example, loop 3 inside loop 2 inside loop 1
                    // is added to both 2 and 1.
                    if (codeloc.CodeBlockName == "AlgebraicLoop")
                    {
                        _loopsections[subname].ParentLoop = _loopsections[codeloc.Section];
                        _loopsections[codeloc.Section].ChildLoops.Add(_loopsections[subname]);

                        LoopSection currentSection = _loopsections[codeloc.Section];
                        while (currentSection != null)
                        {
                            currentSection.AllInheritantLoops.Add(_loopsections[subname]);
                            currentSection = currentSection.ParentLoop;
                        }
                    }
                    else
                    {
                        _loopsections[subname].ParentLoop = null; //explicitly specifying ode loop's parent as null, because they are not nested
                    }

                    // The body is only the breaker's dependency set, sorted with the breaker as
                    // its end condition; its nodes are appended to the same result list after the
                    // call node.
                    SortBlockRec(subinblock, result, loopbreaker, new CodeLocation("AlgebraicLoop", subname));//result contains results sorted recursively
                }

                //repeat the above procedure until all nodes are done
                remained = NextStep(inblock, result, breaker, codeloc);//remained contains only unfinished elements right after first loop
                remaincount = remained == null ? -1 : inblock.Count - remained.Count;//if remained is null then breaker's input is satisfied, otherwise count the number of elements before and after
                inblock = remained;
            }

            // The breaker is emitted after everything in its loop, at the loop's location.
            if (breaker != null)
            {
                breaker.Code.CodeLocation = codeloc;
                result.Add(breaker);//store this node
            }
        }

        /// <summary>
        /// Breadth-first walk backwards along Inp from breaker through unfinished nodes, filling
        /// deps with the breaker and everything it waits on; it stops once more than maxcalc nodes
        /// are collected and returns the count.
        /// </summary>
        private int Dependencies(List<ModelCodeSorter> deps, ModelCodeSorter breaker, int maxcalc)
        {
            Queue<ModelCodeSorter> q = new Queue<ModelCodeSorter>(32);
            // Tag marks visited nodes and must be 0 on entry; every node tagged here is reset
            // afterwards so the next walk finds all tags at 0.
            List<ModelCodeSorter> move_back = new List<ModelCodeSorter>(64);
            deps.Clear();

            //start with the breaker, then
            //push the dependencies to a queue and finish
            //when queue is empty
            breaker.Tag = 1;
            q.Enqueue(breaker);
            move_back.Add(breaker);

            while (q.Count > 0)
            {
                ModelCodeSorter t = q.Dequeue();

                deps.Add(t);

                for (int i = t.Inp.Count, j = 0; j < i; j++)
                {
                    ModelCodeSorter t1 = t.Inp[j];
                    if (t1.Tag == 0 && !t1.Finished)
                    {
                        t1.Tag = 1;

                        q.Enqueue(t1);
                        move_back.Add(t1);
                    }
                }

                if (deps.Count > maxcalc)//we already have a better one, speed up sorting
                    break;
            }

            for (int i = 0; i < move_back.Count; i++)
                move_back[i].Tag = 0;

            return deps.Count;
        }

        private bool IsPreferredLoopBreaker(ModelCodeSorter mcs)
        {
            return modelCode.IsPreferredLoopBreaker(mcs.Code);
        }

        /// <summary>
        /// Picks the unfinished, not-ready node allowed to break a loop that has the smallest
        /// dependency set; on a tie, a later candidate wins only if it is a preferred breaker.
        /// Example: A with 4 deps, then B with 3, then a preferred C with 3 gives C, and a later
        /// non-preferred D with 3 keeps C.
        /// </summary>
        private Tuple<ModelCodeSorter, List<ModelCodeSorter>> SelectLoopBreaker(List<ModelCodeSorter> inblock)
        {
            var saved = new List<ModelCodeSorter>();
            // Starts one above the list size, and each walk is cut off once it grows past the best
            // count so far.
            int chosenSize = inblock.Count + 1;
            ModelCodeSorter chosen = null;
            var tmp = new List<ModelCodeSorter>();

            foreach (ModelCodeSorter mcs in inblock)//select the breaker which will break the loop: the candidate with the fewest dependencies is used
                if (!mcs.Ready() && !mcs.Finished && mcs.Code.CanBeLoopbreaker)
                {
                    int otherCount = Dependencies(tmp, mcs, chosenSize);

                    if (otherCount <= chosenSize)
                        if (IsPreferredLoopBreaker(mcs) || otherCount != chosenSize)
                        {
                            // Swaps buffers so that saved keeps the chosen node's dependencies and
                            // tmp is reused for the next walk.
                            var tmp2 = saved;
                            saved = tmp;
                            tmp = tmp2;
                            chosenSize = otherCount;
                            chosen = mcs;
                        }
                }
            if (chosen == null)
                throw new ModelCodeSorterError("Cannot start loop", "@ERROR_SORTER_CANNOTSTARTLOOP", ExceptionSource.ProcessCode);

            return Tuple.Create(chosen, saved);
        }
        /// <summary>
        /// Builds a lookup of a known block's equations keyed by every LHS symbol, to be merged
        /// into section graphs as already computed values. Equations flagged by MemoryGarbage or
        /// with no LHS are skipped, and a later equation for the same symbol replaces an earlier
        /// one.
        /// </summary>
        private Dictionary<string, ModelCodeSorter> CreateKnownBlock(string blockname, ModelCodeContainer code)
        {
            SorterSettings.Log("CreateKnownBlock(" + blockname + ")");
            var block = new Dictionary<string, ModelCodeSorter>();

            // A missing block only logs a warning and yields an empty map.
            if (!code.ModelCodeCont.ContainsKey(blockname))
                SorterSettings.Log("SORTER WARNING: You don't have " + blockname + " block.");
            else
            {
                Dictionary<string, List<ISortableModelCode>> data = code.ModelCodeCont[blockname];

                foreach (KeyValuePair<string, List<ISortableModelCode>> section in data)
                {
                    foreach (ISortableModelCode mc in section.Value)
                    {
                        if (!MemoryGarbage(mc))//ignore code which can cause problems
                        {
                            var lhsids = mc.GetLHSIdentifiers();
                            if (lhsids.Count != 0)
                            {
                                ModelCodeSorter mcs = new ModelCodeSorter(mc, lhsids[0].ScalarCPPSymbol, false);

                                foreach (Identifier id in lhsids)
                                    block[id.ScalarCPPSymbol] = mcs;
                            }
                        }
                    }
                }
            }

            return block;
        }
        /// <summary>
        /// True when any RHS identifier is one of the two listed symbols; such code is an error in
        /// sorted sections and is ignored in known blocks.
        /// </summary>
        private bool MemoryGarbage(ISortableModelCode mc)
        {
            foreach (Identifier id in mc.GetRHSIdentifiers())
            {
                if (id.ScalarCPPSymbol == "Sumo__BigReal")
                    return true;
                if (id.ScalarCPPSymbol == "Sumo__BigInteger")
                    return true;
            }
            return false;
        }
        //SORTER MAIN
        public Dictionary<string, LoopSection> ModelCodeSort(ModelCodeContainer code, UniqDictionary<int, FunctionDefinition> functions, SystemSettings systemSetting)
        {
            // Returns an empty map if generation was cancelled. Otherwise it sorts each section of
            // each block type configured in SorterSettings, rewriting the container in place, and
            // returns the loop sections found; the next call clears that same map.
            if (ExcelParser.IsXmlGenerationCanceled)
                return new Dictionary<string, LoopSection>();

            SorterSettings.Log("ModelCodeSort() called");
            modelCode = code;
            InitSorter(functions, systemSetting);
            // Known blocks are built once per call and reused for every section that lists them.
            Dictionary<string, Dictionary<string, ModelCodeSorter>> knowns = new Dictionary<string, Dictionary<string, ModelCodeSorter>>();//knowns[blockname] for preloading (known variable blocks)
            Dictionary<string, ModelCodeSorter> graph = new Dictionary<string, ModelCodeSorter>();//actual graph data[LHS_id_symbol] = mcs (current block)
            Dictionary<string, ModelCodeSorter> lgraph = new Dictionary<string, ModelCodeSorter>();//the same as above but all symbols are converted lowercase (current block)

            foreach (KeyValuePair<string, Dictionary<string, List<ISortableModelCode>>> btype in code.ModelCodeCont)
            {
                // Block types without settings, including AlgebraicLoop, are left as they are.
                if (SorterSettings.Get(btype.Key) != null)
                {
                    // Copy, so FillResults can add sections to this block type while its sections
                    // are enumerated.
                    var toIterateOver = new Dictionary<string, List<ISortableModelCode>>(btype.Value);

                    foreach (KeyValuePair<string, List<ISortableModelCode>> section in toIterateOver)//for each section of the current block type
                    {
                        //sort current list of this model function
                        if (ExcelParser.IsXmlGenerationCanceled)
                            return new Dictionary<string, LoopSection>();

                        List<ModelCodeSorter> inblock = new List<ModelCodeSorter>();//the list of model codes involved in sorting
                        // Both maps are reused across sections and emptied before each one.
                        graph.Clear();
                        lgraph.Clear();
                        AddEquationsToGraph(section.Value, graph, lgraph, inblock);//add model equations of the current block to be sorted
                        AddFunctionsToGraph(graph, lgraph);//also add inbuilt functions: round, abs, ...
                        #region preloading zero time, where neccesary
                        foreach (string type in SorterSettings.Get(btype.Key).Known)//iterate over all known types
                        {
                            if (!knowns.ContainsKey(type))
                                knowns[type] = CreateKnownBlock(type, code);//create a known type block for the current known blocktype

                            // Known values only fill gaps, so a section equation wins over a
                            // known-block equation with the same symbol; lgraph is not extended,
                            // so case checks cover only section equations and function names.
                            foreach (KeyValuePair<string, ModelCodeSorter> kb in knowns[type])//iterate over all model codes of the known block of current type
                                if (!graph.ContainsKey(kb.Key))
                                    graph[kb.Key] = kb.Value;//create the known elements of the current graph dependency graph
                        }
                        #endregion

                        Connect(graph);//make connections between inputs and outputs, by creating input and output lists for each graph sorter based on symbol dependencies
                        List<ModelCodeSorter> result = new List<ModelCodeSorter>();
                        SortBlockRec(inblock, result, null, new CodeLocation(btype.Key, section.Key));
                        // The section is emptied, then FillResults refills it in sorted order and
                        // sends loop bodies to AlgebraicLoop sections.
                        code.ModelCodeCont[btype.Key][section.Key].Clear();//empty list of unsorted model codes
                        FillResults(code, result);
                    }
                }
            }

            SorterSettings.Log("Sorter finished");
            return _loopsections;
        }
        /// <summary>
        /// SorterSettings is filled once per process, while loop sections and function nodes are
        /// rebuilt on every run.
        /// </summary>
        private void InitSorter(UniqDictionary<int, FunctionDefinition> functions, SystemSettings systemSetting)
        {
            SorterSettings.Init();
            _loopsections.Clear();
            InitFuncSort(functions, systemSetting);
        }
        /// <summary>
        /// Later names overwrite earlier ones, so a name that appears in several sources gets a
        /// single node.
        /// </summary>
        private void InitFuncSort(UniqDictionary<int, FunctionDefinition> functions, SystemSettings systemSetting)
        {
            _funcsort.Clear();

            foreach (FunctionDefinition fn in functions.Values)
                _funcsort[fn.CPPSymbol] = new ModelCodeSorter(fn.CPPSymbol);

            systemSetting.CPPFunctions.ForEach(cppFn => _funcsort[cppFn.CPPName] = new ModelCodeSorter(cppFn.CPPName));

            foreach (var param in systemSetting.SystemParameters.ParameterEntries.SelectMany(paramEntries => paramEntries, (paramEntries, parameter) => parameter))
                _funcsort[param.ScalarCPPSymbol] = new ModelCodeSorter(param.ScalarCPPSymbol);
        }
        /// <summary>
        /// Appends each node's code to the container list for its CodeLocation, creating block and
        /// section entries as needed, so the order of data becomes the order within each section.
        /// Targets other than AlgebraicLoop must be block types configured in SorterSettings.
        /// </summary>
        private void FillResults(ModelCodeContainer code, List<ModelCodeSorter> data)
        {            
            foreach (ModelCodeSorter mcs in data)
            {
                if (!code.ModelCodeCont.ContainsKey(mcs.Code.CodeLocation.CodeBlockName))
                    code.ModelCodeCont[mcs.Code.CodeLocation.CodeBlockName] = new Dictionary<string, List<ISortableModelCode>>();
                if (!code.ModelCodeCont[mcs.Code.CodeLocation.CodeBlockName].ContainsKey(mcs.Code.CodeLocation.Section))
                    code.ModelCodeCont[mcs.Code.CodeLocation.CodeBlockName][mcs.Code.CodeLocation.Section] = new List<ISortableModelCode>();
                if (mcs.Code.CodeLocation.CodeBlockName != "AlgebraicLoop" && SorterSettings.Get(mcs.Code.CodeLocation.CodeBlockName) == null)
                    throw new Exception("Writing to unsortable block. This is a bug, please report it.");
                
                code.ModelCodeCont[mcs.Code.CodeLocation.CodeBlockName][mcs.Code.CodeLocation.Section].Add(mcs.Code);
            }
        }
    }

    /// <summary>
    /// Sorter error carrying a plain message and a GUI message key; throw sites add details such as
    /// the symbol and code to Data.
    /// </summary>
    public class ModelCodeSorterError : GUIFriendlyException
    {
        public ModelCodeSorterError(string normalmessage, string guimessage, ExceptionSource exSrc)
            : base(normalmessage, guimessage, exSrc)
        {
        }
    }
}
