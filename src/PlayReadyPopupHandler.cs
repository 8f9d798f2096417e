/*
 * Pre-level popup that shows the level number, earned stars and up to four mission goals, and lets
 * the player pick boosters. On play it spends the selected boosters and passes them to
 * GameManager. OnEnterPopup clears the boosters and resets missionCount. ArrangeMission then fills
 * slots from the level's goals in a fixed order, and SettingMissionObject lays out as many slot
 * objects as were filled. A wink animation is scheduled 0.7 seconds after opening and cancelled on
 * close.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class PlayReadyPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    /// <summary>
    /// Number of mission slots. ArrangeMission stops adding goals once missionCount reaches it, and
    /// SettingMissionObject has layouts for 1 to 4 slots.
    /// </summary>
    private const int MAX_COUNT = 4;

    public tk2dTextMesh title;

    public GameObject[] stars;
    public GameObject[] missions;
    public tk2dSprite[] missionIcons;
    public tk2dTextMesh[] missionTexts;
    public tk2dUIToggleButton[] boosters;

    public TextMesh[] missionTitles;
    public tk2dTextMesh missionBriefing;

    public tk2dSpriteAnimator animator;

    /// <summary>
    /// Slots filled by ArrangeMission; it is both the next free slot index and the count passed to
    /// the layout.
    /// </summary>
    private int missionCount;
    /// <summary>
    /// True only between Scene.Lock and Scene.Unlock in OnClickPlay, while escape is ignored.
    /// </summary>
    private bool locked;
	#region IHandlerBase Implementations
	void Awake()
	{
		Director.InspectPublicField(this);
	}
	
	public void DoDataExchange()
	{
	}
	#endregion
	
	#region IPopupWnd Implementations
	public void OnEnterPopup(object param)
	{
        Debugger.Assert(param is Data.Level, "PlayReadyPopupHandler.OnEnterPopup : Param is wrong.");
        Data.Level level = (Data.Level)param;

        title.text = string.Format("LEVEL {0}", level.GlobalIndex);
        title.Commit();

        for (int i = 0; i < stars.Length; i++) {
            // A grade of 2 turns on stars 0 and 1 and hides the rest.
            stars[i].SetActive(i < level.record.Grade);
        }

        for (int i = 0; i < boosters.Length; i++) {
            boosters[i].IsOn = false;
        }

        // Must be zero before ArrangeMission, which fills slots starting from this index.
        missionCount = 0;
        ArrangeMission(level);

        SettingMissionObject();

        // Invoke goes by method name, so CancelInvoke in OnLeavePopup must use the same string.
        Invoke("PlayWinkAnimation", 0.7f);
        BMSoundHelper.Play("popup");
	}

	public void OnLeavePopup()
	{      
        CancelInvoke("PlayWinkAnimation");
        if (animator.IsPlaying("Wink"))
        {
            animator.Stop();
        }
	}
    #endregion

    void OnEscape()
    {
        // Only escape checks locked; the close button does not.
        if (locked == false) {
            Scene.ClosePopup(READY_RESULT.CLOSE);
        }
    }

    void OnClickClose(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_click");
        Scene.ClosePopup(READY_RESULT.CLOSE);
    }

    void OnToggleBooster(tk2dUIToggleButton toggleButton)
    {
        BMSoundHelper.Play("button_click");
    }

    void OnClickPlay(tk2dUIItem item)
    {
		Scene.Lock ();
        locked = true;
        for (int i = 0; i < boosters.Length; i++)
        {
            if (boosters[i].IsOn)
            {
                // The booster type comes from a BoosterItem two transforms above the toggle and is
                // lower-cased for the wallet, so type BOMB spends one "bomb".
                string type = boosters[i].transform.parent.parent.GetComponent<BoosterItem>().type.ToString();
                PriveLio.Wallet.Use(type.ToLower(), 1);
            }
        }
        // The wallet is saved once, after all selected boosters are used.
        PriveLio.Wallet.Save();

        // The first three toggles map by position to EquipItems' first three arguments, and the
        // fourth argument is always false.
        GameManager.EquipItems(boosters[0].IsOn, boosters[1].IsOn, boosters[2].IsOn, false);
		Scene.Unlock ();
        // locked is cleared before closing, so escape works again on the next open.
        locked = false;

        Scene.ClosePopup(READY_RESULT.PLAY);
        BMSoundHelper.Play("button_click");
	}
	
	void OnClickHowToPlay()
	{
        BMSoundHelper.Play("button_click");
        Scene.ShowPopup("HowToPlayPopup");
	}
	
	#region Data Process
	private void ArrangeMission(Data.Level level)
	{
        Debugger.Assert(level != null, "PlayReadyPopupHandler.ArrangeMission : Level is null.");

        // Every call resets the slots: the briefing is hidden, every icon is shown at scale 1 and
        // the titles are hidden, so nothing is left over from the previous level.
        missionBriefing.gameObject.SetActive(false);

        for (int i = 0; i < missionIcons.Length; i++) {
            missionIcons[i].transform.localScale = Vector3.one;
            missionIcons[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < missionTexts.Length; i++) {
            missionTitles[i].gameObject.SetActive(false);
        }



        // Goals take slots in this fixed order, and the method returns as soon as four are used,
        // dropping later goals. For example, shade, cage and three colours fill slots 0 and 1, two
        // colours take slots 2 and 3, and the third colour is dropped.
        if (level.isClearShadedGame) {
            if (missionCount >= MAX_COUNT) {
                return;
            }

            missionIcons[missionCount].spriteName = "mission_bgice";
            missionIcons[missionCount].transform.localScale = Vector3.one * 0.9f;
            missionTexts[missionCount].text = level.ShadeCount.ToString();
            missionTexts[missionCount].Commit();
            ++missionCount;
        }

        if (level.isClearChocolateGame) {
            if (missionCount >= MAX_COUNT) {
                return;
            }

            missionIcons[missionCount].spriteName = "mission_snowman";
            missionIcons[missionCount].transform.localScale = Vector3.one * 0.9f;
            missionTexts[missionCount].text = level.SnowmanCount.ToString();
            missionTexts[missionCount].Commit();
            ++missionCount;
        }

        if (level.isClearSpiralSnowGame) {
            if (missionCount >= MAX_COUNT) {
                return;
            }

            // Unlike the other single goals, the spiral-snow icon keeps scale 1.
            missionIcons[missionCount].spriteName = "mission_spiralsnow";
            missionTexts[missionCount].text = level.spiralSnowCollectGoal.ToString();
            missionTexts[missionCount].Commit();
            ++missionCount;
        }

        if (level.isClearCageGame) {
            if (missionCount >= MAX_COUNT) {
                return;
            }

            missionIcons[missionCount].spriteName = "mission_cage";
            missionIcons[missionCount].transform.localScale = Vector3.one * 0.9f;
            missionTexts[missionCount].text = level.CageCount.ToString();
            missionTexts[missionCount].Commit();
            ++missionCount;
        }

        if (level.isClearSnowGame) {
            if (missionCount >= MAX_COUNT) {
                return;
            }

            missionIcons[missionCount].spriteName = "mission_snow";
            missionIcons[missionCount].transform.localScale = Vector3.one * 0.9f;
            missionTexts[missionCount].text = level.SnowCount.ToString();
            missionTexts[missionCount].Commit();
            ++missionCount;
        }

        if (level.isGetTypesGame) {
            // Each colour index with a positive count takes one slot, and zero or negative counts
            // are skipped. For example, {0,5,0,3} shows yellow 5 in one slot and blue 3 in the
            // next.
            for (int i = 0; i < level.numToGet.Length; i++) {
                if (missionCount >= MAX_COUNT) {
                    return;
                }

                if (level.numToGet[i] <= 0) {
                    continue;
                }

                missionIcons[missionCount].spriteName = GetBlockName(i);
                missionTexts[missionCount].text = level.numToGet[i].ToString();
                missionTexts[missionCount].Commit();
                ++missionCount;
            }
        }

        if (level.isTreasureGame) {
            if (level.icePop > 0) {
                if (missionCount >= MAX_COUNT) {
                    return;
                }

                missionIcons[missionCount].spriteName = "mission_collect_01";
                missionTexts[missionCount].text = level.icePop.ToString();
                missionTexts[missionCount].Commit();
                ++missionCount;
            }

            if (level.icecreamCone > 0) {
                if (missionCount >= MAX_COUNT) {
                    return;
                }

                missionIcons[missionCount].spriteName = "mission_collect_02";
                missionTexts[missionCount].text = level.icecreamCone.ToString();
                missionTexts[missionCount].Commit();
                ++missionCount;
            }
        }

        if (level.isSpecialJewelGame) {
            // Special jewels follow the same rule as colours, with GetSJName choosing the icon.
            for (int i = 0; i < level.specialJewels.Length; i++) {
                if (missionCount >= MAX_COUNT) {
                    return;
                }

                if (level.specialJewels[i] <= 0) {
                    continue;
                }

                missionIcons[missionCount].spriteName = GetSJName(i);
                missionTexts[missionCount].text = level.specialJewels[i].ToString();
                missionTexts[missionCount].Commit();
                ++missionCount;
            }
        }

        if (level.isPenguinGame) {
            if (missionCount >= MAX_COUNT) {
                return;
            }

            missionIcons[missionCount].spriteName = "mission_penguin";
            missionIcons[missionCount].transform.localScale = Vector3.one * 0.9f;
            missionTexts[missionCount].text = level.numberOfPenguin.ToString();
            missionTexts[missionCount].Commit();
            ++missionCount;
        }

        if (level.isYetiGame) {
            // Yeti levels show the briefing text instead of a slot, so missionCount does not
            // change.
            missionBriefing.gameObject.SetActive(true);
        }

        // Basic mode means none of the goal flags above is set, so missionCount is still 0 here.
        // The score target then takes slot 0 as text, with its icon hidden and its title shown.
        if (IsBasicMode(level)) {
            if (level.isTimerGame || level.isMaxMovesGame) {
                missionIcons[missionCount].gameObject.SetActive(false);

                missionTitles[missionCount].gameObject.SetActive(true);

                missionTexts[missionCount].text = level.scoreToReach[0].ToString();
                missionTexts[missionCount].Commit();
                ++missionCount;

                // Scores longer than five characters get a smaller scale: "100000" uses 0.65 and
                // "50000" uses 0.7.
                if (missionTexts[missionCount - 1].text.Length > 5) {
                    missionTexts[missionCount - 1].scale = new Vector3(0.65f, 0.65f, 1f);
                }
                else {
                    missionTexts[missionCount - 1].scale = new Vector3(0.7f, 0.7f, 1f);
                }
            }
        }
    }

	/// <summary>
	/// Maps colour index 0 to 5 to a block sprite name; any other index returns null.
	/// </summary>
	private string GetBlockName(int index)
	{
		switch (index) {
			case 0 : return "block_red";
			case 1 : return "block_yellow";
			case 2 : return "block_green";
			case 3: return "block_blue";
			case 4 : return "block_purple";
			case 5: return "block_orange";
			default : return null;
		}
	}
	
	/// <summary>
	/// Maps special-jewel index 0 to 8 to an icon sprite name; any other index returns null.
	/// </summary>
	private string GetSJName(int index)
	{
		switch (index) {
			 case 0 : return "h_green";
			 case 1 : return "mission_l_l";
			 case 2 : return "mission_b_l";
			 case 3 : return "h_green";
			 case 4 : return "bomb_green";
			 case 5 : return "mission_b_b";
			 case 6 : return "bomb_green";
			 case 7 : return "rainbow";
			 case 8 : return "mission_rb_rb";
			 default : return null;
		}
	}
	
	private void SettingMissionObject()
	{
		// Every slot is hidden first, so only the first missionCount slots end up visible.
		for (int i=0; i<missions.Length; i++) {
			missions[i].SetActive(false);
		}
		
		// One slot sits centred, two sit at x -1 and 1, three at -2, 0 and 2, and four spread from
		// -3 to 3, two units apart. A count of zero leaves every slot hidden.
		switch (missionCount) {
			case 1:
                missions[0].transform.localPosition = new Vector3(0f, 0f, 0f);
			    missions[0].SetActive(true);
			break;
			case 2:
			    missions[0].transform.localPosition = new Vector3(-1f, 0f, 0f);
			    missions[0].SetActive(true);
                missions[1].transform.localPosition = new Vector3(1f, 0f, 0f);
			    missions[1].SetActive(true);
			break;
			case 3:
			    missions[0].transform.localPosition = new Vector3(-2f, 0f, 0f);
			    missions[0].SetActive(true);
                missions[1].transform.localPosition = new Vector3(0f, 0f, 0f);
			    missions[1].SetActive(true);
			    missions[2].transform.localPosition = new Vector3(2f, 0f, 0f);
			    missions[2].SetActive(true);
			break;
			case 4:
			    missions[0].transform.localPosition = new Vector3(-3f, 0f, 0f);
			    missions[0].SetActive(true);
                missions[1].transform.localPosition = new Vector3(1f, 0f, 0f);
			    missions[1].SetActive(true);
			    missions[2].transform.localPosition = new Vector3(-1f, 0f, 0f);
			    missions[2].SetActive(true);
			    missions[3].transform.localPosition = new Vector3(3f, 0f, 0f);
			    missions[3].SetActive(true);
            break;
            default:
                Debugger.Assert(missionCount <= MAX_COUNT);
                break;
        }
	}
	
	private void PlayWinkAnimation()
	{
		animator.Play("Wink");
	}

    #endregion

    #region Helper Methods
    /// <summary>
    /// True only when none of the ten goal flags is set; the caller checks the timer and move flags
    /// separately.
    /// </summary>
    private bool IsBasicMode(Data.Level level) {
        if (level.isClearShadedGame) {
            return false;
        }

        if (level.isClearChocolateGame) {
            return false;
        }

        if (level.isClearSpiralSnowGame) {
            return false;
        }
        
        if (level.isClearCageGame) {
            return false;
        }

        if (level.isClearSnowGame) {
            return false;
        }

        if (level.isGetTypesGame) {
            return false;
        }

        if (level.isTreasureGame) {
            return false;
        }

        if (level.isSpecialJewelGame) {
            return false;
        }

        if (level.isPenguinGame) {
            return false;
        }

        if (level.isYetiGame) {
            return false;
        }

        return true;
    }
    #endregion
}
