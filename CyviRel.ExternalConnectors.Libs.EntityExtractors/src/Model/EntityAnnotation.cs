using System;
using System.Collections.Generic;
using System.Linq;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Model
{
	/// <summary>
	/// One extracted entity value of a type, with every place in the text where it was found.
	/// </summary>
	public class EntityAnnotation : ICloneable
	{
		public string Text { get; set; }
		public string Type { get; set; }
		public double Confidence { get; set; }
		public double Relevance { get; set; }
		public List<EntityAnnotationOccurrence> Occurrences { get; set; } = new List<EntityAnnotationOccurrence>();

		public EntityAnnotation()
		{
		}

		/// <summary>
		/// Creates the annotation with one occurrence found by one source. Begin and end are
		/// character positions (end exclusive), or -1 when the value has no position.
		/// </summary>
		public EntityAnnotation(string text, string type, string source, int begin, int end, double confidence)
		{
			Text = text;
			Type = type;
			Confidence = confidence;
			Occurrences.Add(new EntityAnnotationOccurrence(text, source, begin, end, confidence));
		}

		/// <summary>
		/// Copies the annotation with cloned occurrences, so changes to the copy's occurrences
		/// leave this one alone.
		/// </summary>
		public virtual object Clone()
		{
			return new EntityAnnotation
			{
				Text = Text,
				Type = Type,
				Confidence = Confidence,
				Relevance = Relevance,
				Occurrences = Occurrences.Select(o => (EntityAnnotationOccurrence)o.Clone()).ToList()
			};
		}
	}
}
