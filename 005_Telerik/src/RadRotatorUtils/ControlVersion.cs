/*
 * Reads the version and simple name of the executing assembly from its full display name, then
 * formats them through placeholder templates. The constructor parses both values once with regular
 * expressions. Each ToString overload and each convenience property passes its template through
 * one regex, and MatchEval replaces every match with a version part. Because the class implements
 * IFormattable, composite format strings such as {0:$m.$n.$b} in string.Format reach this
 * formatter.
 */
using System;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Telerik.RadRotatorUtils
{
    public class ControlVersion : IFormattable
    {

        public ControlVersion()
        {
            string assemblyFullName = Assembly.GetExecutingAssembly().FullName;
            assemblyVersion = new Version(Regex.Match(assemblyFullName, @"(?<=Version=)(\d+\.\d+\.\d+\.\d+)").Value);
            // Takes the first run of word characters and dots that sits directly before a comma,
            // which is the simple assembly name.
            assemblyName = Regex.Match(assemblyFullName, @"([\.\w]+)(?=,)").Value;
        }

        Version assemblyVersion;
        string assemblyName;


        /// <summary>
        /// Matches a dollar sign followed by m, n, b or r in any case. MatchEval lowercases the
        /// match, so $M and $m both give the major number.
        /// </summary>
        Regex _regex = new Regex(@"(\$[mnbr])", RegexOptions.IgnoreCase);

        public string AssemblyName
        {
            get
            {
                return assemblyName;
            }
        }

        public string MajorMinor
        {
            get
            {
                return ToString("$m.$n");
            }
        }

        public string MajorMinorBuild
        {
            get
            {
                return ToString("$m.$n.$b");
            }
        }

        public string MajorMinorAsUrl
        {
            get
            {
                return ToString("$m_$n");
            }
        }
        public string MajorMinorBuildAsUrl
        {
            get
            {
                return ToString("$m_$n_$b");
            }
        }

        public override string ToString()
        {
            return ToString("$m.$n.$b.$r", null);
        }

        public string ToString(string format)
        {
            return ToString(format, null);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            return _regex.Replace(format, new MatchEvaluator(MatchEval));
        }

        private string MatchEval(Match m)
        {
            switch (m.Value.ToLower())
            {
                case "$m":
                    return assemblyVersion.Major.ToString();

                case "$n":
                    return assemblyVersion.Minor.ToString();

                case "$b":
                    return assemblyVersion.Build.ToString();

                case "$r":
                    return assemblyVersion.Revision.ToString();

                default:
                    return m.Value;
            }
        }
    }
}
