// Stand-in for the outside Aho-Corasick text search library, which the package registry does not serve.
using System.Collections.Generic;
using System.Linq;

namespace Ganss.Text
{
	/// <summary>
	/// One occurrence of a word: where it starts in the text, and the word as it was added.
	/// </summary>
	public class WordMatch
	{
		public int Index { get; set; }

		public string Word { get; set; }
	}

	/// <summary>
	/// Finds all occurrences of many words in one pass over a text: a trie of the words with failure
	/// links (the longest proper suffix that is also in the trie) and output links (the nearest such
	/// suffix that ends a word). Words may be added until the first search, which builds the links.
	/// With ignoreCase, characters are compared by their invariant lower case.
	/// </summary>
	public class AhoCorasick
	{
		private class Node
		{
			public readonly Dictionary<char, Node> Next = new Dictionary<char, Node>();
			public List<string> Words;
			public Node Fail;
			public Node Output;
		}

		private readonly Node root = new Node();
		private readonly bool ignoreCase;
		private bool built;

		public AhoCorasick(bool ignoreCase)
		{
			this.ignoreCase = ignoreCase;
		}

		public void Add(string word)
		{
			var node = root;
			foreach (var c in word)
			{
				if (!node.Next.TryGetValue(Fold(c), out var next))
					node.Next[Fold(c)] = next = new Node();
				node = next;
			}
			(node.Words = node.Words ?? new List<string>()).Add(word);
			built = false;
		}

		public List<WordMatch> Search(string text)
		{
			lock (root)
			{
				if (!built)
					Build();
			}
			var matches = new List<WordMatch>();
			var node = root;
			for (var i = 0; i < text.Length; i++)
			{
				node = Step(node, Fold(text[i]));
				for (var found = node.Words != null ? node : node.Output; found != null; found = found.Output)
					matches.AddRange(found.Words.Select(w => new WordMatch { Index = i - w.Length + 1, Word = w }));
			}
			return matches;
		}

		private char Fold(char c)
		{
			return ignoreCase ? char.ToLowerInvariant(c) : c;
		}

		private Node Step(Node node, char c)
		{
			Node next;
			while (!node.Next.TryGetValue(c, out next) && node != root)
				node = node.Fail;
			return next ?? root;
		}

		/// <summary>
		/// Sets the links breadth first, so a node's failure node is always done before the node.
		/// </summary>
		private void Build()
		{
			var queue = new Queue<Node>();
			foreach (var child in root.Next.Values)
			{
				child.Fail = root;
				child.Output = null;
				queue.Enqueue(child);
			}
			while (queue.Count > 0)
			{
				var node = queue.Dequeue();
				foreach (var pair in node.Next)
				{
					var child = pair.Value;
					child.Fail = Step(node.Fail, pair.Key);
					child.Output = child.Fail.Words != null ? child.Fail : child.Fail.Output;
					queue.Enqueue(child);
				}
			}
			built = true;
		}
	}
}
