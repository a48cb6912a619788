// Stand-in for the ArabicSupport package's ArabicFixer (not the package itself): the plain part
// of making Arabic text readable on a left-to-right renderer. The letters come in display order
// (reversed, each tashkeel mark kept after its letter, runs of digits and Latin letters kept in
// reading order), tashkeel marks are kept or dropped by the flag, and the digits 0-9 become
// Arabic-Indic digits by the flag. Left out: the contextual letter forms (isolated, initial,
// medial, final) and the lam-alef ligatures that a full shaper substitutes.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public static class ArabicFixer
	{
		public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
		{
			if (string.IsNullOrEmpty(str)) return str;
			// Clusters in reading order: a letter with its marks, or a whole left-to-right run.
			List<string> clusters = new List<string>();
			int i = 0;
			while (i < str.Length)
			{
				int start = i;
				if (IsLeftToRight(str[i]))
					do i++; while (i < str.Length && NextStrongIsLeftToRight(str, i));
				else
					i++;
				StringBuilder cluster = new StringBuilder();
				for (int k = start; k < i; k++)
					cluster.Append(useHinduNumbers && str[k] >= '0' && str[k] <= '9' ? (char)('\u0660' + str[k] - '0') : str[k]);
				for (; i < str.Length && IsTashkeel(str[i]); i++)
					if (showTashkeel) cluster.Append(str[i]);
				clusters.Add(cluster.ToString());
			}
			clusters.Reverse();
			return string.Concat(clusters);
		}

		static bool IsTashkeel(char c) { return (c >= '\u064B' && c <= '\u0652') || c == '\u0670'; }

		static bool IsLeftToRight(char c) { return char.IsDigit(c) || (char.IsLetter(c) && !(c >= '\u0600' && c <= '\u06FF')); }

		// Spaces and points between two left-to-right letters or digits stay inside their run.
		static bool NextStrongIsLeftToRight(string s, int i)
		{
			for (; i < s.Length; i++)
				if (char.IsLetterOrDigit(s[i])) return IsLeftToRight(s[i]);
			return false;
		}
	}
}
