namespace HelperClasses
{
	/// <summary>
	/// PlayerScript keeps one reputation slot per value, mapped by name in its switches.
	/// </summary>
	public enum Faction
	{
		VIRALI, AMARIL, KALDOR
	}
}
