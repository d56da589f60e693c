// Stand-in for the server's terminology types: the terms a service can suggest values for.
using System.Collections.Generic;
using CyviRel.Extensibility.Framework.Terminologies;

namespace CyviRel.Extensibility.Terminologies
{
	public interface ITerminology
	{
		Thesaurus Thesaurus { get; }
	}
}

namespace CyviRel.Extensibility.Framework.Terminologies
{
	using CyviRel.Extensibility.Terminologies;

	public class Term
	{
		public Term(string id, string name = null)
		{
			Id = id;
			Name = name ?? id;
		}

		public string Id { get; }

		public string Name { get; }
	}

	public class Thesaurus
	{
		public List<Term> RootTerms { get; } = new List<Term>();

		public void AddRootTermsAsTypes(params Term[] terms)
		{
			RootTerms.AddRange(terms);
		}
	}

	/// <summary>
	/// A terminology that a service fills with its terms.
	/// </summary>
	public class TerminologyRaw : ITerminology
	{
		public TerminologyRaw(ITerminology baseTerminology)
		{
		}

		public Thesaurus Thesaurus { get; } = new Thesaurus();
	}
}
