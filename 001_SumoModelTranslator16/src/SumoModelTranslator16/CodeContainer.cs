/*
 * Holds the code elements of one model part in five lists that have this container as parent. It
 * hands them to a ModelCodeContainer in a fixed order: assignment blocks, array tables, if blocks,
 * C++ code, then NR blocks. Namespace and container lookups are forwarded to Parent, so Parent
 * must be set before any of them run. Two helpers scan assignment symbols for "equPAR" and for
 * symbols ending with it.
 */
using System.Collections.Generic;
using System.Linq;
using SumoModelTranslator16.Interfaces;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    [ComVisible(false)]
    public class CodeContainer : INamespaceProvider, IModelCodeProvider
    {
        public CodeContainer()
        {
            // Each list is created with this container as its parent.
            this.AssignmentBlocks = new ParentedList<AssignmentBlock>(this);
            this._arrayTables = new ParentedList<CodeArrayTable>(this);
            this._ifBlocks = new ParentedList<IfBlock>(this);
            this._cppCodes = new ParentedList<CppCode>(this);
            this._NRBlocks = new ParentedList<NRBlock>(this);
        }

        public ParentedList<AssignmentBlock> AssignmentBlocks { get; set; }

        private ParentedList<CodeArrayTable> _arrayTables;
        public ParentedList<CodeArrayTable> ArrayTables
        {
            get
            {
                return this._arrayTables;
            }
            set
            {
                this._arrayTables = value;
                // A list assigned here is re-pointed at this container. AssignmentBlocks is an
                // auto-property, so a list assigned to it keeps whatever parent it had.
                this._arrayTables.Parent = this;
            }
        }

        private ParentedList<IfBlock> _ifBlocks;
        public ParentedList<IfBlock> IfBlocks
        {
            get
            {
                return this._ifBlocks;
            }
            set
            {
                this._ifBlocks = value;
                this._ifBlocks.Parent = this;
            }
        }

        private ParentedList<NRBlock> _NRBlocks;
        public ParentedList<NRBlock> NRBlocks
        {
            get
            {
                return this._NRBlocks;
            }
            set
            {
                this._NRBlocks = value;
                this._NRBlocks.Parent = this;
            }
        }

        private ParentedList<CppCode> _cppCodes;
        public ParentedList<CppCode> CppCodes
        {
            get
            {
                return this._cppCodes;
            }
            set
            {
                this._cppCodes = value;
                this._cppCodes.Parent = this;
            }
        }

        #region IModelCodeProvider Members

        public INamespaceProvider Parent { get; set; }

        public string GetNamespace()
        {
            return this.Parent.GetNamespace();
        }

        public IntegratedModel GetContainerIntegratedModel()
        {
            return Parent.GetContainerIntegratedModel();
        }

        public ProcessUnit GetContainerProcessUnit()
        {
            return Parent.GetContainerProcessUnit();
        }

        #endregion

        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            // The order of these loops is the order in which code is added to the container.
            foreach (var asBlock in AssignmentBlocks)
            {
                asBlock.FillIntegratedModelCode(ref codeContainer);
            }

            foreach (var arTable in _arrayTables)
            {
                arTable.FillIntegratedModelCode(ref codeContainer);
            }

            foreach (var blockIf in IfBlocks)
            {
                blockIf.FillIntegratedModelCode(ref codeContainer);
            }
            
            foreach (var cppCode in CppCodes)
            {
                // C++ code items need no filling step; each is added directly under its own block
                // name and section.
                codeContainer.Add(cppCode.CodeLocation.CodeBlockName,cppCode.CodeLocation.Section,cppCode);
            }

            foreach (var nrBlock in NRBlocks)
            {
                nrBlock.FillIntegratedModelCode(ref codeContainer);
            }
        }

        internal IEnumerable<ISortableModelCode> GetModelCode(string id)
        {
            // Always a new empty list, whatever the id.
            return new List<ISortableModelCode>();
        }

        internal bool ContainsequPAR()
        {
            // True if any assignment in any block has exactly the symbol "equPAR".
            return AssignmentBlocks.Any(ab => ab.Assignments.Any(a => a.Symbol.Equals("equPAR")));
        }

        internal IList<string> ContainsPortequPAR()
        {
            IList<string> overallPortList = new List<string>();

            foreach (var ab in AssignmentBlocks)
            {
                // Takes symbols that end with "equPAR" but are not exactly that word and maps each
                // one through Common.GetPortForequPAR. Duplicates are kept, and the order follows
                // the blocks, then the assignments within each block.
                var foo = (ab.Assignments.Where(a => a.Symbol.EndsWith("equPAR") && !a.Symbol.Equals("equPAR")).ToList());
                foo.ForEach(x => overallPortList.Add(Common.GetPortForequPAR(x.Symbol)));
            }

            return overallPortList;
        }

    }
}
