namespace HelperClasses
{
	public enum InfoType
	{
		STAR, BUILDMENU, RESMENU, MILMENU, FLEETMENU, FIGHTMENU
	}
}
