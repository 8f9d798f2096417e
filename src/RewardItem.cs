// What a RewardPopup shows.
public class RewardItem
{
	public REWARD_ITEM_TYPE Type;
	public int Count;
	public string Title;
	public string Description;
}
