// What the ClearPopup shows: the level, the score and the grade (stars) reached.
public class ClearInfo
{
	public Data.Level level;
	public int score;
	public int currGrade;
}
