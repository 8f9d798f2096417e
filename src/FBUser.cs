// A friend shown on an FBFriendCard.
public class FBUser
{
	public string Name;
}
