/*
 * Strips scientific-notation numbers and the words true, false, TRUE and FALSE from an expression
 * before the decorator's token regexes scan it.
 */
namespace ProcessCodeTranslator
{
    using System;
    using System.Linq.Expressions;
    using ProcessCodeLexer;

    using Utl;

    internal static class DecoratorExtension
    {
        public static string ReduceForTokenize(this string source)
        {
            return
            ProcessCodeLexer.Constants.Rule.RegexSciNum.Replace(source, "")
            .Replace("true", "")
            .Replace("false", "")
            .Replace("TRUE", "")
            .Replace("FALSE", "");


        }

    }

}
