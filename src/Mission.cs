/*
 * Hides every mission target icon, then shows the one that matches the current level's goal.
 */
using UnityEngine;

public class Mission : MonoBehaviour
{
	public GameObject[] targets;

	public void UpdateMission()
	{
		for (int i = 0; i < this.targets.Length; i++)
		{
			this.targets[i].SetActive(false);
		}
		// The checks run in priority order, so a level with several flags shows only the first
		// match. Timer and move-limit levels come last and use slot 7, after spiral snow's slot 8,
		// so targets needs at least nine entries.
		if (JMFUtils.GM.CurrentLevel.isClearShadedGame)
		{
			this.targets[0].SetActive(true);
		}
		else if (JMFUtils.GM.CurrentLevel.isClearChocolateGame)
		{
			this.targets[1].SetActive(true);
		}
		else if (JMFUtils.GM.CurrentLevel.isGetTypesGame)
		{
			this.targets[2].SetActive(true);
		}
		else if (JMFUtils.GM.CurrentLevel.isTreasureGame)
		{
			this.targets[3].SetActive(true);
		}
		else if (JMFUtils.GM.CurrentLevel.isSpecialJewelGame)
		{
			this.targets[4].SetActive(true);
		}
		else if (JMFUtils.GM.CurrentLevel.isPenguinGame)
		{
			this.targets[5].SetActive(true);
		}
		else if (JMFUtils.GM.CurrentLevel.isYetiGame)
		{
			this.targets[6].SetActive(true);
		}
		else if (JMFUtils.GM.CurrentLevel.isClearSpiralSnowGame)
		{
			this.targets[8].SetActive(true);
		}
		else if (JMFUtils.GM.CurrentLevel.isTimerGame || JMFUtils.GM.CurrentLevel.isMaxMovesGame)
		{
			this.targets[7].SetActive(true);
		}
	}
}
