namespace Utl {
    /// <summary>
    /// Values have no explicit numbers, so they count up from zero in order, and reordering them
    /// changes stored integers.
    /// </summary>
    public enum ExceptionSource {
        ProcessCode,
        Sumo,
        External, // - another 3rd party in the flow
        Core,
        FILE
    }

    /// <summary>
    /// Generic, so Clone returns type T without a cast.
    /// </summary>
    public interface IClone<T> { 
        T Clone();
    }

    
    public interface ISumoLogger {
        void LogInfo(string moduleName, string message);
        void LogError(string moduleName, string message);
        void NewLine();
    }

}
