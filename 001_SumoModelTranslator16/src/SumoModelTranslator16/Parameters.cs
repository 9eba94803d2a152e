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
            return ParameterEntries.SelectMany(list => list).ToList();
        }

        public List<Parameter> GetParameters(ParameterType type)
        {
            return ParameterEntries.Where(list => list.Type == type).SelectMany(list => list).ToList();
        }

        public bool ContainsParameter(string symbol)
        {
            return ParameterEntries.Any(list => list.Any(p => p.Symbol == symbol));
        }

        /// <summary>
        /// The variable type the parameters are written with.
        /// </summary>
        protected virtual VariableType VariableType
        {
            get { return VariableType.Parameter; }
        }

        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            foreach (var parameter in GetParameters())
            {
                var modelCode = parameter.ToModelCode(VariableType);
                codeContainer.Add(modelCode.CodeLocation.CodeBlockName, modelCode.CodeLocation.Section, modelCode);
            }
        }

        /// <summary>
        /// A unit may switch model parameters on or off per model (its model specific
        /// attributes): those parameters are set in the load block to 1 or 0.
        /// </summary>
        public void ApplyModelSpecificAttributeInheritance(ModelCodeContainer codeContainer)
        {
            var model = Parent as Model;
            var processUnit = model == null ? null : model.ParentProcessUnit;
            IDictionary<string, bool> attributes;
            if (processUnit == null || !processUnit.ModelSpecificAttributes.TryGetValue(model.Name, out attributes))
            {
                return;
            }
            foreach (var parameter in GetParameters().Where(p => attributes.ContainsKey(p.Symbol)))
            {
                var inherited = new Parameter(parameter.Symbol, parameter.Name, attributes[parameter.Symbol] ? "1" : "0", parameter.Unit,
                    parameter.LowLimit, parameter.HighLimit, parameter.Rules) { Parent = this };
                var modelCode = inherited.ToModelCode(VariableType);
                codeContainer.Add(modelCode.CodeLocation.CodeBlockName, modelCode.CodeLocation.Section, modelCode);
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
