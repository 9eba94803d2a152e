namespace ProcessCodeLexer
{
    /// <summary>
    /// Failed is never returned by SymbolExpander.Expand; errors there are thrown instead.
    /// </summary>
    public enum ExpansionStatus
    {
        NotNeeded,
        Successful,
        Failed
    }
}
