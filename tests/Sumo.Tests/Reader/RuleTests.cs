/*
 * Checks how a Rule parses its semicolon-separated text. A function with several arguments splits
 * into one part per argument, and those parts come after the plain parts. Array rules are peeked
 * and popped from the front. A rule extended with a new part writes text that parses back to the
 * same set of parts.
 */
using System.Collections.Generic;
using ProcessCodeLexer;
using Xunit;

namespace Sumo.Tests.Reader
{
    public class RuleTests
    {
        [Fact]
        public void RuleTextSplitsIntoPartsWithArrayAndMultiArgumentFunctions()
        {
            var rule = new Rule("[n]; sum;Phase(L;G);Non-Aerobic");

            Assert.Equal(new[] { "[n]", "sum", "Non-Aerobic", "Phase(L)", "Phase(G)" }, rule.Parts);
            Assert.True(rule.IsArray);
            Assert.Equal("[n]", rule.PeekFirstArrayRule());

            Assert.Equal("[n]", rule.PopFirstArrayRule());
            // After the only array rule is popped, peeking returns an empty string rather than
            // throwing.
            Assert.Equal("", rule.PeekFirstArrayRule());
            rule.ExtendWith("[B1..n]");
            // The rule text is the parts joined with ";" and reads back as the same parts.
            var text = rule.ToString();
            // Popping [n] left four parts and ExtendWith added one, so the text splits into five
            // fields.
            Assert.Equal(5, text.Split(';').Length);
            Assert.Equal(new HashSet<string>(rule.Parts), new HashSet<string>(new Rule(text).Parts));
            Assert.Contains("[B1..n]", rule.Parts);
        }
    }
}
