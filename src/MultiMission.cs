/*
 * Builds and updates the mission panel: up to four slot objects, each showing an objective icon
 * and a remaining count. FillSlots reads the current level's objective flags in a fixed order and
 * fills slots one after another. For each slot it records a string key in targetMode and, for most
 * objective kinds, subscribes a JMFRelay handler. SettingTargetObject then arranges the active
 * slots, and each handler finds its slot by key, rewrites the number and swaps in the complete
 * icon at zero, with AnimateGain adding a pulse and a sound. GetTargetPosition and IsContainTarget
 * map other code's item names to these keys, so their answers reflect the most recent
 * UpdateMission.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using PriveLio.Diagnostics;

public class MultiMission : MonoBehaviour
{
    /// <summary>
    /// Slot capacity. FillSlots stops adding slots at this count, and SettingTargetObject has one
    /// layout case for each count from 1 up to it. Raising it needs a larger multiTargets array as
    /// well as new layout cases.
    /// </summary>
    private const int MAX_COUNT = 4;

    /// <summary>
    /// Slot objects, filled in order from index 0. Each one needs children named Icon, Count and
    /// CompleteIcon, and up to MAX_COUNT elements are indexed directly.
    /// </summary>
    public GameObject[] multiTargets;
    /// <summary>
    /// Shown only in the score-only mode that FillSlots reports to SettingTargetObject, and hidden
    /// in every other case.
    /// </summary>
    public GameObject scoreLabel;

    /// <summary>
    /// One key per filled slot, in slot order: entry i names the objective shown by
    /// multiTargets[i], so a key's list position is its slot index. Keys are fixed names such as
    /// ICE or PENGUIN, or a prefix plus the source array index for jewels, special jewels and yeti
    /// blocks.
    /// </summary>
    private List<string> targetMode = new List<string>();

    /// <summary>
    /// Rebuilds the whole panel. It can be called again, because FillSlots first detaches the
    /// handlers and clears the keys.
    /// </summary>
    public void UpdateMission()
    {
        // After this call targetMode holds at most MAX_COUNT keys, because each key is added
        // together with a slot increment that is checked against the cap.
        FillSlots();
        // The early returns once four slots are full skip the layout at the end of FillSlots.
        if (targetMode.Count >= MAX_COUNT)
            SettingTargetObject(false);
    }

    /// <summary>
    /// Walks the objective kinds in a fixed order: ice, snowman, spiral snow, cage, snow, jewel
    /// colours, ingredients, special jewels, penguin, yeti, then score. When more than four slots
    /// would apply, the later kinds get none. Each kind activates the next slot, sets its icon and
    /// starting count, records its key and, for most kinds, subscribes its update handler.
    /// </summary>
    private void FillSlots()
    {
        // Detaching first stops a second UpdateMission from attaching each handler again. Without
        // it, every update would run the same handler twice.
        DeleteEvent();
        // Clearing resets which objective owns which slot, so later key lookups see only this
        // build.
        targetMode.Clear();

        // 목표 갯수
        int targetCount = 0;
        // spriteName and count are scratch values that each branch overwrites before calling
        // SetTargetInfo.
        string spriteName = string.Empty;
        int count = 0;
        // Set only when the score slot is added. It is passed to SettingTargetObject to decide
        // whether scoreLabel is shown.
        bool isBasicMode = false;

        // bgice
        if (JMFUtils.GM.CurrentLevel.isClearShadedGame)
        {
            // Each early return once four slots are full skips the rest; UpdateMission lays the
            // slots out then.
            if (targetCount >= MAX_COUNT)
                return;
            multiTargets[targetCount].SetActive(true);
            targetMode.Add("ICE");
            spriteName = "mission_bgice";
            // The starting number is the game manager's ShadedCount, the same value
            // OnChangeRemainShade rereads on each update.
            count = JMFUtils.GM.ShadedCount;
            SetTargetInfo(multiTargets[targetCount], spriteName, count);
            JMFRelay.OnChangeRemainShadeForDisplay += OnChangeRemainShade;
            targetCount++;
        }

        // chocolate
        if (JMFUtils.GM.CurrentLevel.isClearChocolateGame)
        {
            if (targetCount >= MAX_COUNT)
                return;
            multiTargets[targetCount].SetActive(true);
            targetMode.Add("SNOWMAN");
            spriteName = "mission_snowman";
            // The starting number is the static TotalCount kept by the Snowman class. Cage and
            // snow below read their own classes' totals in the same way, so those totals are read
            // as they stand when this runs.
            count = Snowman.TotalCount;
            SetTargetInfo(multiTargets[targetCount], spriteName, count);
            JMFRelay.OnChangeRemainSnowman += OnChangeRemainSnowman;
            targetCount++;
        }

        // spiralSnow
        if (JMFUtils.GM.CurrentLevel.isClearSpiralSnowGame)
        {
            if (targetCount >= MAX_COUNT)
                return;
            multiTargets[targetCount].SetActive(true);
            targetMode.Add("SPIRALSNOW");
            spriteName = "mission_spiralsnow";
            // Shows the full collection goal at first. The handler later shows the goal minus the
            // amount collected.
            count = JMFUtils.GM.CurrentLevel.spiralSnowCollectGoal;
            SetTargetInfo(multiTargets[targetCount], spriteName, count);
            JMFRelay.OnChangeRemainSpiralSnow += OnChangeRemainSpiralSnow;
            targetCount++;
        }

        // cage
        if (JMFUtils.GM.CurrentLevel.isClearCageGame)
        {
            if (targetCount >= MAX_COUNT)
                return;
            multiTargets[targetCount].SetActive(true);
            targetMode.Add("CAGE");
            spriteName = "mission_cage";
            count = CagePanel.TotalCount;
            SetTargetInfo(multiTargets[targetCount], spriteName, count);
            JMFRelay.OnChangeRemainCage += OnChangeRemainCage;
            targetCount++;
        }

        // snow
        if (JMFUtils.GM.CurrentLevel.isClearSnowGame)
        {
            if (targetCount >= MAX_COUNT)
                return;
            multiTargets[targetCount].SetActive(true);
            targetMode.Add("SNOW");
            spriteName = "mission_snow";
            count = SnowPanel.TotalCount;
            SetTargetInfo(multiTargets[targetCount], spriteName, count);
            JMFRelay.OnChangeRemainSnow += OnChangeRemainSnow;
            targetCount++;
        }

        // gettypes
        if (JMFUtils.GM.CurrentLevel.isGetTypesGame)
        {
            if (targetCount >= MAX_COUNT)
                return;

            // Counts the jewel slots added. The collect handler is attached only when at least one
            // colour has a positive goal.
            int isSet = 0;
            // Advances on both paths, so it always equals i when a key is built. For example,
            // numToGet {0, 5, 0, 3} yields keys JEWEL1 and JEWEL3 in two consecutive slots,
            // matching the colour index that OnCollectJewel receives.
            int missionCount = 0;
            for (int i = 0; i < JMFUtils.GM.CurrentLevel.numToGet.Length; i++)
            {
                // Colours with a zero or negative goal get no slot.
                if (JMFUtils.GM.CurrentLevel.numToGet[i] <= 0)
                {
                    missionCount++;
                    continue;
                }

                multiTargets[targetCount].SetActive(true);
                // Indices 0 to 5 map to a colour sprite. Any other index gives an empty name, and
                // SetTargetInfo then hides the icon.
                spriteName = GetJewelSpriteName(i);
                count = JMFUtils.GM.CurrentLevel.numToGet[i];
                targetMode.Add("JEWEL" + missionCount);
                SetTargetInfo(multiTargets[targetCount], spriteName, count);

                isSet++;
                targetCount++;
                missionCount++;

                // Breaking instead of returning still lets the subscription below run for the
                // colours already placed.
                if (targetCount >= MAX_COUNT)
                    break;
            }
            if (isSet > 0)
            {
                JMFRelay.OnCollectJewel += OnCollectJewel;
            }
        }

        // ingredient (IcePop, IcecreamCone)
        if (JMFUtils.GM.CurrentLevel.isTreasureGame)
        {
            if (targetCount >= MAX_COUNT)
                return;

            // Ice pop and ice-cream cone are placed separately, and each only when its level goal
            // is positive.
            int isSet = 0;

            // IcePop
            int icePop = JMFUtils.GM.CurrentLevel.icePop;
            if (icePop > 0)
            {
                multiTargets[targetCount].SetActive(true);
                spriteName = "mission_collect_01";
                count = icePop;
                targetMode.Add("INGREDIENT_ICEPOP");
                SetTargetInfo(multiTargets[targetCount], spriteName, count);
                isSet++;
                targetCount++;
            }

            // When the ice pop filled the last slot, the handler is still attached before
            // returning, so that slot keeps updating.
            if (targetCount >= MAX_COUNT)
            {
                // Attaches only when the event has no handler at all, so the two paths that reach
                // a subscription do not attach it twice within one build.
                if (JMFRelay.OnCollectTreasureForDisplay == null)
                {
                    JMFRelay.OnCollectTreasureForDisplay += OnCollectTreasureForDisplay;
                }
                return;
            }

            // IcecreamCone
            int icecreamCone = JMFUtils.GM.CurrentLevel.icecreamCone;
            if (icecreamCone > 0)
            {
                multiTargets[targetCount].SetActive(true);
                spriteName = "mission_collect_02";
                count = icecreamCone;
                targetMode.Add("INGREDIENT_ICECREAMCONE");
                SetTargetInfo(multiTargets[targetCount], spriteName, count);
                isSet++;
                targetCount++;
            }

            // Reached even when neither ingredient goal is positive. The handler then finds no
            // slot for its key and returns.
            if (JMFRelay.OnCollectTreasureForDisplay == null)
            {
                JMFRelay.OnCollectTreasureForDisplay += OnCollectTreasureForDisplay;
            }
        }

        // specialJewels
        if (JMFUtils.GM.CurrentLevel.isSpecialJewelGame)
        {
            if (targetCount >= MAX_COUNT)
                return;

            int isSet = 0;
            int missionCount = 0;
            for (int i = 0; i < JMFUtils.GM.CurrentLevel.specialJewels.Length; i++)
            {
                if (JMFUtils.GM.CurrentLevel.specialJewels[i] <= 0)
                {
                    missionCount++;
                    continue;
                }

                multiTargets[targetCount].SetActive(true);
                // The array index is cast to SJ_COMBINE_TYPE, so the array order follows that
                // enum's order. OnCollectSpecialJewel rebuilds the same SPECIAL_JEWEL plus index
                // key from the enum value.
                spriteName = GetJewelSpriteName((SJ_COMBINE_TYPE)i);
                count = JMFUtils.GM.CurrentLevel.specialJewels[i];
                targetMode.Add("SPECIAL_JEWEL" + missionCount);
                SetTargetInfo(multiTargets[targetCount], spriteName, count);

                isSet++;
                targetCount++;
                missionCount++;

                if (targetCount >= MAX_COUNT)
                    break;
            }

            if (isSet > 0)
            {
                JMFRelay.OnCollectSpecialJewel += OnCollectSpecialJewel;
            }
        }

        // penguin
        if (JMFUtils.GM.CurrentLevel.isPenguinGame)
        {
            if (targetCount >= MAX_COUNT)
                return;
            multiTargets[targetCount].SetActive(true);
            targetMode.Add("PENGUIN");
            spriteName = "mission_penguin";
            count = JMFUtils.GM.CurrentLevel.numberOfPenguin;
            SetTargetInfo(multiTargets[targetCount], spriteName, count);
            JMFRelay.OnChangeRemainPenguinForDisplay += OnChangeRemainPenguinForDisplay;
            targetCount++;
        }

        // yeti
        if (JMFUtils.GM.CurrentLevel.isYetiGame)
        {
            if (targetCount >= MAX_COUNT)
                return;

            int isSet = 0;
            int missionCount = 0;
            for (int i = 0; i < JMFUtils.GM.CurrentLevel.yetiAttackBlocks.Length; i++)
            {
                if (!JMFUtils.GM.CurrentLevel.yetiAttackBlocks[i])
                {
                    missionCount++;
                    continue;
                }

                multiTargets[targetCount].SetActive(true);
                spriteName = GetYetiAttackBlockSpriteName((YETI_ATTACK_BLOCK_TYPE)i);
                // Yeti slots show only an icon: a count of -1 makes SetTargetInfo leave the count
                // text empty. Their keys are YETI plus the enabled entry's index, and this branch
                // attaches no handler.
                count = -1;
                targetMode.Add("YETI" + missionCount);
                SetTargetInfo(multiTargets[targetCount], spriteName, count);

                isSet++;
                targetCount++;
                missionCount++;

                if (targetCount >= MAX_COUNT)
                    break;
            }
        }

        // IsBasicMode is true only when none of the objective flags above is set. So targetCount
        // is 0 here, and the score slot, if added, is the only one.
        if (IsBasicMode())
        {
            // timerClock, limitedCombo 모드(퍼즐 하단에 Score를 출력한다.)
            if (JMFUtils.GM.CurrentLevel.isTimerGame || JMFUtils.GM.CurrentLevel.isMaxMovesGame)
            {
                if (targetCount >= MAX_COUNT)
                    return;

                multiTargets[targetCount].SetActive(true);
                targetMode.Add("SCORE");
                spriteName = string.Empty;
                // Uses the first entry of scoreToReach and formats it with N0, so thousands are
                // grouped; for example, 12000 shows as 12,000 under an English culture. The empty
                // sprite name hides the icon.
                count = JMFUtils.GM.CurrentLevel.scoreToReach[0];
                SetTargetInfo(multiTargets[targetCount], spriteName, count, "N0");
                targetCount++;
                isBasicMode = true;
            }
        }

        // Reached only when the panel did not fill up. It lays out however many slots were filled,
        // including zero.
        SettingTargetObject(isBasicMode);
    }

    /// <summary>
    /// Resets a slot for a new objective. With countFormat, the number is formatted and sits at y
    /// 0. Without it, the number sits lower at y -0.32, and a count of zero or less leaves the text
    /// empty, which the yeti slots rely on. The complete icon is hidden, so a slot that earlier
    /// showed a finished objective starts clean.
    /// </summary>
    public void SetTargetInfo(GameObject target, string iconName, int targetCount, string countFormat = "")
    {
        // Icon
        tk2dSprite icon = target.transform.Find("Icon").GetComponent<tk2dSprite>();
        if (iconName != string.Empty)
        {
            icon.SetSprite(iconName);
            icon.gameObject.SetActive(true);
            // The scale depends on the sprite name, not on the objective kind, so a yeti slot that
            // reuses a mission sprite gets that sprite's scale.
            icon.transform.localScale = Vector3.one * GetIconScaleByName(iconName);
        }
        else
        {
            icon.gameObject.SetActive(false);
        }

        // Count
        tk2dTextMesh count = target.transform.Find("Count").GetComponent<tk2dTextMesh>();
        if (countFormat != string.Empty)
        {
            count.text = targetCount.ToString(countFormat);
            count.transform.localPosition = new Vector3(0.24f, 0.0f, -1.0f);
        }
        else
        {
            if (targetCount > 0)
            {
                count.text = targetCount.ToString();
                count.transform.localPosition = new Vector3(0.24f, -0.32f, -1.0f);
            }
            else
            {
                count.text = string.Empty;
            }
        }
        // Activated in every case because a handler hides the count when an objective in this slot
        // completes.
        count.gameObject.SetActive(true);

        // CompleteIcon
        GameObject completeIcon = target.transform.Find("CompleteIcon").gameObject;
        completeIcon.SetActive(false);
    }

    /// <summary>
    /// Icon scale per sprite: 0.8 for ice, snowman, cage, snow and penguin, and 0.88 for the two
    /// ingredient sprites. Any name not listed gets 1.0, including the jewel colours, special jewel
    /// sprites and mission_spiralsnow.
    /// </summary>
    private float GetIconScaleByName(string iconName)
    {
        if (iconName == "mission_bgice")
            return 0.8f;

        if (iconName == "mission_snowman")
            return 0.8f;

        if (iconName == "mission_cage")
            return 0.8f;

        if (iconName == "mission_snow")
            return 0.8f;

        if (iconName == "mission_collect_01")
            return 0.88f;

        if (iconName == "mission_collect_02")
            return 0.88f;

        if (iconName == "mission_penguin")
            return 0.8f;

        return 1.0f;
    }

    #region GetTargetPosition
    /// <summary>
    /// Returns the world position of a slot's icon. itemName is one of the game-side names mapped
    /// below, and index selects a jewel or special jewel by its level-array index, matching the
    /// keys FillSlots built. The objective needs a slot in the current build; IsContainTarget
    /// answers that.
    /// </summary>
    public Vector3 GetTargetPosition(string itemName, int index = -1)
    {
        Vector3 pos = Vector3.zero;
        GameObject targetObject = null;
        if (itemName == "Penguin")
        {
            targetObject = GetTargetObject("PENGUIN");
        }
        else if (itemName == "IcePop")
        {
            targetObject = GetTargetObject("INGREDIENT_ICEPOP");
        }
        else if (itemName == "IcecreamCone")
        {
            targetObject = GetTargetObject("INGREDIENT_ICECREAMCONE");
        }
        else if (itemName == "Shaded")
        {
            targetObject = GetTargetObject("ICE");
        }
        else if (itemName == "Jewel")
        {
            targetObject = GetTargetObject("JEWEL" + index);
        }
        else if (itemName == "SpecialJewel")
        {
            targetObject = GetTargetObject("SPECIAL_JEWEL" + index);
        }
        else if (itemName == "SpiralSnow")
        {
            targetObject = GetTargetObject("SPIRALSNOW");
        }
        else if (itemName == "Snowman")
        {
            targetObject = GetTargetObject("SNOWMAN");
        }
        else if (itemName == "Cage")
        {
            targetObject = GetTargetObject("CAGE");
        }
        else if (itemName == "Snow")
        {
            targetObject = GetTargetObject("SNOW");
        }

        // transform.position is in world space, unlike the localPosition used to lay the slots
        // out.
        tk2dSprite icon = targetObject.transform.Find("Icon").GetComponent<tk2dSprite>();
        pos = icon.transform.position;
        return pos;
    }
    #endregion

    #region IsContainTarget
    /// <summary>
    /// True when the objective named by itemName owns a slot in the current build.
    /// </summary>
    public bool IsContainTarget(string itemName, int index = -1)
    {
        string targetName = ChangeTargetName(itemName, index);
        return targetMode.Contains(targetName);
    }

    /// <summary>
    /// Maps a game-side item name to a targetMode key, using the same table as GetTargetPosition.
    /// index is appended only for Jewel and SpecialJewel. Any other name is returned unchanged, so
    /// a key such as SCORE passes straight through.
    /// </summary>
    private string ChangeTargetName(string itemName, int index)
    {
        if (itemName == "Penguin")
        {
            itemName = "PENGUIN";
        }
        else if (itemName == "IcePop")
        {
            itemName = "INGREDIENT_ICEPOP";
        }
        else if (itemName == "IcecreamCone")
        {
            itemName = "INGREDIENT_ICECREAMCONE";
        }
        else if (itemName == "Shaded")
        {
            itemName = "ICE";
        }
        else if (itemName == "Jewel")
        {
            itemName = "JEWEL" + index;
        }
        else if (itemName == "SpecialJewel")
        {
            itemName = "SPECIAL_JEWEL" + index;
        }
        else if (itemName == "SpiralSnow")
        {
            itemName = "SPIRALSNOW";
        }
        else if (itemName == "Snowman")
        {
            itemName = "SNOWMAN";
        }
        else if (itemName == "Cage")
        {
            itemName = "CAGE";
        }
        else if (itemName == "Snow")
        {
            itemName = "SNOW";
        }

        return itemName;
    }
    #endregion

    #region Delete Event
    /// <summary>
    /// Removes this object's handler from each of the nine relay events that FillSlots can
    /// subscribe to.
    /// </summary>
    public void DeleteEvent()
    {
        if (JMFRelay.OnChangeRemainShadeForDisplay != null)
        {
            JMFRelay.OnChangeRemainShadeForDisplay -= OnChangeRemainShade;
        }
        if (JMFRelay.OnChangeRemainSnowman != null)
        {
            JMFRelay.OnChangeRemainSnowman -= OnChangeRemainSnowman;
        }
        if (JMFRelay.OnChangeRemainSpiralSnow != null)
        {
            JMFRelay.OnChangeRemainSpiralSnow -= OnChangeRemainSpiralSnow;
        }
        if (JMFRelay.OnChangeRemainCage != null)
        {
            JMFRelay.OnChangeRemainCage -= OnChangeRemainCage;
        }
        if (JMFRelay.OnChangeRemainSnow != null)
        {
            JMFRelay.OnChangeRemainSnow -= OnChangeRemainSnow;
        }
        if (JMFRelay.OnCollectJewel != null)
        {
            JMFRelay.OnCollectJewel -= OnCollectJewel;
        }
        if (JMFRelay.OnCollectTreasureForDisplay != null)
        {
            JMFRelay.OnCollectTreasureForDisplay -= OnCollectTreasureForDisplay;
        }
        if (JMFRelay.OnCollectSpecialJewel != null)
        {
            JMFRelay.OnCollectSpecialJewel -= OnCollectSpecialJewel;
        }
        if (JMFRelay.OnChangeRemainPenguinForDisplay != null)
        {
            JMFRelay.OnChangeRemainPenguinForDisplay -= OnChangeRemainPenguinForDisplay;
        }
    }
    #endregion

    #region Event
    /// <summary>
    /// Takes no argument and rereads ShadedCount from the game manager. Every handler follows the
    /// same steps: find the slot by key, return if this build gave it none, write the number and
    /// pulse it. At zero or below, it then hides the count, shows the complete icon and pulses that
    /// as well.
    /// </summary>
    private void OnChangeRemainShade()
    {
        GameObject targetObject = GetTargetObject("ICE");
        Debugger.Assert(targetObject != null);
        if (targetObject == null)
        {
            return;
        }

        int remainCount = JMFUtils.GM.ShadedCount;

        tk2dTextMesh count = targetObject.transform.Find("Count").GetComponent<tk2dTextMesh>();
        count.text = remainCount.ToString();
        GameObject completeIcon = targetObject.transform.Find("CompleteIcon").gameObject;

        // The count pulse also plays on the completing update, so both the goal and goal_complete
        // sounds play then.
        AnimateGain(count.gameObject);

        if (remainCount <= 0)
        {
            completeIcon.gameObject.SetActive(true);
            count.gameObject.SetActive(false);
            AnimateGain(completeIcon.gameObject, true);
        }
    }

    /// <summary>
    /// The snowman count arrives as the argument and is shown unclamped.
    /// </summary>
    private void OnChangeRemainSnowman(int snowmanCount)
    {
        GameObject targetObject = GetTargetObject("SNOWMAN");
        Debugger.Assert(targetObject != null);
        if (targetObject == null)
        {
            return;
        }

        tk2dTextMesh count = targetObject.transform.Find("Count").GetComponent<tk2dTextMesh>();
        GameObject completeIcon = targetObject.transform.Find("CompleteIcon").gameObject;
        count.text = snowmanCount.ToString();

        AnimateGain(count.gameObject);

        if (snowmanCount <= 0)
        {
            completeIcon.gameObject.SetActive(true);
            count.gameObject.SetActive(false);
            AnimateGain(completeIcon.gameObject, true);
        }
    }

    /// <summary>
    /// Ignores the argument and computes the remainder as the goal minus the manager's collected
    /// count; for example, a goal of 10 with 7 collected shows 3. Completion is judged by the
    /// collected count reaching the goal.
    /// </summary>
    private void OnChangeRemainSpiralSnow(int spiralSnowCount)
    {
        GameObject targetObject = GetTargetObject("SPIRALSNOW");
        if (targetObject == null)
        {
            return;
        }

        tk2dTextMesh count = targetObject.transform.Find("Count").GetComponent<tk2dTextMesh>();
        GameObject completeIcon = targetObject.transform.Find("CompleteIcon").gameObject;
        count.text = (JMFUtils.GM.CurrentLevel.spiralSnowCollectGoal - JMFUtils.GM.SpiralSnowCollectCount).ToString();

        AnimateGain(count.gameObject);

        if (JMFUtils.GM.SpiralSnowCollectCount >= JMFUtils.GM.CurrentLevel.spiralSnowCollectGoal)
        {
            completeIcon.gameObject.SetActive(true);
            count.gameObject.SetActive(false);

            AnimateGain(completeIcon.gameObject, true);
        }
    }

    /// <summary>
    /// The cage count arrives as the argument and is shown unclamped.
    /// </summary>
    private void OnChangeRemainCage(int cageCount)
    {
        GameObject targetObject = GetTargetObject("CAGE");
        Debugger.Assert(targetObject != null);
        if (targetObject == null)
        {
            return;
        }

        tk2dTextMesh count = targetObject.transform.Find("Count").GetComponent<tk2dTextMesh>();
        GameObject completeIcon = targetObject.transform.Find("CompleteIcon").gameObject;
        count.text = cageCount.ToString();

        AnimateGain(count.gameObject);

        if (cageCount <= 0)
        {
            completeIcon.gameObject.SetActive(true);
            count.gameObject.SetActive(false);
            AnimateGain(completeIcon.gameObject, true);
        }
    }

    /// <summary>
    /// The snow count arrives as the argument and is shown unclamped.
    /// </summary>
    private void OnChangeRemainSnow(int snowCount)
    {
        GameObject targetObject = GetTargetObject("SNOW");
        Debugger.Assert(targetObject != null);
        if (targetObject == null)
        {
            return;
        }

        tk2dTextMesh count = targetObject.transform.Find("Count").GetComponent<tk2dTextMesh>();
        GameObject completeIcon = targetObject.transform.Find("CompleteIcon").gameObject;
        count.text = snowCount.ToString();

        AnimateGain(count.gameObject);

        if (snowCount <= 0)
        {
            completeIcon.gameObject.SetActive(true);
            count.gameObject.SetActive(false);
            AnimateGain(completeIcon.gameObject, true);
        }
    }

    /// <summary>
    /// index is the numToGet position, which matches the JEWEL key built in FillSlots.
    /// </summary>
    private void OnCollectJewel(int index, int remainCount)
    {
        GameObject targetObject = GetTargetObject("JEWEL" + index);
        Debugger.Assert(targetObject != null);
        if (targetObject == null)
        {
            return;
        }

        // Clamping shows 0 instead of a negative number when more are collected than needed; for
        // example, -2 becomes 0.
        remainCount = Mathf.Max(0, remainCount);
        tk2dTextMesh count = targetObject.transform.Find("Count").GetComponent<tk2dTextMesh>();
        GameObject completeIcon = targetObject.transform.Find("CompleteIcon").gameObject;
        count.text = remainCount.ToString();

        AnimateGain(count.gameObject);

        if (remainCount <= 0)
        {
            completeIcon.gameObject.SetActive(true);
            count.gameObject.SetActive(false);
            AnimateGain(completeIcon.gameObject, true);
        }
    }

    /// <summary>
    /// Builds INGREDIENT_ICEPOP or INGREDIENT_ICECREAMCONE from the type. Any other type leaves the
    /// bare INGREDIENT key, which no slot has, so the call returns.
    /// </summary>
    private void OnCollectTreasureForDisplay(TREASURE_TYPE type, int remainCount)
    {
        string suffix = string.Empty;
        switch (type)
        {
            case TREASURE_TYPE.ICE_POP:
                suffix = "_ICEPOP";
                break;
            case TREASURE_TYPE.ICECREAM_CONE:
                suffix = "_ICECREAMCONE";
                break;
        }

        GameObject targetObject = GetTargetObject("INGREDIENT" + suffix);
        Debugger.Assert(targetObject != null);
        if (targetObject == null)
        {
            return;
        }

        tk2dTextMesh count = targetObject.transform.Find("Count").GetComponent<tk2dTextMesh>();
        GameObject completeIcon = targetObject.transform.Find("CompleteIcon").gameObject;
        count.text = remainCount.ToString();

        AnimateGain(count.gameObject);

        if (remainCount <= 0)
        {
            completeIcon.gameObject.SetActive(true);
            count.gameObject.SetActive(false);
            AnimateGain(completeIcon.gameObject, true);
        }
    }

    private void OnCollectSpecialJewel(SJ_COMBINE_TYPE type, int remainCount)
    {
        // The enum value is the same index FillSlots used for the key; for example, the entry at
        // position 4 maps to SPECIAL_JEWEL4.
        int index = (int)type;

        GameObject targetObject = GetTargetObject("SPECIAL_JEWEL" + index);
        Debugger.Assert(targetObject != null);
        if (targetObject == null)
        {
            return;
        }

        remainCount = Mathf.Max(0, remainCount);
        tk2dTextMesh count = targetObject.transform.Find("Count").GetComponent<tk2dTextMesh>();
        GameObject completeIcon = targetObject.transform.Find("CompleteIcon").gameObject;
        count.text = remainCount.ToString();

        AnimateGain(count.gameObject);

        if (remainCount <= 0)
        {
            completeIcon.gameObject.SetActive(true);
            count.gameObject.SetActive(false);
            AnimateGain(completeIcon.gameObject, true);
        }
    }

    /// <summary>
    /// Shows the remaining penguin count from the argument.
    /// </summary>
    private void OnChangeRemainPenguinForDisplay(int remainCount)
    {
        GameObject targetObject = GetTargetObject("PENGUIN");
        Debugger.Assert(targetObject != null);
        if (targetObject == null)
        {
            return;
        }

        tk2dTextMesh count = targetObject.transform.Find("Count").GetComponent<tk2dTextMesh>();
        GameObject completeIcon = targetObject.transform.Find("CompleteIcon").gameObject;
        count.text = remainCount.ToString();

        AnimateGain(count.gameObject);

        if (remainCount <= 0)
        {
            completeIcon.gameObject.SetActive(true);
            count.gameObject.SetActive(false);
            AnimateGain(completeIcon.gameObject, true);
        }
    }

    private void OnChangeYetiHealth(int health)
    {
        GameObject targetObject = GetTargetObject("YETI");
        Debugger.Assert(targetObject != null);
        if (targetObject == null)
        {
            return;
        }

        tk2dTextMesh count = targetObject.transform.Find("Count").GetComponent<tk2dTextMesh>();
        GameObject completeIcon = targetObject.transform.Find("CompleteIcon").gameObject;
        count.text = health.ToString();

        AnimateGain(count.gameObject);

        if (health <= 0)
        {
            completeIcon.gameObject.SetActive(true);
            count.gameObject.SetActive(false);
            AnimateGain(completeIcon.gameObject, true);
        }
    }

    private void OnCollectJewelWithAnimation(int index, int remainCount)
    {
        GameObject targetObject = GetTargetObject("JEWEL" + index);
        Debugger.Assert(targetObject != null);
        if (targetObject == null)
        {
            return;
        }

        remainCount = Mathf.Max(0, remainCount);
        tk2dTextMesh count = targetObject.transform.Find("Count").GetComponent<tk2dTextMesh>();
        GameObject completeIcon = targetObject.transform.Find("CompleteIcon").gameObject;
        count.text = remainCount.ToString();

        AnimateGain(count.gameObject);

        if (remainCount <= 0)
        {
            completeIcon.gameObject.SetActive(true);
            count.gameObject.SetActive(false);
            AnimateGain(completeIcon.gameObject, true);
        }
    }

    #endregion

    /// <summary>
    /// Maps a numToGet index from 0 to 5 to a colour block sprite. Other indices give an empty
    /// name.
    /// </summary>
    private string GetJewelSpriteName(int index)
    {
        string spriteName = string.Empty;

        switch (index)
        {
            case 0:
                spriteName = "block_red";
                break;
            case 1:
                spriteName = "block_yellow";
                break;
            case 2:
                spriteName = "block_green";
                break;
            case 3:
                spriteName = "block_blue";
                break;
            case 4:
                spriteName = "block_purple";
                break;
            case 5:
                spriteName = "block_orange";
                break;
        }
        return spriteName;
    }

    /// <summary>
    /// Line-rainbow and bomb-rainbow reuse the plain line and bomb sprites. Enum values not listed
    /// give an empty name, which hides the icon.
    /// </summary>
    private string GetJewelSpriteName(SJ_COMBINE_TYPE type)
    {
        string spriteName = string.Empty;

        switch (type)
        {
            case SJ_COMBINE_TYPE.L:         // LINE
                spriteName = "h_green";
                break;
            case SJ_COMBINE_TYPE.LL:        // LINE LINE
                spriteName = "mission_l_l";
                break;
            case SJ_COMBINE_TYPE.LB:        // LINE BOMB
                spriteName = "mission_b_l";
                break;
            case SJ_COMBINE_TYPE.LR:        // LINE RAINBOW
                spriteName = "h_green";
                break;
            case SJ_COMBINE_TYPE.B:       // BOMB
                spriteName = "bomb_green";
                break;
            case SJ_COMBINE_TYPE.BB:      // BOMB BOMB
                spriteName = "mission_b_b";
                break;
            case SJ_COMBINE_TYPE.BR:      // BOMB RAINBOW
                spriteName = "bomb_green";
                break;
            case SJ_COMBINE_TYPE.R:        // RAINBOW
                spriteName = "rainbow";
                break;
            case SJ_COMBINE_TYPE.RR:       // RAINBOW RAINBOW
                spriteName = "mission_rb_rb";
                break;
        }

        return spriteName;
    }

    /// <summary>
    /// Colour entries reuse the jewel colour sprites and obstacle entries reuse the mission
    /// sprites.
    /// </summary>
    private string GetYetiAttackBlockSpriteName(YETI_ATTACK_BLOCK_TYPE type)
    {
        string spriteName = string.Empty;

        switch (type)
        {
            case YETI_ATTACK_BLOCK_TYPE.RED:
                spriteName = "block_red";
                break;
            case YETI_ATTACK_BLOCK_TYPE.YELLOW:
                spriteName = "block_yellow";
                break;
            case YETI_ATTACK_BLOCK_TYPE.GREEN:
                spriteName = "block_green";
                break;
            case YETI_ATTACK_BLOCK_TYPE.BLUE:
                spriteName = "block_blue";
                break;
            case YETI_ATTACK_BLOCK_TYPE.PURPLE:
                spriteName = "block_purple";
                break;
            case YETI_ATTACK_BLOCK_TYPE.ORANGE:
                spriteName = "block_orange";
                break;
            case YETI_ATTACK_BLOCK_TYPE.SPIRALSNOW:
                spriteName = "mission_spiralsnow";
                break;
            case YETI_ATTACK_BLOCK_TYPE.CAGE:
                spriteName = "mission_cage";
                break;
            case YETI_ATTACK_BLOCK_TYPE.SNOW:
                spriteName = "mission_snow";
                break;
            case YETI_ATTACK_BLOCK_TYPE.SNOWMAN:
                spriteName = "mission_snowman";
                break;
        }

        return spriteName;
    }

    /// <summary>
    /// Returns the slot that owns a key. It returns null when no slot has that key, or when the
    /// key's position lies beyond the array.
    /// </summary>
    private GameObject GetTargetObject(string mode)
    {
        int index = GetTargetIndexByMode(mode);

        if (index == -1)
            return null;

        if (index > multiTargets.Length - 1)
            return null;

        return multiTargets[index];
    }

    /// <summary>
    /// Linear search in which the first match wins. Within one build FillSlots adds each key at
    /// most once.
    /// </summary>
    private int GetTargetIndexByMode(string mode)
    {
        for (int i = 0; i < targetMode.Count; i++)
        {
            if (targetMode[i] == mode)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Hides every slot, then positions and shows the first targetMode.Count of them. One slot is
    /// centred and two sit side by side at x -0.85 and 0.85. Three or four form a two-by-two grid
    /// with rows at y 0.39 and -0.9, and the third fills the lower left. Slots past the count stay
    /// hidden even if FillSlots activated them.
    /// </summary>
    private void SettingTargetObject(bool isScoreLabel)
    {
        // 타겟오브젝트 초기화
        for (int i = 0; i < multiTargets.Length; i++)
        {
            multiTargets[i].SetActive(false);
        }

        scoreLabel.SetActive(isScoreLabel);

        int missionCount = targetMode.Count;
        switch (missionCount)
        {
            case 1:
                multiTargets[0].transform.localPosition = new Vector3(0.0f, 0f, 0.0f);
                multiTargets[0].SetActive(true);
                break;
            case 2:
                multiTargets[0].transform.localPosition = new Vector3(-0.85f, 0f, 0.0f);
                multiTargets[0].SetActive(true);
                multiTargets[1].transform.localPosition = new Vector3(0.85f, 0f, 0.0f);
                multiTargets[1].SetActive(true);
                break;
            case 3:
                multiTargets[0].transform.localPosition = new Vector3(-0.85f, 0.39f, 0.0f);
                multiTargets[0].SetActive(true);
                multiTargets[1].transform.localPosition = new Vector3(0.85f, 0.39f, 0.0f);
                multiTargets[1].SetActive(true);
                multiTargets[2].transform.localPosition = new Vector3(-0.85f, -0.9f, 0.0f);
                multiTargets[2].SetActive(true);
                break;
            case 4:
                multiTargets[0].transform.localPosition = new Vector3(-0.85f, 0.39f, 0.0f);
                multiTargets[0].SetActive(true);
                multiTargets[1].transform.localPosition = new Vector3(0.85f, 0.39f, 0.0f);
                multiTargets[1].SetActive(true);
                multiTargets[2].transform.localPosition = new Vector3(-0.85f, -0.9f, 0.0f);
                multiTargets[2].SetActive(true);
                multiTargets[3].transform.localPosition = new Vector3(0.85f, -0.9f, 0.0f);
                multiTargets[3].SetActive(true);
                break;
            default:
                // A count of zero reaches here, so Debugger.Assert gets a false condition and
                // every slot stays hidden.
                Debugger.Assert(missionCount > 0 && missionCount <= MAX_COUNT);
                break;
        }
    }

    /// <summary>
    /// True only when none of the ten objective flags is set, which leaves score as the level's
    /// only goal.
    /// </summary>
    private bool IsBasicMode()
    {
        if (JMFUtils.GM.CurrentLevel.isClearShadedGame)
            return false;
        if (JMFUtils.GM.CurrentLevel.isClearChocolateGame)
            return false;
        if (JMFUtils.GM.CurrentLevel.isClearSpiralSnowGame)
            return false;
        if (JMFUtils.GM.CurrentLevel.isClearCageGame)
            return false;
        if (JMFUtils.GM.CurrentLevel.isClearSnowGame)
            return false;
        if (JMFUtils.GM.CurrentLevel.isGetTypesGame)
            return false;
        if (JMFUtils.GM.CurrentLevel.isTreasureGame)
            return false;
        if (JMFUtils.GM.CurrentLevel.isSpecialJewelGame)
            return false;
        if (JMFUtils.GM.CurrentLevel.isPenguinGame)
            return false;
        if (JMFUtils.GM.CurrentLevel.isYetiGame)
            return false;

        return true;
    }

    #region Util
    /// <summary>
    /// Plays goal or goal_complete, then pulses go's scale to 1.5 and back: two yoyo loops of 0.2 s
    /// each, 0.4 s in total.
    /// </summary>
    private Tweener AnimateGain(GameObject go, bool isCompleted = false)
    {
        if (isCompleted)
            BMSoundHelper.Play("goal_complete");
        else
            BMSoundHelper.Play("goal");

        // Tweens are tagged with the object's instance id. Completing the previous one first jumps
        // it to its end, which after two yoyo loops is the starting scale, so rapid updates do not
        // start from an enlarged scale.
        HOTween.Complete(go.GetInstanceID());
        var parm = new TweenParms()
            .Prop("localScale", Vector3.one * 1.5f)
            .IntId(go.GetInstanceID())
            .Loops(2, LoopType.Yoyo)
            .Ease(EaseType.EaseInOutQuad);
        return HOTween.To(go.transform, 0.2f, parm);
    }
    #endregion
}
