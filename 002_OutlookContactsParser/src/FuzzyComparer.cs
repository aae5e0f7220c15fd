/*
 * Decides whether two words, or two lists of words, are close enough to count as the same name.
 * WordsAlmostEqual is the base test: it measures how much of each word lies past their shared
 * prefix. The list methods run that test on every pair of words into a matrix, then count how many
 * words on each side found at least one partner, so one word may pair with several.
 * SplitToAlphaNumericalStrings produces the word lists these methods expect.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using MSOUtil = Microsoft.Office.Core;

namespace OutlookContactsParser
{
	public sealed class FuzzyComparer
	{
		public static bool WordsAlmostEqual(string s1, string s2, int max_diff_in_symbols = 4, double max_diff_proportional = 0.25)
		{
			// Both null or empty counts as equal; if only s1 is empty, the nested test falls
			// through to the next check, which returns false.
			if (s1 == null || s1.Length == 0)
				if (s2 == null || s2.Length == 0)
					return true;

			if (s1 == null || s1.Length == 0)
				return false;

			if (s2 == null || s2.Length == 0)
				return false;

			int i;
			// i ends as the length of the shared prefix; the comparison is ordinal and
			// case-sensitive.
			for (i = 0; i < s1.Length && i < s2.Length && s1[i] == s2[i]; ++i) ;

			// Each word's unmatched tail must be shorter than max_diff_in_symbols and at most
			// max_diff_proportional of its length. Example: "colours" (7) and "colour" (6) share 6
			// characters, so the tails are 1/7 and 0/6 and both pass; "cat" and "car" share 2, and
			// the tail 1/3 = 0.33 fails.
			if ((s1.Length - i + 0.0) / s1.Length <= max_diff_proportional && s1.Length - i < max_diff_in_symbols
				&& (s2.Length - i + 0.0) / s2.Length <= max_diff_proportional && s2.Length - i < max_diff_in_symbols)
				return true;

			return false;
		}



		public static bool WordsListAlmostEqual(List<string> l1, List<string> l2, double equality_coeff = 0.65)
		{
			if (l1 == null)
				l1 = new List<string>();
			if (l2 == null)
				l2 = new List<string>();
			if (l1.Count + l2.Count == 0)
				return true;

			if (l2.Count == 0 || l1.Count == 0)
				return false;

			bool[,] matches = new bool[l1.Count, l2.Count];
			int i, j;
			for (i = 0; i < l1.Count; ++i)
			{
				for (j = 0; j < l2.Count; ++j)
					matches[i, j] = WordsAlmostEqual(l1[i], l2[j]);
			}
			// matchedInL1 counts words of l1 that match anything in l2, and matchedInL2 counts the
			// reverse; both ratios must reach equality_coeff. Example: [red, blue] against
			// [red, blue, green] gives 2/2 and 2/3 = 0.67, which passes 0.65.
			int matchedInL1 = 0;
			for (i = 0; i < l1.Count; ++i)
			{
				for (j = 0; j < l2.Count; ++j)
				{
					if (matches[i, j])
					{ 
						matchedInL1++;
						break;
					}
				}
			}
			int matchedInL2 = 0;
			for (j = 0; j < l2.Count; ++j)
			{
				for (i = 0; i < l1.Count; ++i)
				{
					if (matches[i, j])
					{ 
						matchedInL2 ++;
						break;
					}
				}
			}

			if (matchedInL1 / (double)l1.Count >= equality_coeff && matchedInL2 / (double)l2.Count >= equality_coeff)
				return true;

			return false;
		}



		public static bool WordsListInOther(List<string> inner, List<string> parent, double equality_coeff = 0.8)
		{
			if (inner == null)
				inner = new List<string>();
			if (parent == null)
				parent = new List<string>();
			// An empty inner list is never contained, and an empty parent gives zero matches, so
			// that also returns false.
			if (inner.Count == 0)
				return false;

			bool[,] matches = new bool[inner.Count, parent.Count];
			int i, j;
			for (i = 0; i < inner.Count; ++i)
			{
				for (j = 0; j < parent.Count; ++j)
					matches[i, j] = WordsAlmostEqual(inner[i], parent[j]);
			}
			int matchedInner = 0;
			for (i = 0; i < inner.Count; ++i)
			{
				for (j = 0; j < parent.Count; ++j)
				{
					if (matches[i, j])
					{
						matchedInner++;
						break;
					}
				}
			}

			// Only inner's coverage is checked, so extra words in parent do not matter.
			if (matchedInner / (double)inner.Count >= equality_coeff)
				return true;

			return false;
		}




		public static List<string> SplitToAlphaNumericalStrings(string s)
		{
			// Any character that is not a space, a digit, a Latin letter or a Cyrillic letter in
			// the А-я range becomes a separator, so "a-b, c" gives [a, b, c]. A null s makes
			// Regex.Replace throw.
			return new List<string>(Regex.Replace(s, "[^ А-Яа-яA-Za-z0-9]", " ").Split(null as char[], StringSplitOptions.RemoveEmptyEntries));
		}
	}
}
