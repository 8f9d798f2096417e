/*
 * Shows a popup that either announces a level's goals or celebrates a cleared level, and closes
 * itself when its tween sequence ends. OnEnterPopup takes a RibbonInfo: for a mission ribbon,
 * ArrangeMission fills up to four icon and text slots from the level's goal flags, counting them
 * in missionCount, SettingMissionObject then spaces the filled slots, and AnimationMissionInfo
 * drops the contents in and back out. For any other ribbon type, InitMissionClearObject moves the
 * decorative pieces to start poses and AnimateMissionClear tweens them back to the resting poses
 * recorded in Awake. Every sequence is tagged with this GameObject's instance ID so a click or the
 * Skip menu can complete it at once.
 */
using PriveLio.Diagnostics;
using PriveLio.UI;
using Data;
using Effect;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class RibbonPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
  /// <summary>
  /// Cap on mission slots; ArrangeMission stops filling once missionCount reaches it, and
  /// SettingMissionObject has layouts for at most this many.
  /// </summary>
  private const int MAX_COUNT = 4;
  public Transform contents;
  public GameObject mission;
  public GameObject complete;
  public tk2dTextMesh missionBriefing;
  public GameObject[] missions;
  public tk2dSprite[] missionIcons;
  public tk2dTextMesh[] missionTexts;
  public TextMesh[] missionTitles;
  public GameObject coloredPaper;
  public GameObject background;
  public GameObject rainbow;
  public GameObject[] clouds;
  public GameObject[] fruits;
  public GameObject[] trumpet;
  public GameObject[] circleStars;
  public tk2dSprite[] characters;
  /// <summary>
  /// Resting positions captured in Awake; AnimateMissionClear tweens the clouds and characters back
  /// to these after InitMissionClearObject pushes them out to the screen edges.
  /// </summary>
  [SerializeField]
  private Vector3 cloud0OriginalPosition = Vector3.zero;
  [SerializeField]
  private Vector3 cloud1OriginalPosition = Vector3.zero;
  [SerializeField]
  private Vector3 character0OriginalPosition = Vector3.zero;
  [SerializeField]
  private Vector3 character1OriginalPosition = Vector3.zero;
  /// <summary>
  /// Number of slots filled so far; ArrangeMission builds it up, SettingMissionObject reads it for
  /// layout, and OnLeavePopup clears it.
  /// </summary>
  private int missionCount;

  private void Awake()
  {
    Director.InspectPublicField(this);
    // Starts the contents above their resting point before any popup is entered.
    this.contents.localPosition = Vector3.up * 15f;
    // Taken before InitMissionClearObject ever moves these objects, so the clear animation has a
    // home to return to; needs at least two clouds and two characters.
    this.cloud0OriginalPosition = this.clouds[0].transform.localPosition;
    this.cloud1OriginalPosition = this.clouds[1].transform.localPosition;
    this.character0OriginalPosition = this.characters[0].transform.localPosition;
    this.character1OriginalPosition = this.characters[1].transform.localPosition;
  }

  public void DoDataExchange()
  {
  }

  public void OnEnterPopup(object param)
  {
    // The cast below throws if param is not a RibbonInfo, so the assertion only adds a clearer
    // message.
    Debugger.Assert(param is RibbonInfo, "RibbonPopupHandler.OnEnterPopup : Param is wrong.");
    // Confetti stays hidden; the clear sequence turns it on at its time 0.
    this.coloredPaper.SetActive(false);
    // Finishes any sequence still running under this ID before a new one is built, so two
    // sequences never drive the same transforms.
    HOTween.Complete(this.gameObject.GetInstanceID());
    RibbonInfo ribbonInfo = (RibbonInfo) param;
    if (ribbonInfo.type == RibbonType.MISSION)
    {
      this.mission.SetActive(true);
      this.complete.SetActive(false);
      // Order matters: ArrangeMission sets missionCount, which SettingMissionObject reads to pick
      // a layout.
      this.ArrangeMission(ribbonInfo.level);
      this.SettingMissionObject();
      this.AnimationMissionInfo();
    }
    else
    {
      this.mission.SetActive(false);
      this.complete.SetActive(true);
      this.InitMissionClearObject();
      this.AnimateMissionClear();
    }
  }

  public void OnLeavePopup()
  {
    // Lets the next mission popup fill from slot 0 again.
    this.missionCount = 0;
    this.complete.SetActive(false);
  }

  public void OnClick(tk2dUIItem item)
  {
    // Clicks do nothing once the animation has ended; while it runs, a click jumps every tween to
    // its end.
    if (!HOTween.IsTweening(this.gameObject.GetInstanceID()))
      return;
    HOTween.Complete(this.gameObject.GetInstanceID());
  }

  private void ArrangeMission(Level level)
  {
    Debugger.Assert(level != null, "RibbonPopupHandler.ArrangeMission : Level is null.");
    // Resets every slot to icon-and-text with titles and briefing hidden, so state left by the
    // previous level does not show.
    for (int index = 0; index < this.missionIcons.Length; ++index)
      this.missionIcons[index].gameObject.SetActive(true);
    for (int index = 0; index < this.missionTexts.Length; ++index)
      this.missionTexts[index].gameObject.SetActive(true);
    for (int index = 0; index < this.missionTitles.Length; ++index)
      this.missionTitles[index].gameObject.SetActive(false);
    this.missionBriefing.gameObject.SetActive(false);
    if (level.isClearShadedGame)
    {
      // Each goal checks the cap before writing; reaching it returns from the whole method, which
      // also skips the score goal at the end.
      if (this.missionCount >= MAX_COUNT)
        return;
      this.missionIcons[this.missionCount].spriteName = "mission_bgice";
      this.missionIcons[this.missionCount].gameObject.transform.localScale = Vector3.one * 0.8f;
      this.missionTexts[this.missionCount].text = level.ShadeCount.ToString();
      this.missionTexts[this.missionCount].Commit();
      ++this.missionCount;
    }
    if (level.isClearChocolateGame)
    {
      if (this.missionCount >= MAX_COUNT)
        return;
      this.missionIcons[this.missionCount].spriteName = "mission_snowman";
      this.missionIcons[this.missionCount].gameObject.transform.localScale = Vector3.one * 0.8f;
      this.missionTexts[this.missionCount].text = level.SnowmanCount.ToString();
      this.missionTexts[this.missionCount].Commit();
      ++this.missionCount;
    }
    if (level.isClearSpiralSnowGame)
    {
      if (this.missionCount >= MAX_COUNT)
        return;
      // No scale is set here, so this icon keeps whatever scale the slot last had.
      this.missionIcons[this.missionCount].spriteName = "mission_spiralsnow";
      this.missionTexts[this.missionCount].text = level.spiralSnowCollectGoal.ToString();
      this.missionTexts[this.missionCount].Commit();
      ++this.missionCount;
    }
    if (level.isClearCageGame)
    {
      if (this.missionCount >= MAX_COUNT)
        return;
      this.missionIcons[this.missionCount].spriteName = "mission_cage";
      this.missionIcons[this.missionCount].gameObject.transform.localScale = Vector3.one * 0.8f;
      this.missionTexts[this.missionCount].text = level.CageCount.ToString();
      this.missionTexts[this.missionCount].Commit();
      ++this.missionCount;
    }
    if (level.isClearSnowGame)
    {
      if (this.missionCount >= MAX_COUNT)
        return;
      this.missionIcons[this.missionCount].spriteName = "mission_snow";
      this.missionIcons[this.missionCount].gameObject.transform.localScale = Vector3.one * 0.8f;
      this.missionTexts[this.missionCount].text = level.SnowCount.ToString();
      this.missionTexts[this.missionCount].Commit();
      ++this.missionCount;
    }
    if (level.isGetTypesGame)
    {
      // numToGet is indexed by block colour and zero entries use no slot. For example {0, 5, 0, 3}
      // fills two slots: block_yellow with "5" and block_blue with "3".
      for (int index = 0; index < level.numToGet.Length; ++index)
      {
        if (this.missionCount >= MAX_COUNT)
          return;
        if (level.numToGet[index] > 0)
        {
          this.missionIcons[this.missionCount].spriteName = this.GetBlockName(index);
          this.missionTexts[this.missionCount].text = level.numToGet[index].ToString();
          this.missionTexts[this.missionCount].Commit();
          ++this.missionCount;
        }
      }
    }
    if (level.isTreasureGame)
    {
      // Each collectible gets a slot only when its count is above zero.
      if (level.icePop > 0)
      {
        if (this.missionCount >= MAX_COUNT)
          return;
        this.missionIcons[this.missionCount].spriteName = "mission_collect_01";
        this.missionTexts[this.missionCount].text = level.icePop.ToString();
        this.missionTexts[this.missionCount].Commit();
        ++this.missionCount;
      }
      if (level.icecreamCone > 0)
      {
        if (this.missionCount >= MAX_COUNT)
          return;
        this.missionIcons[this.missionCount].spriteName = "mission_collect_02";
        this.missionTexts[this.missionCount].text = level.icecreamCone.ToString();
        this.missionTexts[this.missionCount].Commit();
        ++this.missionCount;
      }
    }
    if (level.isSpecialJewelGame)
    {
      // Jewel indices map to sprites through GetSJName; the scale is reset to 1 here because an
      // earlier goal may have left the slot at 0.8.
      for (int index = 0; index < level.specialJewels.Length; ++index)
      {
        if (this.missionCount >= MAX_COUNT)
          return;
        if (level.specialJewels[index] > 0)
        {
          this.missionIcons[this.missionCount].gameObject.transform.localScale = Vector3.one;
          this.missionIcons[this.missionCount].spriteName = this.GetSJName(index);
          this.missionTexts[this.missionCount].text = level.specialJewels[index].ToString();
          this.missionTexts[this.missionCount].Commit();
          ++this.missionCount;
        }
      }
    }
    if (level.isPenguinGame)
    {
      if (this.missionCount >= MAX_COUNT)
        return;
      this.missionIcons[this.missionCount].spriteName = "mission_penguin";
      this.missionIcons[this.missionCount].gameObject.transform.localScale = Vector3.one * 0.8f;
      this.missionTexts[this.missionCount].text = level.numberOfPenguin.ToString();
      this.missionTexts[this.missionCount].Commit();
      ++this.missionCount;
    }
    // Yeti levels hide every icon and text and show the briefing instead; missionCount keeps its
    // value, so the slot layout still uses it. The loop indexes missionTexts by
    // missionIcons.Length, so both arrays need the same length.
    if (level.isYetiGame)
    {
      this.missionBriefing.gameObject.SetActive(true);
      for (int index = 0; index < this.missionIcons.Length; ++index)
      {
        this.missionIcons[index].gameObject.SetActive(false);
        this.missionTexts[index].gameObject.SetActive(false);
      }
    }
    // IsBasicMode is true only when no goal flag above is set, so missionCount is still 0 here and
    // the score goal always lands in slot 0.
    if (!this.IsBasicMode(level))
      return;
    // Score goal: the icon is swapped for the title and the text is shrunk by length, e.g.
    // "125000" has six characters and gets 0.65, while "50000" gets 0.7.
    if (level.isTimerGame || level.isMaxMovesGame)
    {
      this.missionIcons[this.missionCount].gameObject.SetActive(false);
      this.missionTitles[this.missionCount].gameObject.SetActive(true);
      this.missionTexts[this.missionCount].text = level.scoreToReach[0].ToString();
      this.missionTexts[this.missionCount].Commit();
      if (this.missionTexts[this.missionCount].text.Length > 5)
        this.missionTexts[this.missionCount].scale = new Vector3(0.65f, 0.65f, 1f);
      else
        this.missionTexts[this.missionCount].scale = new Vector3(0.7f, 0.7f, 1f);
      ++this.missionCount;
    }
  }

  private void SettingMissionObject()
  {
    // Hides all slot objects, then shows the first missionCount of them centred on x 0, e.g. two
    // at -1 and 1, four at -2.5, -0.83, 0.83 and 2.5.
    for (int index = 0; index < this.missions.Length; ++index)
      this.missions[index].SetActive(false);
    switch (this.missionCount)
    {
      case 0:
        break;
      case 1:
        this.missions[0].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        this.missions[0].SetActive(true);
        break;
      case 2:
        this.missions[0].transform.localPosition = new Vector3(-1f, 0.0f, 0.0f);
        this.missions[0].SetActive(true);
        this.missions[1].transform.localPosition = new Vector3(1f, 0.0f, 0.0f);
        this.missions[1].SetActive(true);
        break;
      case 3:
        this.missions[0].transform.localPosition = new Vector3(-2f, 0.0f, 0.0f);
        this.missions[0].SetActive(true);
        this.missions[1].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        this.missions[1].SetActive(true);
        this.missions[2].transform.localPosition = new Vector3(2f, 0.0f, 0.0f);
        this.missions[2].SetActive(true);
        break;
      case 4:
        this.missions[0].transform.localPosition = new Vector3(-2.5f, 0.0f, 0.0f);
        this.missions[0].SetActive(true);
        this.missions[1].transform.localPosition = new Vector3(-0.83f, 0.0f, 0.0f);
        this.missions[1].SetActive(true);
        this.missions[2].transform.localPosition = new Vector3(0.83f, 0.0f, 0.0f);
        this.missions[2].SetActive(true);
        this.missions[3].transform.localPosition = new Vector3(2.5f, 0.0f, 0.0f);
        this.missions[3].SetActive(true);
        break;
      default:
        // Reached only for counts above MAX_COUNT, where this assertion fails; no slot is shown.
        Debugger.Assert(this.missionCount > 0 && this.missionCount <= MAX_COUNT);
        break;
    }
  }

  /// <summary>
  /// Maps a numToGet index to a block sprite; indices past 5 give null.
  /// </summary>
  private string GetBlockName(int index)
  {
    switch (index)
    {
      case 0:
        return "block_red";
      case 1:
        return "block_yellow";
      case 2:
        return "block_green";
      case 3:
        return "block_blue";
      case 4:
        return "block_purple";
      case 5:
        return "block_orange";
      default:
        return null;
    }
  }

  /// <summary>
  /// Maps a specialJewels index to a sprite; indices 0 and 3 share a sprite, as do 4 and 6, and
  /// indices past 8 give null.
  /// </summary>
  private string GetSJName(int index)
  {
    switch (index)
    {
      case 0:
        return "h_green";
      case 1:
        return "mission_l_l";
      case 2:
        return "mission_b_l";
      case 3:
        return "h_green";
      case 4:
        return "bomb_green";
      case 5:
        return "mission_b_b";
      case 6:
        return "bomb_green";
      case 7:
        return "rainbow";
      case 8:
        return "mission_rb_rb";
      default:
        return null;
    }
  }

  /// <summary>
  /// True only when none of the ten goal flags is set; the timer and max-moves flags are not
  /// checked here.
  /// </summary>
  private bool IsBasicMode(Level level)
  {
    if (level.isClearShadedGame || level.isClearChocolateGame || level.isClearSpiralSnowGame || level.isClearCageGame || level.isClearSnowGame || level.isGetTypesGame || level.isTreasureGame || level.isSpecialJewelGame || level.isPenguinGame || level.isYetiGame)
      return false;
    return true;
  }

  private void InitMissionClearObject()
  {
    // Half the visible world size sets the start poses: confetti at the top edge, clouds on the
    // left and right edges, characters two units past the edges and fully transparent, the
    // background flattened to zero height, and the rest scaled to zero.
    Vector2 halfScreenSize = RibbonPopupHandler.GetScreenSize() / 2f;
    this.coloredPaper.transform.localPosition = new Vector3(this.coloredPaper.transform.localPosition.x, halfScreenSize.y, this.coloredPaper.transform.localPosition.z);
    this.background.transform.localScale = new Vector3(1f, 0.0f, 1f);
    this.fruits[0].transform.localScale = Vector3.zero;
    this.fruits[1].transform.localScale = Vector3.zero;
    this.clouds[0].transform.localPosition = new Vector3(-halfScreenSize.x, this.clouds[0].transform.localPosition.y, this.clouds[0].transform.localPosition.z);
    this.clouds[1].transform.localPosition = new Vector3(halfScreenSize.x, this.clouds[1].transform.localPosition.y, this.clouds[1].transform.localPosition.z);
    this.rainbow.transform.localScale = Vector3.zero;
    this.characters[0].gameObject.transform.localPosition = new Vector3(-halfScreenSize.x - 2f, this.characters[0].transform.localPosition.y, this.characters[0].transform.localPosition.z);
    this.characters[1].gameObject.transform.localPosition = new Vector3(halfScreenSize.x + 2f, this.characters[1].transform.localPosition.y, this.characters[1].transform.localPosition.z);
    this.characters[0].color = new Color(1f, 1f, 1f, 0.0f);
    this.characters[1].color = new Color(1f, 1f, 1f, 0.0f);
    this.trumpet[0].transform.localScale = Vector3.zero;
    this.trumpet[1].transform.localScale = Vector3.zero;
    this.circleStars[0].transform.localScale = Vector3.zero;
    this.circleStars[1].transform.localScale = Vector3.zero;
  }

  private void AnimationMissionInfo()
  {
    // Contents start 18 units up and drop to 0 with an overshoot from EaseOutBack.
    this.contents.transform.localPosition = new Vector3(0.0f, 18f, 0.0f);
    // Timeline: wait 0.3, drop in over 0.3 (ends 0.6), hold 1.5 (to 2.1), rise over 0.3 (ends
    // 2.4). The sound callbacks at 0.3 and 2.1 line up with the drop and rise starts. On
    // completion the popup closes, and the ID lets OnClick and Skip complete it early.
    Sequence sequence = new Sequence(new SequenceParms().IntId(this.gameObject.GetInstanceID()).OnComplete(() => Scene.ClosePopup(null)));
    sequence.AppendInterval(0.3f);
    sequence.Append(HOTween.To(this.contents.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0.0f, 0.0f, 0.0f)).Ease(EaseType.EaseOutBack)));
    sequence.InsertCallback(0.3f, () => BMSoundHelper.Play("popup", false, 1f));
    sequence.AppendInterval(1.5f);
    sequence.Append(HOTween.To(this.contents.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0.0f, 18f, 0.0f)).Ease(EaseType.EaseInBack)));
    sequence.InsertCallback(2.1f, () => BMSoundHelper.Play("popdown", false, 1f));
    sequence.Play();
  }

  private void AnimateMissionClear()
  {
    // Plays at once, outside the sequence, so skipping does not affect it.
    BMSoundHelper.Play("level_completed", false, 1f);
    this.contents.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    // Inserts use absolute times, so call order does not matter: background at 0.3, fruits at 0.7,
    // clouds and rainbow at 0.8, characters slide and fade in at 0.9, stars at 1.0, trumpets from
    // 1.4 to 2.8, then contents rise at 3.0 and end at 3.3, after which the popup closes.
    Sequence sequence = new Sequence(new SequenceParms().IntId(this.gameObject.GetInstanceID()).OnComplete(() => Scene.ClosePopup(null)));
    float duration = 0.4f;
    sequence.Insert(0.3f, HOTween.To(this.background.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutElastic, 0.0f, 0.15f)));
    sequence.InsertCallback(0.3f, () => BMSoundHelper.Play("popup", false, 1f));
    sequence.Insert(0.7f, HOTween.To(this.fruits[0].transform, duration, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))));
    sequence.Insert(0.7f, HOTween.To(this.fruits[1].transform, duration, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))));
    sequence.Insert(0.8f, HOTween.To(this.clouds[0].transform, duration, new TweenParms().Prop("localPosition", this.cloud0OriginalPosition)));
    sequence.Insert(0.8f, HOTween.To(this.clouds[1].transform, duration, new TweenParms().Prop("localPosition", this.cloud1OriginalPosition)));
    sequence.Insert(0.8f, HOTween.To(this.rainbow.transform, duration, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))));
    sequence.Insert(0.9f, HOTween.To(this.characters[0].gameObject.transform, duration, new TweenParms().Prop("localPosition", this.character0OriginalPosition)));
    sequence.Insert(0.9f, HOTween.To(this.characters[1].gameObject.transform, duration, new TweenParms().Prop("localPosition", this.character1OriginalPosition)));
    sequence.Insert(0.9f, HOTween.To(this.characters[0], duration, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f))));
    sequence.Insert(0.9f, HOTween.To(this.characters[1], duration, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f))));
    sequence.Insert(1f, HOTween.To(this.circleStars[0].transform, duration, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))));
    sequence.Insert(1f, HOTween.To(this.circleStars[1].transform, duration, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))));
    // Inserted late but runs at time 0, so the confetti shows as soon as the sequence starts.
    sequence.InsertCallback(0.0f, () => this.coloredPaper.SetActive(true));
    sequence.Insert(1.4f, HOTween.To(this.trumpet[0].transform, 1.4f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutElastic, 0.0f, 0.5f)));
    sequence.Insert(1.4f, HOTween.To(this.trumpet[1].transform, 1.4f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutElastic, 0.0f, 0.5f)));
    sequence.Insert(3f, HOTween.To(this.contents.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0.0f, 18f, 0.0f)).Ease(EaseType.EaseInBack)));
    sequence.InsertCallback(3f, () => BMSoundHelper.Play("popdown", false, 1f));
    sequence.Play();
  }

  private static Vector2 GetScreenSize()
  {
    // Projects the viewport corners onto the near clip plane of Camera.main; their difference is
    // the visible width and height in world units.
    Vector3 bottomLeft = Camera.main.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, Camera.main.nearClipPlane));
    Vector3 topRight = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, Camera.main.nearClipPlane));
    return new Vector2(topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);
  }

  /// <summary>
  /// Inspector context menu entry that completes the running sequence, like a click but without the
  /// tweening check.
  /// </summary>
  [ContextMenu("Skip")]
  private void OnClickAnimationSkip()
  {
    HOTween.Complete(this.gameObject.GetInstanceID());
  }
}
