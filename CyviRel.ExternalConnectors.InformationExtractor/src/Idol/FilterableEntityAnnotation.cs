/*
 * Extends EntityAnnotation with a metadata-suggestion filtering policy and a normalization code,
 * so that an extracted entity carries both along with it. An instance is built either by copying
 * an existing annotation or from raw span values through the base constructor. Clone works through
 * the copying constructor.
 */
using System.Linq;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol
{
	public class FilterableEntityAnnotation : EntityAnnotation
	{
		public MetadataSuggestionFilteringPolicyDef MdsPolicyDef { get; set; }
		public string NormalizationCode { get; set; }

		/// <summary>
		/// Uses an empty normalization code when none is given.
		/// </summary>
		public FilterableEntityAnnotation(EntityAnnotation sourceAnnotation, MetadataSuggestionFilteringPolicyDef policyDef)
		    : this(sourceAnnotation, policyDef, string.Empty)
		{
		}

	    public FilterableEntityAnnotation(EntityAnnotation source, MetadataSuggestionFilteringPolicyDef policyDef, string normalizationCode)
	    {
	        Text = source.Text;
	        Type = source.Type;
	        Confidence = source.Confidence;
	        Relevance = source.Relevance;
	        // Each occurrence is cloned, so the copy's list can change without touching the
	        // source's; a null Occurrences on the source makes Select throw.
	        Occurrences = source.Occurrences.Select(t=> (EntityAnnotationOccurrence)t.Clone()).ToList();
	        MdsPolicyDef = policyDef;
	        NormalizationCode = normalizationCode;
	    }

	    public FilterableEntityAnnotation(string text, string type, string source, int begin, int end, double confidence, MetadataSuggestionFilteringPolicyDef policyDef, string normalizationCode) : base(text, type, source, begin, end, confidence)
		{
			MdsPolicyDef = policyDef;
		    NormalizationCode = normalizationCode;
		}

		/// <summary>
		/// Goes through the copying constructor, so the policy and the code are kept and the
		/// occurrences are cloned.
		/// </summary>
		public override object Clone()
		{
			return new FilterableEntityAnnotation(this, MdsPolicyDef, NormalizationCode);
		}
	}
}
