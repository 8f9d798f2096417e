// What the FailPopup shows: the level and the score reached.
public class FailInfo
{
	public Data.Level level;
	public int score;
}
