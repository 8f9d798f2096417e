/*
 * Runs the world map scene. On entry it picks the furthest opened theme and level, builds one
 * ThemeItem per theme root found under the scroll content, places the character and scrolls to it.
 * Each ThemeItem lays its levels along a Bezier path and registers episode gates and jewel boxes
 * in static dictionaries. With READY or MOVE, the character first plays any pending jewel-box
 * reward, then reveals stars and moves to the next level, while isMove blocks clicks. Clicking a
 * level opens either the play-ready popup or an episode purchase popup, depending on stars and
 * episode state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Diagnostics;

public class WorldSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;
    
    /// <summary>
    /// Global level index at or past which the character does not move; MoveCharacter then places
    /// it on the level before the current one.
    /// </summary>
    public static int lastLevel = 408;
    
    /// <summary>
    /// Keyed by level and filled by ThemeItem.Setup with Add, which throws if a level is already a
    /// key, so each level must be set up only once while the dictionary lives.
    /// </summary>
    public static Dictionary<Data.Level, LevelItem> episodeGateDic = new Dictionary<Data.Level, LevelItem>();
    /// <summary>
    /// Maps each episode to the item of its last level; SetJewelBox walks it to redraw every box.
    /// </summary>
    public static Dictionary<Data.Episode, LevelItem> jewelBoxDic = new Dictionary<Data.Episode, LevelItem>();
    
    public GameObject ME;
    
    private Data.Level currentLevel;
    /// <summary>
    /// True while a reward or move coroutine runs; OnClickLevel ignores clicks while it is set.
    /// </summary>
    private bool isMove = false;
    /// <summary>
    /// Looping bounce sequence; it is killed before a new bounce or move starts so two tweens do
    /// not drive ME at once.
    /// </summary>
    private Sequence seq;
    
    /// <summary>
    /// Per-theme view data. MoveCharacter and CoNextLevel index levelItems by a level's Index, so
    /// the build order has to match that index.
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
            this.root = themeRoot;
            // Requires a child named path that carries a BezierSpline.
            this.path = themeRoot.Find("path").GetComponent<BezierSpline>();
            Debugger.Assert(path != null);
            
            // Lifts each level marker 0.2 above the path point and shifts it by -3 in z.
            var offsetPos = new Vector3(0f, 0.2f, -3f);
            
            var levelCount = theme.levels.Length;
            // Spacing that spreads levels evenly from 0 to 1 along the path; 5 levels give steps
            // of 0.25 at 0, 0.25, 0.5, 0.75 and 1. The counter i runs across all episodes, so
            // their level lists together should hold theme.levels.Length entries for the last one
            // to land at 1.
            var levelTerm = 1f / (levelCount - 1);
            
            int i = 0;
            for (int ei=0; ei<theme.episodes.Length; ei++)
            {
                for (int li=0; li < theme.episodes[ei].levels.Count; li++)
                {
                    var pos = path.GetPointByDistance(i * levelTerm) + offsetPos;
                    var item = BMPool.GetItem<LevelItem>("Level", themeRoot);
                    // Stored so that CoNextLevel can walk the path between two markers.
                    item.splinePos = i * levelTerm;
                    item.transform.position = pos;
                    
                    var levelItem = item.GetComponent<LevelItem>();
                    episodeGateDic.Add(theme.episodes[ei].levels[li], levelItem);
                    Debugger.Assert(levelItem != null);
                    levelItem.UpdateItem(theme, theme.episodes[ei].levels[li]);
                    
                    if(li == 0){
                        
                        // 별 개수로 잠긴 에피소드가 해금됐는지 체크
                        if(theme.episodes[ei].requireStarCount <= DataContainer<Data.Root>.Data.TotalStarCount)
                        {
                            theme.episodes[ei].record.IsOpened = true;
                            theme.episodes[ei].SaveContext();
                        }
                            
                        // 에피소드 첫번째 레벨인 경우 에피소드 게이트 표시
                        levelItem.SetEpisodeGate(theme.episodes[ei]);
                        
                        // 에피소드 첫번째 레벨이 열려있으면 잠금표시 제거 (열수있다는 표시)
                        if(theme.episodes[ei].levels[li].Opened)
                            levelItem.SetEpisodeSign(theme.episodes[ei]);
                    }
                    
                    // The last level of each episode also carries the jewel box and is registered
                    // in jewelBoxDic.
                    if(li == theme.episodes[ei].levels.Count - 1)
                    {
                        // 에피소드 마지막 레벨인 경우 보석상자 표시
                        levelItem.SetJewelBox(theme.episodes[ei]);
                        jewelBoxDic.Add(theme.episodes[ei], levelItem);
                    }
                    
                    levelItems.Add(levelItem);
                    i++;
                }
            }
        }
        
        /// <summary>
        /// Redraws every level item from current data; MoveCharacter calls it before snapping ME
        /// onto a level.
        /// </summary>
        public void Update()
        {
            foreach(var item in this.levelItems){
                item.UpdateItem(theme, item.level);
            }
        }
    }
    
    public tk2dUIScrollableArea scroll;
    private List<ThemeItem> themeItems;
    
    void Awake()
    {
        Debugger.Assert(scroll != null);
        Debugger.Assert(ME != null);
    }
    
    public void DoDataExchange()
    {
        
    }
    
    /// <summary>
    /// param must be a non-null string move type. The order matters: SetCurrentLevel reads the
    /// theme chosen by SetCurrentTheme, MoveCharacter needs themeItems, and the scroll target is
    /// read from ME after MoveCharacter has run.
    /// </summary>
    public void OnEnterScene(object param)
    {
        string moveType = (string)param;
        
        // Subscribed here and removed in OnLeaveScene, so each entry must be paired with a leave.
        LevelItem.onClickLevel += OnClickLevel;
        Scene.ShowOverlay("WorldOverlay", null);
        
        SetCurrentTheme();
        SetCurrentLevel();
        MakeThemeItems();
        MoveCharacter(moveType);
        ScrollMoveToCharacter();
    }
    
    /// <summary>
    /// Starts from the saved current theme, then takes the last opened theme in array order; if
    /// themes 0 and 1 are opened, theme 1 wins. If none is opened, the saved theme stays.
    /// </summary>
    private void SetCurrentTheme()
    {
        var theme = DataContainer<Data.Root>.Data.currentTheme;
        foreach(var t in DataContainer<Data.Root>.Data.themes){
            if(t.record.IsOpened)
                theme = t;
        }
        
        Debugger.Assert(theme != null);
        DataContainer<Data.Root>.Data.currentTheme = theme;
    }
    
    private void MakeThemeItems()
    {
        // Built once per handler instance; later entries reuse the existing items.
        if(themeItems == null)
        {
            themeItems = new List<ThemeItem>();
            
            for(int i=0; i<DataContainer<Data.Root>.Data.themes.Length; i++)
            {
                var theme = DataContainer<Data.Root>.Data.themes[i];
                // Roots are found by T plus a two-digit number counted from 1, so index 0 finds
                // T01 and index 11 finds T12.
                var themeRoot = scroll.contentContainer.transform.Find("T"+(i+1).ToString("00")); 
                // A missing root is logged and skipped, and later themes then sit at a lower
                // position in themeItems than their Index.
                if(themeRoot == null){
                    Debug.LogWarning("theme root not found : " + "T"+(i+1).ToString("00"));
                    continue;
                }
                
                
                var item = new ThemeItem();
                item.Setup(themeRoot, theme);
                
                themeItems.Add(item);
            }
            
        }
    }
    
    private void MoveCharacter(string moveType)
    {
        bool useSpline = true;
		
        if(currentLevel.GlobalIndex >= lastLevel){
            // 마지막 레벨은 무조건 움직이지 않음   
            moveType = "NONE";
            currentLevel = DataContainer<Data.Root>.Data.currentTheme.levels[currentLevel.Index-1];
        }
        
        // READY and MOVE both animate; READY also opens the play-ready popup for the target once
        // the move ends.
        if(moveType.Equals("READY") || moveType.Equals("MOVE"))
        {
            Data.Theme fromTheme = null;
            Data.Theme toTheme = null;
            Data.Level fromLevel = null;
            Data.Level toLevel = null;
            
            if(DataContainer<Data.Root>.Data.currentTheme.Index > 0 && currentLevel.Index == 0){
                // 테마처음에서 움직이는 경우
                int fi = DataContainer<Data.Root>.Data.themes[DataContainer<Data.Root>.Data.currentTheme.Index - 1].levels.Length - 1;
                fromTheme = DataContainer<Data.Root>.Data.themes[DataContainer<Data.Root>.Data.currentTheme.Index-1];
                toTheme = DataContainer<Data.Root>.Data.currentTheme;
                fromLevel = DataContainer<Data.Root>.Data.themes[DataContainer<Data.Root>.Data.currentTheme.Index-1].levels[fi];
                toLevel = currentLevel;
                // The start marker lies on the previous theme's path, so a straight tween replaces
                // the spline walk.
                useSpline = false;
            }
            else{
                // 평소
                fromTheme = DataContainer<Data.Root>.Data.currentTheme;
                toTheme = fromTheme;
                fromLevel = DataContainer<Data.Root>.Data.currentTheme.levels[currentLevel.Index-1];
                toLevel = currentLevel;
            }
            
            Debugger.Assert(fromTheme != null, "MoveCharacter : Null fromTheme");
            Debugger.Assert(toTheme != null, "MoveCharacter : Null toTheme");
            Debugger.Assert(fromLevel != null, "MoveCharacter : Null fromLevel");
            Debugger.Assert(toLevel != null, "MoveCharacter : Null toLevel");
            
            StartCoroutine(CoRewardJewelBox(fromTheme, toTheme, fromLevel, toLevel, useSpline, moveType));
        }
        else
        {
            // No move: refresh the theme's items, snap ME onto the current level, restart the
            // bounce and redraw all jewel boxes.
            var titem = themeItems[DataContainer<Data.Root>.Data.currentTheme.Index];
            Debugger.Assert(titem != null, "titem is null");
            titem.Update();
            ME.transform.position = themeItems[DataContainer<Data.Root>.Data.currentTheme.Index].levelItems[currentLevel.Index].transform.position;
            
            CharacterBounce();
            
            SetJewelBox();
        }
    }
    
    void ScrollMoveToCharacter()
    {
        // Theme 0 levels 0 to 4 fit on screen, so the content is reset to its start.
        if(DataContainer<Data.Root>.Data.currentTheme.Index == 0 && currentLevel.Index >= 0 && currentLevel.Index < 5){
            // scroll할필요없음
            scroll.contentContainer.transform.localPosition = Vector3.zero;
        }
        else{
            // Turns ME's local y into a scroll fraction: the distance from y=7 divided by the
            // scrollable range. ME at y=-43 gives 50, and with content length 210 and visible
            // length 10 the value is 50/200 = 0.25.
            float targetY = Mathf.Abs(ME.transform.localPosition.y - 7);
            scroll.Value = targetY / (scroll.ContentLength-scroll.VisibleAreaLength);
        }
    }
    
    /// <summary>
    /// Takes the Index of the last opened level in the current theme and uses it as the array
    /// position, defaulting to 0; with levels 0 to 3 opened it picks 3.
    /// </summary>
    private void SetCurrentLevel()
    {
        int currentLevelIndex = 0;
        for(int i=0; i<DataContainer<Data.Root>.Data.currentTheme.levels.Length; i++)
        {
            if(DataContainer<Data.Root>.Data.currentTheme.levels[i].Opened)
                currentLevelIndex = DataContainer<Data.Root>.Data.currentTheme.levels[i].Index;
        }
        currentLevel = DataContainer<Data.Root>.Data.currentTheme.levels[currentLevelIndex];
        Debugger.Assert(currentLevel != null);
    }
    
    /// <summary>
    /// Opens the jewel box only when the level just left is its episode's last, is cleared, gives
    /// coins and its reward is not yet collected. After the 5-second wait, the EpisodeClearPopup's
    /// close callback continues into CoNextLevel; every other case goes straight to CoNextLevel.
    /// </summary>
    private IEnumerator CoRewardJewelBox(Data.Theme fromTheme, Data.Theme toTheme, Data.Level fromLevel, Data.Level toLevel, bool useSpline, string moveType)
    {
        var fEpisode = DataContainer<Data.Root>.Data.GetEpisode(fromTheme, fromLevel);
        int lvIdx = fEpisode.levels.Count - 1;
        if(fEpisode.levels[lvIdx] == fromLevel){
            // 마지막 레벨
            if(!fEpisode.record.GainedReward && fromLevel.record.Cleared && fEpisode.rewardCoin > 0){
                // 아직 보상을 안 받았고, 이번에 클리어했으면
                isMove = true;
                var fTheme = themeItems[fromTheme.Index];
                var fItem = fTheme.levelItems[fromLevel.Index];
                StartCoroutine(fItem.CoOpenJewelBox());
                yield return new WaitForSeconds(5f);
                
                Scene.ShowPopup("EpisodeClearPopup", fEpisode, delegate(object obj) {
                    fItem.SetJewelBox(fEpisode);
                    StartCoroutine(CoNextLevel(fromTheme, toTheme, fromLevel, toLevel, useSpline, moveType));
                });
            }
            else{
                // 이전에 이미 받았음, 모두 보상상자를 먹은 경우
                StartCoroutine(CoNextLevel(fromTheme, toTheme, fromLevel, toLevel, useSpline, moveType));
            }
        }
        else{
            // 중간 레벨인 경우
            StartCoroutine(CoNextLevel(fromTheme, toTheme, fromLevel, toLevel, useSpline, moveType));
        }
        
        yield return null;
    }
    
    /// <summary>
    /// Reveals the stars earned on the level just left, moves ME to the target marker, plays an
    /// effect, redraws the target marker and then releases isMove.
    /// </summary>
    private IEnumerator CoNextLevel(Data.Theme fromTheme, Data.Theme toTheme, Data.Level fromLevel, Data.Level toLevel, bool useSpline, string moveType)
    {
        isMove = true;
        
        Debugger.Assert(fromLevel != null);
        Debugger.Assert(toLevel != null);
        Debugger.Assert(fromLevel.record.Cleared);
        Debugger.Assert(toLevel.Opened);
        
        var fTheme = themeItems[fromTheme.Index];
        Debugger.Assert(fTheme != null, "fTheme is null");
        
        var tTheme = themeItems[toTheme.Index];
        Debugger.Assert(tTheme != null, "tTheme is null");
          
        var fItem = fTheme.levelItems[fromLevel.Index];
        Debugger.Assert(fItem != null);
        
        var tItem = tTheme.levelItems[toLevel.Index];
        Debugger.Assert(tItem != null);
        
        if(seq != null)
            seq.Kill();
        
        // ME starts 0.2 below the previous marker, the same offset used for its final position.
        ME.transform.position = fItem.transform.position + new Vector3(0f, -0.2f, 0f);
        
        // Hides the three star sprites over the empty-star frame so they can be revealed one at a
        // time.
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
        
        for(int i=0; i<fItem.stars.Length; i++)
        {
            // Each star below Grade gets the filled sprite at half scale and fades in 0.3 seconds
            // after the previous one; Grade 2 reveals stars 0 and 1 and leaves star 2 hidden.
            if(i < fromLevel.record.Grade){
                fItem.stars[i].spriteName = "icon_star";
                fItem.stars[i].scale = Vector3.one * 0.5f;
                
                yield return new WaitForSeconds(0.3f);
                
                fItem.stars[i].gameObject.PopupFadeIn(0.3f);
            }
        }
        
        // 적용되려면 시간이 좀 걸림
        yield return new WaitForSeconds(0.3f);
        
        if(useSpline)
        {
            // bezierspline
            float dur = 0.5f;
            float time = 0f;
            float tVal = 0f;
            // Walks the spline by distance over 0.5 seconds; going from 0.25 to 0.5, the distance
            // at time 0.25 is 0.375. Time can overshoot dur, so ME is snapped to the target marker
            // after the loop.
            float tDelta = tItem.splinePos - fItem.splinePos;
            while(time < dur){
                time += Time.deltaTime;
                tVal = fItem.splinePos + tDelta * time / dur;
                Vector3 pos = fTheme.path.GetPointByDistance(tVal);
                ME.transform.position = pos;
                yield return null;
            }
            ME.transform.position = tItem.transform.position + new Vector3(0f, -0.2f, 0f);
        }
        else
        {
            // hotween
            
            HOTween.To(ME.transform, 0.5f, new TweenParms().
                                            Prop("position", tItem.transform.position + new Vector3(0f, -0.2f, 0f)).
                                            Ease(EaseType.Linear));
        }
        
        yield return new WaitForSeconds(0.5f);
        
        var pp = BMPool.GetItem<ParticlePlayer>("ConvertToSpecial_02", null);
        pp.transform.position = tItem.transform.position;
        pp.Play();
        
        BMSoundHelper.Play("change_block", false, 1f);
        
        yield return new WaitForSeconds(0.5f);
        // The target marker is redrawn from the current theme only after the effect has played.
        tItem.UpdateItem(DataContainer<Data.Root>.Data.currentTheme, toLevel);
        
        yield return new WaitForSeconds(0.5f);
        
        // Clicks are accepted again from here, which is what lets the READY path's OnClickLevel
        // call below go through.
        isMove = false;

        if (moveType.Equals("READY"))
        {
            OnClickLevel(tItem, DataContainer<Data.Root>.Data.currentTheme, toLevel);
        }
        
        // The bounce restarts a second later from wherever ME is at that moment.
        yield return new WaitForSeconds(1f);
        
        CharacterBounce();
    }
    
    /// <summary>
    /// Undoes the subscription and overlay made in OnEnterScene and stops the bounce.
    /// </summary>
    public void OnLeaveScene()
    {
        isMove = false;
        if(seq != null) 
            seq.Kill();
        
        LevelItem.onClickLevel -= OnClickLevel;
        Scene.CloseOverlay("WorldOverlay");
        
    }
    
    /// <summary>
    /// Ignored while isMove is set; otherwise records the clicked theme and level as current before
    /// choosing a popup.
    /// </summary>
    private void OnClickLevel(LevelItem item, Data.Theme theme, Data.Level level)
    {
        if(isMove)
            return;
        
        BMSoundHelper.Play("button_click", false, 1f);
        
        Debugger.Assert(theme != null);
        Debugger.Assert(level != null);
        DataContainer<Data.Root>.Data.currentTheme = theme;
        currentLevel = level;
		
        
        
        var episode = DataContainer<Data.Root>.Data.GetEpisode(theme, level);
        // Only an episode's first level can be gated; every later level goes straight to the ready
        // popup.
        if(level == episode.levels[0])
        {
            // 에피소드 첫레벨
            if(DataContainer<Data.Root>.Data.TotalStarCount >= episode.requireStarCount)
            {
                // 구매조건을 만족하면 바로 플레이
                episode.record.IsOpened = true;
                episode.SaveContext();
                
                ShowReadyPopup(level);
            }
            else
            {
                if(episode.record.IsOpened)
                {
                    // 이미 플레이 가능한 상태
                    ShowReadyPopup(level);
                }
                else
                {
                    // 구매창 띄우기
                    Scene.ShowPopup("EpisodePurchasePopup", episode, delegate(object isOpen) {
                        // The purchase popup must return a boolean; true means the episode opened,
                        // so the gate sign is updated.
                        var bo = (bool)isOpen;
                        if(bo)
                            item.SetEpisodeSign(episode);
                    });
                }
            }
        }
        else
        {
            // 그 외의 레벨
            ShowReadyPopup(level);
        }

        // Runs after every click that is not ignored, even while a popup is still open.
        UpdateEpisodeSign();
    }
    
    private void ShowReadyPopup(Data.Level level)
    {
        Scene.ShowPopup("PlayReadyPopup", level, delegate(object param) {
            // The popup result arrives boxed as an int; only PLAY switches to the play scene with
            // this level.
            READY_RESULT r = (READY_RESULT)(int)param;
            if(r == READY_RESULT.PLAY)
            {
                Scene.ChangeTo("PlayScene", level);
            }
        });
    }
    
    /// <summary>
    /// Loops forever: after 0.2 seconds ME drops 0.25 over 0.3 seconds, then returns to the
    /// captured position over 0.6 seconds, so each cycle lasts 1.1 seconds.
    /// </summary>
    private void CharacterBounce()
    {
        if(seq != null)
            seq.Kill();
        
        var p = ME.transform.localPosition;
        seq = new Sequence(new SequenceParms().Loops(-1));
        seq.Insert(0.2f, HOTween.To(ME.transform, 0.3f, new TweenParms().Prop("localPosition", ME.transform.localPosition + new Vector3(0f, -0.25f, 0f)).Ease(EaseType.Linear)));
        seq.Append(HOTween.To(ME.transform, 0.6f, new TweenParms().Prop("localPosition", p).Ease(EaseType.Linear)));
        seq.Play();
    }
    
    private void SetJewelBox()
    {
        foreach(var e in jewelBoxDic.Keys)
        {
            jewelBoxDic[e].SetJewelBox(e);
        }
    }
    
    /// <summary>
    /// Re-checks the star unlock for the current level's episode, then updates the gate sign only
    /// when the current level is that episode's first. The episodeGateDic lookup throws unless
    /// Setup registered the level.
    /// </summary>
    private void UpdateEpisodeSign()
    {
        Data.Episode ep = DataContainer<Data.Root>.Data.GetEpisode(DataContainer<Data.Root>.Data.currentTheme, currentLevel);
        
        CheckUnlockedEpisode(ep);

        var item = episodeGateDic[currentLevel];
        
        if(ep.levels[0] == currentLevel)
            item.SetEpisodeSign(ep);
    }
    
    void OnEscape()
    {
        Scene.ChangeTo("MainScene", null);
    }
    
    /// <summary>
    /// Uses the same star threshold as Setup and OnClickLevel; equal counts unlock, so 30 stars
    /// against a requirement of 30 opens the episode. It saves each time the threshold is met, even
    /// if the episode was already opened.
    /// </summary>
    private void CheckUnlockedEpisode(Data.Episode episode)
    {
        // 별 개수로 잠긴 에피소드가 해금됐는지 체크
        if(episode.requireStarCount <= DataContainer<Data.Root>.Data.TotalStarCount)
        {
            episode.record.IsOpened = true;
            episode.SaveContext();
        }
    }
}
