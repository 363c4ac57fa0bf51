/*
 * Hands out random names made of a prefix and a root, each drawn with UnityEngine's Random, which
 * never returns the top of the range. Every name handed out is kept in usedNames, so a name
 * already handed out is drawn again.
 */
using UnityEngine;

namespace HelperClasses
{
	public class StarNames {

		private string[] prefixes = {"Alpha", "Beta", "Gamma", "Delta", "Epsilon", "Zeta", "Eta", "Theta", "Iota", "Kappa", "Lambda", "Mu", "Nu", "Xi", "Omicron", "Pi", "Rho", "Sigma", "Tau", "Upsilon", "Phi", "Chi", "Psi", "Omega"};
		private string[] roots = {"Aquilae", "Arae", "Aurigae", "Bootis", "Cancri", "Carinae", "Centauri", "Ceti", "Cygni", "Draconis", "Eridani", "Geminorum", "Herculis", "Hydrae", "Leonis", "Librae", "Lyrae", "Orionis", "Pavonis", "Persei", "Pegasi", "Scorpii", "Tauri", "Velorum"};
		private string[] usedNames = new string[0];

		public StarNames()
		{
		}

		public string GetUnusedName()
		{
			string newName = prefixes[Random.Range(0, prefixes.Length)] + " " + roots[Random.Range(0, roots.Length)];
			// Half of the 24 × 24 = 576 pairs is 288, so once 288 names are used the first draw
			// gets the count appended: the 289th name ends in " 289".
			if (usedNames.Length >= prefixes.Length * roots.Length / 2)
			{
				newName += " " + (usedNames.Length + 1);
			}
			while (IsUsed(newName))
			{
				newName = prefixes[Random.Range(0, prefixes.Length)] + " " + roots[Random.Range(0, roots.Length)];
			}
			// The array grows by one on each call, copying every earlier name.
			string[] newUsed = new string[usedNames.Length + 1];
			for (int i = 0; i < newUsed.Length; i++)
			{
				if (i == usedNames.Length)
				{
					newUsed[i] = newName;
				}
				else
				{
					newUsed[i] = usedNames[i];
				}
			}
			usedNames = newUsed;
			return newName;
		}

		private bool IsUsed(string aName)
		{
			for (int i = 0; i < usedNames.Length; i++)
			{
				if (usedNames[i] == aName)
				{
					return true;
				}
			}
			return false;
		}
	}
}
