using System;
using System.Collections.Generic;
using System.Linq;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Model
{
	/// <summary>
	/// One place where an entity value was found, and the sources that found it.
	/// </summary>
	public class EntityAnnotationOccurrence : ICloneable
	{
		public string Text { get; set; }
		public double Confidence { get; set; }
		/// <summary>Start position in the text, or -1 when unknown.</summary>
		public int Begin { get; set; }
		/// <summary>Position just after the match (exclusive), or -1 when unknown.</summary>
		public int End { get; set; }
		public List<EntityAnnotationSource> Sources { get; set; } = new List<EntityAnnotationSource>();

		public EntityAnnotationOccurrence()
		{
		}

		public EntityAnnotationOccurrence(string text, string source, int begin, int end, double confidence)
		{
			Text = text;
			Begin = begin;
			End = end;
			Confidence = confidence;
			Sources.Add(new EntityAnnotationSource { Name = source, Confidence = confidence });
		}

		/// <summary>
		/// Copies the occurrence and its sources.
		/// </summary>
		public object Clone()
		{
			return new EntityAnnotationOccurrence
			{
				Text = Text,
				Confidence = Confidence,
				Begin = Begin,
				End = End,
				Sources = Sources.Select(s => new EntityAnnotationSource { Name = s.Name, Confidence = s.Confidence }).ToList()
			};
		}
	}

	/// <summary>
	/// An extractor that found an occurrence, and how sure it was.
	/// </summary>
	public class EntityAnnotationSource
	{
		public string Name { get; set; }
		public double Confidence { get; set; }
	}

	/// <summary>
	/// Collects hits into annotations: one annotation per distinct text, one occurrence per hit.
	/// </summary>
	internal static class Annotations
	{
		internal static void Add(List<EntityAnnotation> list, string text, string type, string source, int begin, int end, double confidence)
		{
			var annotation = list.FirstOrDefault(a => a.Text == text);
			if (annotation == null)
			{
				list.Add(new EntityAnnotation(text, type, source, begin, end, confidence));
			}
			else
			{
				annotation.Occurrences.Add(new EntityAnnotationOccurrence(text, source, begin, end, confidence));
			}
		}
	}
}
