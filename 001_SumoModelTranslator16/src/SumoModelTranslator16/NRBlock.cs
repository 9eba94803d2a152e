using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// Represents a "Numerical Robustness" section read from model reports.
    /// This section has the model numerical robustness rule entries corresponding to model codes.
    /// </summary>
    public class NRBlock : INamespaceProvider, IModelCodeProvider, ICloneable
    {
        /// <summary>
        /// Where in model code is this model code entry found in terms of block, section and which model code entry in that order.
        /// </summary>
        public CodeLocation CodeLocation { get; set; }

        public NRBlock()
        {
            NREntries = new ParentedInfoTypeList<NREntry>(this);
        }

        /// <summary>
        /// Model rules for numerical robustness from the .doc file.
        /// </summary>
        public ParentedInfoTypeList<NREntry> NREntries
        {
            get;
            set;
        }

        /// <summary>
        /// Model block it is contained in
        /// </summary>
        public INamespaceProvider Parent
        {
            get;
            set;
        }

            /// <summary>
        /// c++ namespace for this model code
        /// </summary>
        /// <returns></returns>
        public string GetNamespace()
        {
            return Parent.GetNamespace();
        }

        /// <summary>
        /// Unit operation this model code belongs to
        /// </summary>
        /// <returns></returns>
        public IntegratedModel GetContainerIntegratedModel()
        {
            return Parent.GetContainerIntegratedModel();
        }

        /// <summary>
        /// Get the Model Code Container of model codes until Model Code Container is reached
        /// </summary>
        /// <returns></returns>
        public ProcessUnit GetContainerProcessUnit()
        {
            return Parent.GetContainerProcessUnit();
        }

        /// <summary>
        /// Fill model code container with model code entries in this object
        /// </summary>
        /// <param name="codeContainer"></param>
        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            foreach (var nr in NREntries)
                nr.FillIntegratedModelCode(ref codeContainer);

        }

        /// <summary>
        /// Apply given rules to this NRBlock's NREntries
        /// </summary>
        /// <param name="iList"></param>
        internal void ApplyRules(IList<string> iList)
        {
            foreach (var nr in this.NREntries)
            {
                nr.Rules.AddRange(iList);
                // Duplicates are removed after appending, so applying the same rules twice leaves
                // each rule once, with first occurrences keeping their order.
                nr.Rules = nr.Rules.Distinct().ToList();
            }
        }

        /// <summary>
        /// Removes all rules in this NRBlock at all levels
        /// </summary>
        internal void ResetRules()
        {
            foreach (var nr in this.NREntries)
            {
                nr.Rules.Clear();
            }
        }

        /// <summary>
        /// Creates a deep copy of this object, will go into children and deeper children levels
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The clone shares Parent and the CodeLocation reference with this object; only the
            // entries are cloned.
            var ret = new NRBlock() { Parent = this.Parent, NREntries = { GroupInfo = this.NREntries.GroupInfo }, CodeLocation = CodeLocation };
            // For section "1" of the Equilibrium block, the last namespace segment becomes the
            // section name, for example "A.B.Model." gives "Model".
            if (ret.CodeLocation.CodeBlockName.Equals("Equilibrium") && ret.CodeLocation.Section.Equals("1"))
            {
                string modelName = GetNamespace().TrimEnd('.');
                if (modelName.LastIndexOf('.') > 0)
                    modelName = modelName.Remove(0, modelName.LastIndexOf('.') + 1);
                // This sets CodeLocation on the clone; the object being cloned keeps its location.
                ret.CodeLocation = new CodeLocation("Equilibrium", modelName);
            }
            foreach (var entry in NREntries)
                ret.NREntries.Add((NREntry)entry.Clone());

            return ret;
        }
    }
}
