/*
 * Fills the level-failed popup from a FailInfo passed on open, showing the level number, this
 * run's score and the level's stored best score. On open it remembers which of two background
 * tracks was playing and stops it, then plays the game-over and popup sounds. On close it restarts
 * that remembered track, but only if music is still enabled and the track is not already playing.
 * Each button closes with a FAIL_RESULT, and only replay returns REPLAY.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Diagnostics;

public class FailPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public Camera cam;
    public tk2dTextMesh title;
    public tk2dTextMesh scoreText;
    public tk2dTextMesh bestText;
    public GameObject[] rewards;
    
    private Sequence seq;
    private FailInfo info;
    /// <summary>
    /// Name of the track stopped on open. It stays empty when music was off or neither track was
    /// playing, and OnLeavePopup then skips restarting music.
    /// </summary>
    private string bgmName = string.Empty;
	
	// Use this for initialization
    void Awake()
        {
        Director.InspectPublicField(this);
    }
	
	#region IHandlerBase Implementations
	public void DoDataExchange()
	{
	}
	#endregion
	
	#region IPopupWnd Implementations
	public void OnEnterPopup(object param)
	{
        info = (FailInfo)param;

        title.text = string.Format("LEVEL {0}", info.level.GlobalIndex);
        title.Commit();

        // The "#,###0" format groups thousands and always keeps one digit, so 1234567 shows as
        // "1,234,567" and 0 shows as "0".
        scoreText.text = string.Format("{0:#,###0}", info.score);
        scoreText.Commit();

        bestText.text = string.Format("{0:#,###0}", info.level.record.Score);
        bestText.Commit();

        // stop music
        if (BMSoundHelper.EnableBGM)
        {
            if (BMSoundHelper.IsPlaying("play_bgm"))
            {
                bgmName = "play_bgm";
                BMSoundHelper.StopBGM(0, true, 0.5f);
            }
            else if (BMSoundHelper.IsPlaying("play_bgm2"))
            {
                bgmName = "play_bgm2";
                BMSoundHelper.StopBGM(0, true, 0.5f);
            }
        }
        BMSoundHelper.Play("gameover");
        BMSoundHelper.Play("popup");

    }

    public void OnLeavePopup()
    {
        //닫을떄 소리
        BMSoundHelper.Play("popdown");

        // play music
        if (BMSoundHelper.EnableBGM && bgmName != string.Empty && !BMSoundHelper.IsPlaying(bgmName))
        {
            BMSoundHelper.PlayBGM(bgmName, 0, true);
        }
    }
    #endregion
    #region Click Event Handler
    void OnEscape()
    {
        Scene.ClosePopup(FAIL_RESULT.CLOSE);
    }

    /// <summary>
    /// The level button closes with CLOSE, the same result as escape.
    /// </summary>
    void OnClickLevel(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_click");
		Scene.ClosePopup(FAIL_RESULT.CLOSE);
    }
    
    void OnClickReplay(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_click");
		Scene.ClosePopup(FAIL_RESULT.REPLAY);
    }
    #endregion
	}
