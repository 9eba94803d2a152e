namespace SumoModelTranslator16
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public enum VariableType
    {
        // ReSharper disable once InconsistentNaming
        Undefined = -1,
        Parameter,
        Dimension,
        StateVariable,
        Algebraic,
        ExpertKnowledge,
        SystemState,
        Derivative,
        Constant
    }

    [ComVisible(false)]
    public enum ValueType
    {
        // ReSharper disable once InconsistentNaming
        SCALAR,
        // ReSharper disable once InconsistentNaming
        ARRAY
    }

    [ComVisible(false)]
    public enum DataType
    {
        // ReSharper disable once InconsistentNaming
        REAL,
        // ReSharper disable once InconsistentNaming
        INT,
        // ReSharper disable once InconsistentNaming
        STRING,
        // ReSharper disable once InconsistentNaming
        BOOL
    }

    [ComVisible(false)]
    public enum ConnectionDirection
    {
        Input, Output
    }

    [ComVisible(false)]
    public enum Handling
    {
        /// <summary>
        /// The numbers are explicit, so reordering members keeps their values.
        /// </summary>
        Default = 0,
        Integrated = 1,
        Set = 2,
        Balancing = 3,
        Algebraic = 4,
        Dynamic = 5
    }

    [ComVisible(false)]
    public enum ParameterType
    {
        Undef = 0,
        Kinetic = 1,
        Stoichiometric = 2,
        Equilibrium = 3
    }

    [ComVisible(false)]
    public enum ParticleSize
    {   
        // ReSharper disable once InconsistentNaming
        Invalid = -1, 
        x = 0,
        s,
        c
    }

    [ComVisible(false)]
    public enum Phase
    {
        // ReSharper disable once InconsistentNaming
        Invalid = -1,
        L = 0,
        G
    }

    [ComVisible(false)]
    public enum ConnectionType
    {
        Liquid, Gas, Solid
    }

    [ComVisible(false)]
    public enum SortingMode
    {
        Sort = 1,
        NoSort = 2,
        /// <summary>
        /// Only sorts model internal code and is not to be used.
        /// </summary>
        SortOnlyChildren = 3 //This only sorts model internal code (Do not use it)
    }
}
