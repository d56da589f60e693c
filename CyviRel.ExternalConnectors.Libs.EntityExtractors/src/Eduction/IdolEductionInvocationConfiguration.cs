using System.Collections.Generic;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Eduction
{
	/// <summary>
	/// What one run of the grammar tool uses: the grammar files to load and the entity ids to find.
	/// </summary>
	public class IdolEductionInvocationConfiguration
	{
		/// <summary>Full paths of the grammar files.</summary>
		public HashSet<string> GrammarFiles { get; set; } = new HashSet<string>();

		/// <summary>Entity ids defined in the grammar files.</summary>
		public HashSet<string> Entities { get; set; } = new HashSet<string>();
	}
}
