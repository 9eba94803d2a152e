/*
 * Keeps a model's, unit's or system's parameter tables, each tagged with a ParameterType, and
 * turns every parameter into model code. FillIntegratedModelCode emits one assignment per
 * parameter at the location that parameter's model code carries.
 * ApplyModelSpecificAttributeInheritance is a separate step driven by the owning process unit's
 * per-model switches. For each switched-on type it adds load-block lines that copy values from the
 * parent. Subclasses can override VariableType and GetNamespace.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// The parameter tables of a model, unit or system, one list per table.
    /// </summary>
    [ComVisible(false)]
    public class Parameters : INamespaceProvider, IModelCodeProvider
    {
        public Parameters()
        {
            ParameterEntries = new List<ParentedInfoTypeList<Parameter>>();
        }

        public List<ParentedInfoTypeList<Parameter>> ParameterEntries { get; set; }

        public List<Parameter> GetParameters()
        {
            // Flattens the tables in their order; a symbol that appears in two tables appears
            // twice.
            return ParameterEntries.SelectMany(list => list).ToList();
        }

        public List<Parameter> GetParameters(ParameterType type)
        {
            // Only tables whose Type equals the argument contribute; an unmatched type gives an
            // empty list.
            return ParameterEntries.Where(list => list.Type == type).SelectMany(list => list).ToList();
        }

        public bool ContainsParameter(string symbol)
        {
            // Exact, case-sensitive symbol match across every table.
            return ParameterEntries.Any(list => list.Any(p => p.Symbol == symbol));
        }

        /// <summary>
        /// The variable type the parameters are written with.
        /// </summary>
        protected virtual VariableType VariableType
        {
            // Both the emitted parameters and the inherited copies use this, so an override
            // changes both.
            get { return VariableType.Parameter; }
        }

        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            foreach (var parameter in GetParameters())
            {
                var modelCode = parameter.ToModelCode(VariableType);
                // Block and section come from the parameter's own model code, not from this
                // container.
                codeContainer.Add(modelCode.CodeLocation.CodeBlockName, modelCode.CodeLocation.Section, modelCode);
            }
        }

        /// <summary>
        /// Maps each parameter type to the process-unit attribute that switches its inheritance on.
        /// </summary>
        private static readonly Dictionary<ParameterType, string> InheritAttributes = new Dictionary<ParameterType, string>
        {
            { ParameterType.Kinetic, "InheritkinPAR" },
            { ParameterType.Stoichiometric, "InheritstoPAR" },
            { ParameterType.Equilibrium, "InheritequPAR" }
        };

        /// <summary>
        /// Where the unit switches on InheritkinPAR, InheritstoPAR or InheritequPAR for this
        /// model, the parameters of that type take the values of the parent unit's model:
        /// "k = Parent..k" in the load block.
        /// </summary>
        public void ApplyModelSpecificAttributeInheritance(ModelCodeContainer codeContainer)
        {
            var model = Parent as Model;
            var processUnit = model == null ? null : model.ParentProcessUnit;
            IDictionary<string, bool> attributes;
            // Does nothing unless Parent is a Model with a process unit that has attributes under
            // the model's name; model is non-null whenever processUnit is.
            if (processUnit == null || !processUnit.ModelSpecificAttributes.TryGetValue(model.Name, out attributes))
            {
                return;
            }
            foreach (var inheritAttribute in InheritAttributes)
            {
                bool inherit;
                // A missing attribute counts as switched off.
                if (!attributes.TryGetValue(inheritAttribute.Value, out inherit) || !inherit)
                {
                    continue;
                }
                foreach (var parameter in GetParameters(inheritAttribute.Key))
                {
                    // Rules are copied, so later changes to the parameter's rules do not reach
                    // this line.
                    var lhs = new LeftHandSide(parameter.Symbol, null, new List<string>(parameter.Rules), parameter, VariableType, parameter.Unit);
                    // For symbol "k" the expression is "Parent..k". This is added besides the code
                    // FillIntegratedModelCode writes for the same parameter.
                    var modelCode = new ModelCode(lhs, "Parent.." + parameter.Symbol, new CodeLocation("LoadBlock", "setvalues"), parameter);
                    codeContainer.Add("LoadBlock", "setvalues", modelCode);
                }
            }
        }

        #region INamespaceProvider Members

        public INamespaceProvider Parent { get; set; }

        public virtual string GetNamespace()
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
    }
}
