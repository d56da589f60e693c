/*
 * Bundles an AhoCorasick matcher with its term-to-TermId lookup and a map from value list ID to
 * GUID, all set once in the constructor and read-only outside the class.
 */
using Ganss.Text;
using System.Collections.Generic;

namespace CyviRel.ExternalConnectors.InformationExtractor.Matcher
{
    internal class AhoCorasickState
    {
        /// <summary>
        /// One term can map to several TermIds, so each key holds a list.
        /// </summary>
        public Dictionary<string, List<TermId>> TermIdsByTerms { get; private set; }
        public Dictionary<int, string> ValueListGUIDsByValueListIDs { get; private set; }
        public AhoCorasick Matcher { get; private set; }

        public AhoCorasickState(Dictionary<string, List<TermId>> termIdsByTerms, Dictionary<int, string> valueListGUIDsByValueListIDs, AhoCorasick matcher)
        {
            TermIdsByTerms = termIdsByTerms;
            ValueListGUIDsByValueListIDs = valueListGUIDsByValueListIDs;
            Matcher = matcher;
        }
    }
}
