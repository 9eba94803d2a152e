using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// A state variable of a model's Species table. Its columns are kept as properties; handling,
    /// phase and particle size are read from them, so setting "Handling" changes the handling.
    /// An array rule makes it an array, and the state variable writes the loops around the code
    /// that assigns it.
    /// </summary>
    [ComVisible(false)]
    public class StateVariable : INamespaceProvider, IModelCodeProvider, ICodeSurrounder
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        private IList<LoopExpression> _loopExpressions;

        public StateVariable(string symbol)
        {
            Symbol = symbol;
            Unit = string.Empty;
            Rules = new List<string>();
        }

        public string Symbol { get; set; }
        public string Unit { get; set; }
        public List<string> Rules { get; set; }

        public string GetProperty(string name)
        {
            string value;
            return properties.TryGetValue(name, out value) ? value : string.Empty;
        }

        public void SetProperty(string name, string value)
        {
            properties[name] = value;
        }

        public Handling Handling
        {
            get
            {
                Handling handling;
                return Enum.TryParse(GetProperty("Handling"), true, out handling) ? handling : Handling.Integrated;
            }
        }

        public Phase Phase
        {
            get
            {
                Phase phase;
                return Enum.TryParse(GetProperty("Phase"), true, out phase) ? phase : Phase.L;
            }
        }

        public ParticleSize ParticleSize
        {
            get
            {
                ParticleSize particleSize;
                return Enum.TryParse(GetProperty("Particle size"), false, out particleSize) ? particleSize : ParticleSize.Invalid;
            }
        }

        /// <summary>
        /// A "Damping" rule damps the rate as the state approaches zero.
        /// </summary>
        public bool Damp
        {
            get { return Rules.Contains("Damping"); }
        }

        private string ArrayBrackets
        {
            get { return Common.GetArrayRules(Rules).Any() ? "[]" : ""; }
        }

        /// <summary>
        /// The state variable gets its initial value in the load block. An integrated one also
        /// gets its derivative, the rate the model code computes.
        /// </summary>
        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            var initial = new ModelCode(new LeftHandSide(Symbol + ArrayBrackets, this, Rules, this, VariableType.StateVariable, Unit),
                string.IsNullOrEmpty(GetProperty("Default")) ? "0" : GetProperty("Default"),
                new CodeLocation("LoadBlock", "setvalues"), this);
            codeContainer.Add("LoadBlock", "setvalues", initial);

            if (Handling != Handling.Integrated)
            {
                return;
            }
            var derivative = new ModelCode(new LeftHandSide("d" + Symbol + "_dt" + ArrayBrackets, this, Rules, this, VariableType.Derivative, Unit),
                "rate_" + Symbol + ArrayBrackets, new CodeLocation("Integrated"), this);
            codeContainer.Add("Integrated", "1", derivative);
        }

        #region INamespaceProvider Members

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

        #region ICodeSurrounder Members

        public int Level { get; private set; }

        public IList<LoopExpression> LoopExpressions
        {
            get
            {
                if (_loopExpressions == null)
                {
                    CreateLoopExpressions();
                }
                return _loopExpressions;
            }
        }

        /// <summary>
        /// One loop per dimension of the array rule: "[n]" loops i from 1 to n.
        /// </summary>
        public bool CreateLoopExpressions()
        {
            if (_loopExpressions == null)
            {
                _loopExpressions = LoopExpression.ForArrayRules(Rules, GetNamespace());
            }
            return _loopExpressions.Any();
        }

        public void Surround(ISortableModelCode modelCode, ref StringBuilder strBuilder)
        {
            LoopExpression.Surround(LoopExpressions, modelCode, ref strBuilder);
        }

        public string Indent()
        {
            return "";
        }

        public string IndentBody()
        {
            return "";
        }

        #endregion
    }
}
