/*
 * Shares one precompiled pattern that matches a run of one or more digits.
 */
using System.Text.RegularExpressions;

namespace LanneRo
{
    public static class CompiledRegex
    {
        public static readonly Regex NATURAL_NUMBER_REGEX = new Regex(@"\d+", RegexOptions.Compiled);
    }
}
