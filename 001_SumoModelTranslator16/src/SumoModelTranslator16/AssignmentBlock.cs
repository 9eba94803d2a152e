/*
 * Groups simple assignments that share one CodeLocation and passes the block's context down to
 * them. Namespace, integrated-model and process-unit queries are forwarded to Parent, while the
 * namespace insertion string and the rules are pushed to every assignment. FillIntegratedModelCode
 * emits each assignment's code into the shared ModelCodeContainer. Clone builds a deep copy whose
 * assignments point back to the new block.
 */
using System.Collections.Generic;
using System.Linq;
using SumoModelTranslator16.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    [ComVisible(false)]
    public class AssignmentBlock : INamespaceProvider, IModelCodeProvider
    {
        public AssignmentBlock()
        {
            Assignments = new ParentedInfoTypeList<SimpleAssignment>(this);
        }

        public CodeLocation CodeLocation { get; set; }

        public ParentedInfoTypeList<SimpleAssignment> Assignments { get; set; }

        private string _namespaceInsertionString;
        public string NamespaceInsertionString
        {
            get
            {
                return _namespaceInsertionString;
            }
            set
            {
                _namespaceInsertionString = value;
                // Only assignments present at this moment receive the value; assignments added
                // later keep their own.
                foreach (var assignment in Assignments)
                {
                    assignment.NamespaceInsertionString = _namespaceInsertionString;
                }
            }
        }

        public void ReplaceEquSection(string section)
        {
            // TrimEnd strips every trailing dot, so "2.1." becomes section "2.1".
            this.CodeLocation = new CodeLocation("Equilibrium", section.TrimEnd(new char[] { '.' }));
        }
        
        #region IModelCodeProvider Members

        public INamespaceProvider Parent { get; set; }

        public string GetNamespace()
        {
            return Parent.GetNamespace();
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
            if (this.CodeLocation != null && this.CodeLocation.CodeBlockName == "Event")
            {
                // The section is rewritten in place with the namespace in front and passed through
                // Common.StringToCPP, so a second call would prefix the already rewritten value
                // again.
                this.CodeLocation.Section = Common.StringToCPP(this.GetNamespace() + this.CodeLocation.Section);
            }

            foreach (var assignment in Assignments)
            {
                assignment.FillIntegratedModelCode(ref codeContainer);
            }
        }

        internal void ApplyRules(IList<string> iList)
        {
            foreach (var assignment in Assignments)
            {
                assignment.Rules.AddRange(iList);
                // Distinct drops rules that were already present, and the result replaces the list
                // with a new one.
                assignment.Rules = assignment.Rules.Distinct().ToList();
            }
        }

        internal void ResetRules()
        {
            foreach (var assignment in Assignments)
            {
                assignment.Rules.Clear();
            }
        }

        public AssignmentBlock Clone()
        {
            // The clone gets its own copy of CodeLocation, so editing one CodeLocation in place,
            // as the Event branch of FillIntegratedModelCode does, does not affect the other.
            var clone = new AssignmentBlock
            {
                Parent = this.Parent,
                Assignments = { GroupInfo = this.Assignments.GroupInfo },
                CodeLocation = this.CodeLocation == null ? null : new CodeLocation(this.CodeLocation.CodeBlockName, this.CodeLocation.Section)
            };

            // A clone located in Equilibrium section "1" gets a section derived from the namespace.
            if (clone.CodeLocation != null && clone.CodeLocation.CodeBlockName == "Equilibrium" && clone.CodeLocation.Section == "1")
            {
                // Trailing dots are dropped and only the text after the last dot is kept:
                // namespace "Plant.Unit1." gives "Plant.Unit1", then section "Unit1". A dot found
                // only at index 0 is not removed.
                string newSection = this.GetNamespace().TrimEnd(new char[] { '.' });
                if (newSection.LastIndexOf('.') > 0)
                { 
                    newSection=newSection.Remove(0, newSection.LastIndexOf('.') + 1);
                }
                clone.CodeLocation = new CodeLocation("Equilibrium", newSection);
            }

            // Assignments are cloned one by one and then re-parented, so their namespace lookups
            // go through the clone, whose Parent is the original's.
            clone.Assignments.AddRange(this.Assignments.Select(a => a.Clone()));
            foreach (var simpleAssi in clone.Assignments)
            {
                simpleAssi.Parent = clone;
            }
            return clone;
        }
    }
}
