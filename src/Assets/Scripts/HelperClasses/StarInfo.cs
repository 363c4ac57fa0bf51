/*
 * Holds a star's displayed data: the text lines it was built from (the first is its name),
 * building counts, biomass, income, populations, terraforming and the fleets present.
 * GetFriendlyFleets filters those fleets by owner, and the line methods format stats for display.
 */
using UnityEngine;

namespace HelperClasses
{
	public class StarInfo {

		private string name;
		public PlanetClass planetClass;
		public string[] textLines;
		public int batteries;
		public int acellerators;
		public int hives;
		public int spires;
		public float storedBiomass;
		public float totalBiomass;
		public float income;
		public float upkeep;
		public bool terraforming;
		public float howTerraformed;
		public StarScript owner;
		public float hiveDudes;
		public float spireDudes;
		public float hiveGrowth;
		public float spireGrowth;
		public float popCap;
		public bool underAttack;
		public AudioClip openSound;
		private Fleet[] fleets = new Fleet[0];

		/// <summary>
		/// lines needs at least one entry, since lines[0] becomes the name.
		/// </summary>
		public StarInfo(string[] lines)
		{
			name = lines[0];
			textLines = lines;
		}
		/// <summary>
		/// Collects matches into a full-size scratch array, then copies them into one sized to the
		/// match count, so no matches give an empty array.
		/// </summary>
		public Fleet[] GetFriendlyFleets(PlayerScript army)
		{
			Fleet[] theFleets = new Fleet[fleets.Length];
			int actualLength = 0;
			for (int i = 0; i < fleets.Length; i ++)
			{
				if (fleets[i].GetOwner() == army)
				{
					theFleets[actualLength] = fleets[i];
					actualLength++;
				}
			}
			Fleet[] caughtFleets = new Fleet[actualLength];
			for (int i = 0; i < caughtFleets.Length; i++)
			{
				caughtFleets[i] = theFleets[i];
			}
			return caughtFleets;
		}
		public Fleet[] GetFleets()
		{
			return fleets;
		}
		public void SetFleets(Fleet[] newfleets)
		{
			fleets = newfleets;
		}
		/// <summary>
		/// With 2 batteries and 10.4 stored of 50 total this returns ": 2 (10 / 50)".
		/// </summary>
		public string BiomassLine()
		{
			return ": " + batteries + " (" + Mathf.RoundToInt(storedBiomass) + " / " + Mathf.RoundToInt(totalBiomass) + ")";
		}
		public string IncomeLine()
		{
			return ": " + acellerators + " (" + Mathf.RoundToInt(income) + " / " + Mathf.RoundToInt(upkeep) + ")";
		}
		public string GetName()
		{
			return name;
		}
	}
}
