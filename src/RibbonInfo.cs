// What the RibbonPopup shows: the goals of a level (MISSION) or the clear celebration (COMPLETE).
public class RibbonInfo
{
	public RibbonType type;
	public Data.Level level;
}
