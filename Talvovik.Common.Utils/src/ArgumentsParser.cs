using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Minimal arguments parser for console application that follows the scheme of DOS/Windows CLI applications
    /// </summary>
    public class ArgumentsParser
    {
        /// <summary>
        /// The first parser ever built becomes the shared instance. Later instances parse normally
        /// but do not replace it.
        /// </summary>
        private static ArgumentsParser s_singleInstance;

        public ArgumentsParser(string[] Args)
        {
            if (s_singleInstance == null)
                s_singleInstance = this;

            m_parameters = new StringDictionary();

            // Splits off a leading -, --, or /, and then the first = or :. With a limit of 3
            // parts, later = or : characters stay in the value.
            Regex Spliter = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Strips one optional quote from each end of the value, and the two quotes do not have
            // to match.
            Regex Remover = new Regex(@"^['""]?(.*?)['""]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            string Parameter = null;

            string[] Parts;

            // Valid parameters forms:
            // {-,/,--}param{ ,=,:}((",')value(",'))
            // Examples: 
            // -param1 value1 --param2 /param3:"Test-:-work" 
            //   /param4=happy -param5 '--=nice=--'
            foreach (string Txt in Args)
            {
                // Look for new parameters (-,/ or --) and a
                // possible enclosed value (=,:)                               
                Parts = Spliter.Split(Txt, 3);

                // One part means a bare word, two mean a switch without a value, and three mean a
                // switch with a value attached after = or :.
                switch (Parts.Length)
                {
                    // Found a value (for the last parameter 
                    // found (space separator))
                    case 1:
                        if (Parameter != null)
                        {
                            // The first value for a repeated switch is kept, and later ones are
                            // ignored.
                            if (!m_parameters.ContainsKey(Parameter))
                            {
                                // A bare word is taken as the value of the switch before it, so
                                // "-out dir" stores "dir" under "out".
                                Parts[0] =
                                    Remover.Replace(Parts[0], "$1");

                                m_parameters.Add(Parameter, Parts[0]);
                            }

                            Parameter = null;
                        }
                        // else Error: no parameter waiting for a value (skipped)
                        break;

                    // Found just a parameter 
                    case 2:
                        // The last parameter is still waiting.
                        // With no value, set it to true.
                        if (Parameter != null)
                        {
                            if (!m_parameters.ContainsKey(Parameter))
                                m_parameters.Add(Parameter, "true");
                        }

                        // Parts[0] is the empty text in front of the prefix, so Parts[1] holds the
                        // switch name.
                        Parameter = Parts[1];
                        break;

                    // Parameter with enclosed value
                    case 3:
                        // The last parameter is still waiting. 
                        // With no value, set it to true.
                        if (Parameter != null)
                        {
                            if (!m_parameters.ContainsKey(Parameter)) 
                                m_parameters.Add(Parameter, "true");
                        }

                        // For /param3:"a-:-b", the split limit keeps "\"a-:-b\"" in Parts[2], and
                        // the quotes are stripped below.
                        Parameter = Parts[1];

                        // Remove possible enclosing characters (",')
                        if (!m_parameters.ContainsKey(Parameter))
                        {
                            Parts[2] = Remover.Replace(Parts[2], "$1");
                            m_parameters.Add(Parameter, Parts[2]);
                        }

                        Parameter = null;
                        break;
                }
            }
            // In case a parameter is still waiting
            if (Parameter != null)
            {
                // A switch left waiting at the end of the list is stored as "true".
                if (!m_parameters.ContainsKey(Parameter)) 
                    m_parameters.Add(Parameter, "true");
            }
        }

        public string this[string Param]
        {
            get
            {
                // StringDictionary compares keys without regard to case and returns null for a
                // switch that is absent.
                return (m_parameters[Param]);
            }
        }

        public static ArgumentsParser SingleInstance
        {
            get { return s_singleInstance; }
        }
        
        /// <summary>
        /// Key lookups in StringDictionary ignore case.
        /// </summary>
        private StringDictionary m_parameters;

    }
}
