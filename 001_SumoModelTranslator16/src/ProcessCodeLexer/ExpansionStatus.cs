namespace ProcessCodeLexer
{
    /// <summary>
    /// Failed is never returned by SymbolExpander.Expand; errors there are thrown instead.
    /// </summary>
    public enum ExpansionStatus
    {
        NotNeeded,
        Successful,
        Failed,
        /// <summary>
        /// The line is kept as it is: another name for NotNeeded.
        /// </summary>
        Unchanged = NotNeeded,
        /// <summary>
        /// The symbol names nothing to expand: another name for NotNeeded.
        /// </summary>
        NotPresent = NotNeeded
    }
}
