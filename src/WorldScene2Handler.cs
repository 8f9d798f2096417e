/*
 * Drives the world map: it picks the furthest opened theme and level, lays out level markers along
 * each theme's spline, and animates the player marker from the previous level to the current one.
 * OnEnterScene runs SetCurrentTheme, SetCurrentLevel and MakeThemeItems in that order, then chains
 * the update, daily and seven-day popups before MoveCharacter. MoveCharacter either snaps the
 * marker in place or starts a coroutine chain: episode jewel-box reward, then CoNextLevel, which
 * plays stars, movement and effects and may open the ready popup. The isMove flag is shared across
 * these steps so that level clicks are ignored while animations or reward popups run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using PriveLio;
using Holoville.HOTween;
using PriveLio.Diagnostics;

public class WorldScene2Handler : MonoBehaviour, IHandlerBase, IGameScene
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;
	/// <summary>
	/// Player marker; it is reparented under the current theme's scroll contents and moved or
	/// bounced by the code below.
	/// </summary>
	public GameObject ME;	
	public GameObject themeRoot;
	private Data.Level currentLevel;
	/// <summary>
	/// True while a reward or move animation runs; OnClickLevel returns early while it is set.
	/// </summary>
	private bool isMove = false;
	/// <summary>
	/// Looping bounce tween on the marker; it is killed before each new bounce or move so that two
	/// tweens never drive the marker at once.
	/// </summary>
	private Sequence seq;                                                                                                         
	/// <summary>
	/// Index into scrolls of the theme whose scroll is currently active; ChangeThemeWithAnimation
	/// hides this one before switching.
	/// </summary>
	private int scrollIndex = 0; 

	/// <summary>
	/// Layout cap: ThemeItem.Setup stops placing markers once baseIndex + level Index + 1 exceeds
	/// this value.
	/// </summary>
	public static int lastLevel = 200;

	public tk2dUIScrollableArea[] scrolls;

	/// <summary>
	/// Built once per handler by MakeThemeItems; entries are indexed by theme Index elsewhere.
	/// </summary>
	private List<ThemeItem> themeItems;
	/// <summary>
	/// Static maps from level or episode data to the placed LevelItem, filled during
	/// ThemeItem.Setup and read by UpdateEpisodeSign and SetJewelBox.
	/// </summary>
	public static Dictionary<Data.Level, LevelItem> episodeGateDic = new Dictionary<Data.Level, LevelItem>();
	public static Dictionary<Data.Episode, LevelItem> jewelBoxDic = new Dictionary<Data.Episode, LevelItem>();

	void Awake()
	{
		Debugger.Assert( scrolls != null );
		Debugger.Assert(ME != null);
	}

	public void DoDataExchange ()
	{
	}

	public void OnEnterScene (object param)
	{

		// The scene parameter is the move type string ("READY", "MOVE", "PORTAL" or anything else,
		// which snaps the marker in place).
		string moveType = (string)param;

		// Static event subscription; OnLeaveScene removes it, so the two calls must stay paired.
		LevelItem.onClickLevel += OnClickLevel;
		
		Scene.ShowOverlay ("WorldOverlay", null);
		// Theme, then level, then items: MakeThemeItems and MoveCharacter both read currentTheme
		// and currentLevel.
		SetCurrentTheme();
		SetCurrentLevel();
		MakeThemeItems();
		ShowUpdatePopup(()=>{
			// The marker moves after the popups offered here close.
			if(JPMAlarm.IsExpiredSevenDaysDailyReward()){
				if (Director.IsAvailableDailySpin ()) {
					PopupQueue.Show ("DailySpinPopup", string.Empty, (result) => {
						MoveCharacter (moveType);
						ScrollMoveToCharacter ();
					});
				}
				else { MoveCharacter (moveType); ScrollMoveToCharacter (); }
			}
			else{
				// The seven-day reward flow runs only while that reward period has not expired;
				// otherwise the daily spin may be offered instead.
				Day7Reward(()=>{
					MoveCharacter (moveType);
					ScrollMoveToCharacter ();
				});
			}	
		});
	}

	/// <summary>
	/// Chooses the last opened theme in array order; if none is opened, the stored currentTheme is
	/// kept.
	/// </summary>
	void SetCurrentTheme()
	{
		Data.Theme theme = DataContainer<Data.Root>.Data.currentTheme;

		foreach(Data.Theme t in DataContainer<Data.Root>.Data.themes)
		{
			if( t.record.IsOpened == true )
				theme = t;
		}
		Debugger.Assert(theme != null);
		DataContainer<Data.Root>.Data.currentTheme = theme;		
	}

	void MakeThemeItems()
	{
		// Markers are placed only on the first entry, so re-entering the scene with the same
		// handler reuses them.
		if(themeItems == null)
		{
			themeItems = new List<ThemeItem>();

			for( int i = 0; i < DataContainer<Data.Root>.Data.themes.Length; i++)
			{
				Data.Theme t = DataContainer<Data.Root>.Data.themes[i];
		
				// Each scroll i is expected to hold a child "Contents/T01", "Contents/T02" and so
				// on; for i = 2 the path is "Contents/T03".
				Transform t_root = scrolls[i].gameObject.transform.Find("Contents/T" + (i + 1).ToString("00"));

				if(t_root == null)
				{
					Debug.LogWarning("theme root not found : T" + (i + 1).ToString("00"));
					continue;
				}

				ThemeItem tItem = new ThemeItem();
				tItem.Setup(t_root, t);
				themeItems.Add(tItem);		

				// Only the current theme's scroll stays active; ChangeTheme also positions
				// themeRoot for it.
				if(t == DataContainer<Data.Root>.Data.currentTheme)
				{
					scrolls[i].transform.parent.gameObject.SetActive(true);
					scrollIndex = i;
					ChangeTheme("T" + (i + 1).ToString("00"));
				}
				else
				{
					scrolls[i].transform.parent.gameObject.SetActive(false);
				}			
			}//end for
		}
	}
	
	void MoveCharacter(string moveType)
	{

		bool useBezier = true;

		//end of game!
		if(currentLevel.record.Cleared && currentLevel.Next == null && DataContainer<Data.Root>.Data.currentTheme.Next == null)
		{	
			moveType = "NONE";

			currentLevel = DataContainer<Data.Root>.Data.currentTheme.levels[currentLevel.Index];

			StartCoroutine(CoRewardJewelBox());
		}


		if(DataContainer<Data.Root>.Data.currentTheme.record.IsOpened)
		{
			Transform par = scrolls[DataContainer<Data.Root>.Data.currentTheme.Index].transform.Find("Contents");
			ME.transform.parent = par;			
		}
		
		// These three types animate from a previous level; any other type falls through to the
		// snap branch.
		if(moveType.Equals("READY") || moveType.Equals("MOVE") || moveType.Equals("PORTAL"))
		{

			Data.Theme fromTheme = null;
			Data.Theme toTheme = null;

			Data.Level fromLevel = null;
			Data.Level toLevel = null;	
		
			//이동시킬 level과 그에따른 theme을 구한다
			if(DataContainer<Data.Root>.Data.currentTheme.Index > 0 && currentLevel.Index == 0)
			{
				int themeLastLevelIndex = DataContainer<Data.Root>.Data.themes[DataContainer<Data.Root>.Data.currentTheme.Index-1].levels.Length - 1;

				fromTheme = DataContainer<Data.Root>.Data.themes[DataContainer<Data.Root>.Data.currentTheme.Index-1];
				toTheme = DataContainer<Data.Root>.Data.currentTheme;

				fromLevel = DataContainer<Data.Root>.Data.themes[DataContainer<Data.Root>.Data.currentTheme.Index-1].levels[themeLastLevelIndex];
				toLevel = currentLevel;
				useBezier = false;
			}		
			else
			{
				fromTheme = DataContainer<Data.Root>.Data.currentTheme;
				toTheme = fromTheme;

				// Within a theme the marker starts at the level just before the current one.
				fromLevel = DataContainer<Data.Root>.Data.currentTheme.levels[currentLevel.Index - 1];
				toLevel = currentLevel;
			}

			Debugger.Assert(fromTheme != null, "MoveCharacter : Null fromTheme");
			Debugger.Assert(toTheme != null, "MoveCharacter : Null toTheme");
			Debugger.Assert(fromLevel != null, "MoveCharacter : Null fromLevel");
			Debugger.Assert(toLevel != null, "MoveCharacter : Null toLevel");

			StartCoroutine(CoRewardJewelBox(fromTheme, toTheme, fromLevel, toLevel, useBezier, moveType));
		}
		else
		{
			ThemeItem lItem = themeItems[DataContainer<Data.Root>.Data.currentTheme.Index];
			Debugger.Assert(lItem != null, "titem is null");
			
			// Refreshes every marker of the current theme before the player marker is placed on
			// one of them.
			lItem.Update();			
			
			ME.transform.position = themeItems[DataContainer<Data.Root>.Data.currentTheme.Index].levelItems[currentLevel.Index].transform.position;
			
			Vector3 pos = ME.transform.position;
			
			// Same 0.3 horizontal offset that CoNextLevel applies, so the marker sits beside the
			// level item in both paths.
			pos.x += 0.3f;
			
			ME.transform.position = pos;
			
			CharacterBounce();
			SetJewelBox();
		}
	}

	/// <summary>
	/// The first five levels show the top of the scroll. Further on, the marker's local y distance
	/// from 7 is turned into a fraction of the scrollable span: y = -13, content 40 and visible 10
	/// give 20 / 30 ≈ 0.67.
	/// </summary>
	void ScrollMoveToCharacter()
	{
		int ti = DataContainer<Data.Root>.Data.currentTheme.Index;


		if(currentLevel.Index >= 0 && currentLevel.Index < 5)
		{		
			scrolls[ti].contentContainer.transform.localPosition = Vector3.zero;
		}
		else
		{
			float delta = Mathf.Abs(ME.transform.localPosition.y - 7f);
			scrolls[ti].Value = delta/ (scrolls[ti].ContentLength - scrolls[ti].VisibleAreaLength);
		}
	}

	/// <summary>
	/// Takes the Index of the last opened level in the current theme; if none is opened it falls
	/// back to index 0.
	/// </summary>
	void SetCurrentLevel()
	{
		int currentLevelIndex = 0;

		for(int i = 0; i < DataContainer<Data.Root>.Data.currentTheme.levels.Length ; i ++)
		{
			if(DataContainer<Data.Root>.Data.currentTheme.levels[i].Opened == true)
			{
				currentLevelIndex = DataContainer<Data.Root>.Data.currentTheme.levels[i].Index;
			}
		}	
		currentLevel = DataContainer<Data.Root>.Data.currentTheme.levels[currentLevelIndex];		
		Debugger.Assert(currentLevel !=null);			
	}

	/// <summary>
	/// Reward check for the level the marker stands on, used when no move is made.
	/// </summary>
	IEnumerator CoRewardJewelBox()
	{
		Data.Episode episode = DataContainer<Data.Root>.Data.GetEpisode(DataContainer<Data.Root>.Data.currentTheme, currentLevel);
		// A reward is shown only once per episode, only after the level is cleared, and only if it
		// pays coins.
		if(!episode.record.GainedReward && currentLevel.record.Cleared && episode.rewardCoin > 0)
		{
			isMove = true;
			
			ThemeItem tItem = themeItems[DataContainer<Data.Root>.Data.currentTheme.Index];
			LevelItem lItem = tItem.levelItems[currentLevel.Index];
						
			StartCoroutine(lItem.CoOpenJewelBox());
			
			// Gives the jewel-box opening coroutine time to play before the popup covers it;
			// isMove is cleared only when the popup closes.
			yield return new WaitForSeconds(5f);
			
			Scene.ShowPopup ("EpisodeClearPopup", episode, obj=>{
				isMove = false;
				lItem.SetJewelBox(episode);				
			});	
		}
	}

	/// <summary>
	/// Before moving, the episode reward is granted if fromLevel is the last level of its episode;
	/// CoNextLevel always follows, after the popup closes in the reward case.
	/// </summary>
	IEnumerator CoRewardJewelBox(Data.Theme fromTheme, Data.Theme toTheme, Data.Level fromLevel, Data.Level toLevel, bool useSpline, string moveType)
	{

		Data.Episode fEpisode = DataContainer<Data.Root>.Data.GetEpisode(fromTheme, fromLevel);

		int lvIdx = fEpisode.levels.Count - 1;

		if(fEpisode.levels[lvIdx] == fromLevel)
		{		
			if(!fEpisode.record.GainedReward && fromLevel.record.Cleared && fEpisode.rewardCoin > 0)
			{
				isMove = true;

				ThemeItem fTheme = themeItems[fromTheme.Index];
				LevelItem fItem = fTheme.levelItems[fromLevel.Index];
				
				StartCoroutine(fItem.CoOpenJewelBox());

				 yield return new WaitForSeconds(5f);
				 
				Scene.ShowPopup ("EpisodeClearPopup", fEpisode, obj=>{
					fItem.SetJewelBox(fEpisode);
					StartCoroutine(CoNextLevel(fromTheme, toTheme, fromLevel, toLevel, useSpline, moveType));				
				});				
			}
			else
			{
				StartCoroutine(CoNextLevel(fromTheme, toTheme, fromLevel, toLevel, useSpline, moveType));				
			}
		}
		else
		{
			StartCoroutine(CoNextLevel(fromTheme, toTheme, fromLevel, toLevel, useSpline, moveType));	
		}
		yield return null;
	}
	/// <summary>
	/// Runs the move after a level clear: star reveal, optional theme switch, path movement,
	/// arrival effect and then an optional ready popup, with isMove held for most of it.
	/// </summary>
	IEnumerator CoNextLevel(Data.Theme fromTheme, Data.Theme toTheme, Data.Level fromLevel, Data.Level toLevel, bool useSpline, string moveType)
	{
		isMove = true;

		Debugger.Assert(fromLevel !=null);
		Debugger.Assert(toLevel !=null);
		Debugger.Assert(fromLevel.record.Cleared);
		Debugger.Assert(toLevel.Opened);

		ThemeItem fTheme = themeItems[fromTheme.Index];		
		Debugger.Assert(fTheme != null, "fTheme is null");
				
		ThemeItem tTheme = themeItems[toTheme.Index];
		Debugger.Assert(tTheme != null, "tTheme is null");

		LevelItem fItem = fTheme.levelItems[fromLevel.Index];		
		Debugger.Assert(fItem!=null);

		LevelItem tItem = tTheme.levelItems[toLevel.Index];
		Debugger.Assert(tItem!=null);
				
		// Stops the bounce so that it does not fight the position set here.
		if(seq != null)	seq.Kill();
		ME.transform.position = fItem.transform.position + new Vector3(0f, -0.2f, 0f);
		Vector3 pos = ME.transform.position;
		pos.x += 0.3f;
		ME.transform.position = pos;

		// Empty stars are shown and filled stars hidden so the loop below can reveal them one by
		// one.
		if(fromLevel.record.Cleared)
		{
			fItem.emptyStars.SetActive(true);
			fItem.stars[0].gameObject.SetActive(false);
			fItem.stars[1].gameObject.SetActive(false);
			fItem.stars[2].gameObject.SetActive(false);
		}
		else
		{
			fItem.emptyStars.SetActive(false);
		}


		//stars
		for(int i = 0 ; i < fItem.stars.Length ; i ++)
		{
			// Grade is the number of stars earned; with Grade 2, stars 0 and 1 fade in 0.3 seconds
			// apart and star 2 stays hidden.
			if(i < fromLevel.record.Grade)
			{
				yield return new WaitForSeconds(0.3f);
				fItem.stars[i].gameObject.PopupFadeIn(0.3f);
			}
		}	

		yield return new WaitForSeconds(0.3f);	
						
		if(moveType.Equals("PORTAL"))
		{
			string n = string.Empty;
			// The gate name is built from the previous theme's number: current theme Index 1 gives
			// "Go02", 2 gives "Go03", 3 gives "Go04"; any other Index gives no gate and no theme
			// switch.
			if(DataContainer<Data.Root>.Data.currentTheme.Index - 1 == 0)
			{
				n = "Go02";
			}
			else if(DataContainer<Data.Root>.Data.currentTheme.Index - 1 == 1)
			{
				n = "Go03";
			}
			else if(DataContainer<Data.Root>.Data.currentTheme.Index - 1 == 2)
			{
				n = "Go04";
			}
			
			if(n != string.Empty)
			{
				ChangeThemeWithAnimation(n);
			}
			
			ScrollMoveToCharacter();
			
			// Without the spline, a portal move places the marker on the target directly instead
			// of tweening it.
			if(!useSpline)
			{
				ME.transform.position = tItem.transform.position + new Vector3(0f, -0.2f, 0f);
			}
			yield return new WaitForSeconds(Scene.SceneChangeTime);
		}
		
		//캐릭터 이동
		if(useSpline)
		{
			float dur = 0.5f;
			float time = 0f;
			float tVal = 0f;

			// splinePos values are fractions set in ThemeItem.Setup; moving from 0.2 to 0.3 at
			// time 0.25 of 0.5 samples the path at 0.25.
			float tDelta = tItem.splinePos - fItem.splinePos;
			
			while(time < dur)
			{				
				time += Time.deltaTime;
				tVal = fItem.splinePos + tDelta * time / dur;
				
				Vector3 pos1 = fTheme.path.GetPointByDistance(tVal);
				
				ME.transform.position = pos1;				
				yield return null;
			}			
			
			// time can pass dur on the last frame, so the marker is snapped onto the target with
			// the usual offsets.
			ME.transform.position = tItem.transform.position + new Vector3(0f, -0.2f, 0f);
			pos = ME.transform.position;
			pos.x += 0.3f;
			ME.transform.position = pos;	
			
		}
		else if(!moveType.Equals("PORTAL"))
		{
			HOTween.To(ME.transform, 0.5f, new TweenParms().Prop("position", tItem.transform.position + new Vector3(0f, -0.2f, 0f)).Ease(EaseType.Linear));			
		}
		
		yield return new WaitForSeconds(0.5f);
		
		ParticlePlayer pp = BMPool.GetItem<ParticlePlayer>("ConvertToSpecial_02", null);
		pp.transform.position = tItem.transform.position;
		pp.Play();
		BMSoundHelper.Play("change_block", false, 1f);
		
		yield return new WaitForSeconds(0.5f);
		
		// Refreshes the target marker so its state is redrawn after the arrival effect.
		tItem.UpdateItem(DataContainer<Data.Root>.Data.currentTheme, toLevel);
		
		yield return new WaitForSeconds(0.5f);
		
		// Cleared before the call below, because OnClickLevel returns at once while isMove is
		// true.
		isMove = false;
		
		if(moveType.Equals("READY") || moveType.Equals("PORTAL"))
		{
			// READY and PORTAL moves open the ready popup for the new level by themselves; MOVE
			// only places the marker.
			OnClickLevel(tItem, DataContainer<Data.Root>.Data.currentTheme, toLevel);
		}
		
		yield return new WaitForSeconds(1f);
		
		CharacterBounce();
	}

	/// <summary>
	/// Undoes the scene setup: stops the bounce, unsubscribes from level clicks and closes the
	/// overlay.
	/// </summary>
	public void OnLeaveScene ()
	{
		isMove = false;
		if(seq != null)
		{
			seq.Kill();
		}

		LevelItem.onClickLevel -= OnClickLevel;
		Scene.CloseOverlay ("WorldOverlay");
	}

	/// <summary>
	/// Makes the clicked level current, then decides between the ready popup and the episode
	/// purchase popup.
	/// </summary>
	void OnClickLevel(LevelItem item, Data.Theme theme, Data.Level level)
	{

		if(isMove)
		{ 
			return;
		}

		BMSoundHelper.Play("button_click", false, 1f);

		Debugger.Assert(theme != null);
		Debugger.Assert(level != null);

		DataContainer<Data.Root>.Data.currentTheme = theme;
		currentLevel = level;

		Data.Episode episode = DataContainer<Data.Root>.Data.GetEpisode(theme, level);
		// Only the first level of an episode acts as the gate; enough total stars open the episode
		// and save that state before playing.
		if(level == episode.levels[0])
		{
			if(DataContainer<Data.Root>.Data.TotalStarCount >= episode.requireStarCount)
			{
				episode.record.IsOpened = true;
				episode.SaveContext();
				
				ShowReadyPopup(level);
			}
			else
			{
				if(episode.record.IsOpened)
				{ 
					ShowReadyPopup(level);
				}
				else
				{				
					// The purchase popup returns a bool; on true, the gate marker is redrawn with
					// the episode sign.
					Scene.ShowPopup ("EpisodePurchasePopup", episode, isOpen =>{
						bool b = (bool)isOpen;
						if(b)
						{
							item.SetEpisodeSign(episode);
						}
					});
				}
			}
		}
		else
		{
			ShowReadyPopup(level);
		}
		
		UpdateEpisodeSign();
	}

	/// <summary>
	/// Gate items end in a two-digit map number: "Go03" gives map 3 and theme index 2.
	/// Convert.ToInt32 throws if the last two characters are not digits.
	/// </summary>
	void OnClickGate(tk2dUIItem item)
	{

		string n = item.name.Substring(item.name.Length-2,2);
		int gIdx = System.Convert.ToInt32(n) ; //지도번호

		int thIdx = gIdx-1; //0-3까지 theme번호
		if(thIdx < 0)
		{
			return;
		}

		//gate open
		if(!DataContainer<Data.Root>.Data.themes[thIdx].record.IsOpened)
		{
			return;
		}

		BMSoundHelper.Play("button_click", false, 1f);

		ChangeThemeWithAnimation(item.name);
	}	

	/// <summary>
	/// Same parsing as OnClickGate; it returns true only when the numbered theme is opened.
	/// </summary>
	bool IsGateOpen(string name)
	{
		string n = name.Substring(name.Length-2,2);
		int gIdx = System.Convert.ToInt32(n) ; //지도번호
	
		int thIdx = gIdx-1; //0-3까지 theme번호
		if(thIdx < 0)
		{
			return false;
		}
	
		//gate open
		if(!DataContainer<Data.Root>.Data.themes[thIdx].record.IsOpened)
		{
			return false;
		}	
		return true;
	}

	/// <summary>
	/// The scroll is hidden and the theme switched inside the first callback handed to the fade
	/// transition.
	/// </summary>
	void ChangeThemeWithAnimation(string name)
	{
		ITransition transition =  new FadeTransition();

		TaskManager.StartCoroutine(transition.ShowTransitionEffect(Scene.SceneChangeTime, () =>{
			scrolls[scrollIndex].transform.parent.gameObject.SetActive(false);
			ChangeTheme(name);
			return; 
		}, () =>{ return; }));
	}
	

	/// <summary>
	/// Shows the numbered theme's scroll and shifts themeRoot 30 units left per theme: "Go03" gives
	/// index 2 and x = -60.
	/// </summary>
	void ChangeTheme(string name)
	{
		string n = name.Substring(name.Length-2,2);
		int gIdx = System.Convert.ToInt32(n) ; //지도번호
		
		scrolls[gIdx-1].transform.parent.gameObject.SetActive(true);

		scrollIndex = gIdx-1;	

		float xInterval = -30f;
		themeRoot.transform.localPosition = new Vector3(xInterval * (gIdx-1), 0f, 0f);

		Scene.SendMessage<WorldOverlayHandler> ("CloseMinimap", null, SendMessageOptions.RequireReceiver);
	
		// Each theme sets the gate effects for its neighbours: the first and last themes have one
		// gate, the middle two have two.
		if(scrollIndex == 0 )
		{
			SetGateStatus("Go02", scrolls[scrollIndex]);
		}
		else if(scrollIndex == 1 )
		{	
			SetGateStatus("Go01", scrolls[scrollIndex]);
			SetGateStatus("Go03", scrolls[scrollIndex]);
		}
		else if(scrollIndex == 2 )
		{
			SetGateStatus("Go02", scrolls[scrollIndex]);
			SetGateStatus("Go04", scrolls[scrollIndex]);
		}
		else if(scrollIndex == 3 )
		{
			SetGateStatus("Go03", scrolls[scrollIndex]);
		}
	}

	IEnumerator CoChangeTheme(string name)
	{
		float animateSec = Scene.SceneChangeTime;
		
		ITransition transition =  new FadeTransition();
		
		transition.ShowTransitionEffect(animateSec, () =>{			
			scrolls[scrollIndex].transform.parent.gameObject.SetActive(false);
			ChangeTheme(name);
		}, () =>{});
		
		yield return null;
	}

	/// <summary>
	/// The popup result is an int cast to READY_RESULT; only PLAY moves to the play scene, carrying
	/// the level.
	/// </summary>
	void ShowReadyPopup(Data.Level level)
	{
		Scene.ShowPopup ("PlayReadyPopup", level, param=>{
			READY_RESULT result = (READY_RESULT)((int)param);

			if(result == READY_RESULT.PLAY)
			{
				Scene.ChangeTo("PlayScene", level);
			}
		});
	}

	/// <summary>
	/// Loops forever: after 0.2 s the marker drops 0.25 over 0.3 s, then returns to the position
	/// captured here over 0.6 s.
	/// </summary>
	void CharacterBounce()
	{
		if(seq != null)	seq.Kill();

		Vector3 pos = ME.transform.localPosition;

		seq = new Sequence(new SequenceParms().Loops(-1));
		seq.Insert( 0.2f, HOTween.To(ME.transform, 0.3f, new TweenParms().Prop("localPosition", ME.transform.localPosition + new Vector3(0f, -0.25f, 0f)).Ease(EaseType.Linear)));
		seq.Append( HOTween.To(ME.transform, 0.6f, new TweenParms().Prop("localPosition", pos).Ease(EaseType.Linear)));
		seq.Play();
	}

	/// <summary>
	/// Redraws every jewel box that Setup registered in the static map.
	/// </summary>
	void SetJewelBox()
	{

		foreach(Data.Episode ep in jewelBoxDic.Keys)
		{				

			jewelBoxDic[ep].SetJewelBox(ep);
		}
	}



	/// <summary>
	/// Re-checks the unlock for the current episode, then redraws the sign only when the current
	/// level opens that episode.
	/// </summary>
	void UpdateEpisodeSign()
	{
		Data.Episode ep = DataContainer<Data.Root>.Data.GetEpisode(DataContainer<Data.Root>.Data.currentTheme, currentLevel);

		CheckUnlockedEpisode(ep);

		// The indexer reads a level registered during ThemeItem.Setup; a level that was not placed
		// would throw here.
		LevelItem lvItem = episodeGateDic[currentLevel];
		if(ep.levels[0] == currentLevel)
		{			
			lvItem.SetEpisodeSign(ep);
		}
	}
	
	void OnEscape ()
	{
		Scene.ChangeTo("MainScene");

	}

	/// <summary>
	/// Opens the episode and saves it once the total star count reaches its requirement; it never
	/// closes an episode.
	/// </summary>
	void CheckUnlockedEpisode(Data.Episode episode)
	{
		if( episode.requireStarCount <= DataContainer<Data.Root>.Data.TotalStarCount)
		{
			episode.record.IsOpened = true;
			episode.SaveContext();
		}
	}

	/// <summary>
	/// The callback always runs exactly once, either after a reward popup closes or directly.
	/// </summary>
	void Day7Reward(Action callback)
	{
		
		string startDay = PlayerPrefs.GetString("REWARD_START", "NONE");
		string timeStamp = PlayerPrefs.GetString("REWARD_TIME", "NONE");

		// First run: the start time is stored and the popup is shown at once.
		if(startDay.Equals("NONE"))
		{
			PlayerPrefs.SetString("REWARD_START", DateTime.Now.ToString());
			PlayerPrefs.Save();	
			
			Scene.ShowPopup("Day7RewardPopup", null, result=>{
				
				JPMAlarm.RegisterDay7RewardAlarm();
				
				if(callback != null)
				{ 
					callback();
				}
				
			});				
		}
		else
		{
			// A start time without a REWARD_TIME stamp shows the popup through the queue.
			if(timeStamp.Equals("NONE"))	
			{			
				PopupQueue.Show("Day7RewardPopup", null, result=>{			
					
					JPMAlarm.RegisterDay7RewardAlarm();
					
					if(callback != null)
					{ 
						callback();
					}
				});
			}
			else
			{
				// The popup is offered only within seven days of the start and only once a full
				// day has passed since the stamp: a 30-hour gap gives Days = 1 and shows it, while
				// 20 hours gives 0 and skips it.
				TimeSpan tsp1 = DateTime.Now - DateTime.Parse(startDay);
				if(tsp1.Days < 7)
				{
					TimeSpan tsp2 = DateTime.Now - DateTime.Parse(timeStamp);
					
					if(tsp2.Days > 0)
					{
						PopupQueue.Show("Day7RewardPopup", null, result=>{
							
							JPMAlarm.RegisterDay7RewardAlarm();
							
							if(callback != null)
							{ 
								callback();
							}
						});
					}
					else
					{
						if(callback != null)
						{ 
							callback();
						}
					}			
				}
				else
				{
					if(callback != null)
					{ 
						callback();
					}
				}				
			}			
		}
	}

	/// <summary>
	/// Turns the gate's Effects child on for an opened theme and off otherwise.
	/// </summary>
	void SetGateStatus(string name, tk2dUIScrollableArea scroll)
	{
		bool isGateOpen = IsGateOpen(name);
		GameObject g = scroll.transform.Find("Contents/Gate/"+name+"/Effects").gameObject;
		if(isGateOpen)
		{
			g.SetActive(true);
		}
		else
		{
			g.SetActive(false);
		}
	}

	/// <summary>
	/// Every path stores 3 as the count, so the popup appears at most on the first call, and only
	/// when "lastPlayed" already exists. On a first launch without that key the count is set to 3
	/// and the popup never shows.
	/// </summary>
	void ShowUpdatePopup(Action callback)
	{
		
		int countOfShow = PlayerPrefs.GetInt("UpdatePopupSaw", 0);
		
		if(PlayerPrefs.HasKey("lastPlayed"))
		{
			if(countOfShow < 3)
			{
				PlayerPrefs.SetInt("UpdatePopupSaw", 3);
				PlayerPrefs.Save();
				
				PopupQueue.Show("UpdatePopup", string.Empty, result=>{	
					
					if(callback != null) 
					{ 
						callback();
					}
				});
			}
			else
			{
				PlayerPrefs.SetInt("UpdatePopupSaw", 3);
				PlayerPrefs.Save();	
				if(callback != null) { callback();}
			}
		}
		else
		{
			PlayerPrefs.SetInt("UpdatePopupSaw", 3);
			PlayerPrefs.Save();	
			
			if(callback != null) { callback();}
		}	
	}

	/// <summary>
	/// Per-theme layout: the spline path and the pooled LevelItem markers placed along it, in
	/// episode and level order.
	/// </summary>
	private class ThemeItem
	{
		public Data.Theme theme;
		public Transform root;
		public BezierSpline path;
		public List<LevelItem> levelItems = new List<LevelItem>();

		public void Setup(Transform themeRoot, Data.Theme theme)
		{
			Debugger.Assert(theme != null);
			Debugger.Assert(themeRoot != null);

			this.theme = theme;
			root = themeRoot;
			path = themeRoot.Find("path").GetComponent<BezierSpline>();
			Debugger.Assert(path != null);

			Vector3 offset = new Vector3(0f, 0.2f, -3f);
			int levelCount = theme.levels.Length;
			// Markers are spaced evenly over the path: 11 levels give a step of 0.1, so the fourth
			// marker sits at 0.3. A theme with one level divides by zero.
			float step = 1f / (levelCount - 1);
			int itemIndex = 0;
			bool reachedLastLevel = false;

			for(int e = 0; e < theme.episodes.Length; e++)
			{
				for(int l = 0; l < theme.episodes[e].levels.Count; l++)
				{
					// Stops both loops once a level passes lastLevel, so later levels get no
					// marker.
					if(theme.baseIndex + theme.episodes[e].levels[l].Index + 1 > WorldScene2Handler.lastLevel)
					{
						reachedLastLevel = true;
						break;
					}

					Vector3 pos = path.GetPointByDistance(itemIndex * step) + offset;
					// The pooled item is parented under the theme root, and its splinePos is
					// recorded for CoNextLevel's path movement.
					LevelItem pooled = BMPool.GetItem<LevelItem>("Level", themeRoot);
					pooled.splinePos = itemIndex * step;
					pooled.transform.position = pos;

					LevelItem lItem = pooled.GetComponent<LevelItem>();
					WorldScene2Handler.episodeGateDic.Add(theme.episodes[e].levels[l], lItem);
					Debugger.Assert(lItem != null);

					lItem.UpdateItem(theme, theme.episodes[e].levels[l]);

					// The first level of each episode carries the gate; it unlocks by stars here,
					// the same way CheckUnlockedEpisode does.
					if(l == 0)
					{
						if(theme.episodes[e].requireStarCount <= DataContainer<Data.Root>.Data.TotalStarCount)
						{
							theme.episodes[e].record.IsOpened = true;
							theme.episodes[e].SaveContext();
						}
						lItem.SetEpisodeGate(theme.episodes[e]);

						if(theme.episodes[e].levels[l].Opened)
						{
							lItem.SetEpisodeSign(theme.episodes[e]);
						}
					}

					// The last level of each episode carries the jewel box and is registered for
					// SetJewelBox.
					if(l == theme.episodes[e].levels.Count - 1)
					{
						lItem.SetJewelBox(theme.episodes[e]);
						WorldScene2Handler.jewelBoxDic.Add(theme.episodes[e], lItem);
					}

					levelItems.Add(lItem);
					itemIndex++;
				}

				if(reachedLastLevel)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Redraws each marker from the level it already holds, without placing new markers.
		/// </summary>
		public void Update()
		{
			foreach(LevelItem lItem in levelItems)
			{
				lItem.UpdateItem(theme, lItem.level);
			}
		}
	}
}
