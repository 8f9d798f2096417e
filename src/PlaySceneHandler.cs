/*
 * Runs one level from start to result. OnEnterScene makes the level current and last played, hooks
 * OnGameOver onto JMFRelay, starts the GameManager and keeps it paused until the mission ribbon
 * closes. OnGameOver then branches on the outcome: a win saves the record and chains the complete
 * ribbon into the clear popup; a loss offers a continue or shows the fail popup. Each popup result
 * ends in resuming, continuing, replaying the level through Scene.ChangeTo("PlayScene") or
 * returning to "WorldScene2" with a mode string.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using Data;

// The play scene (param: the Data.Level): the game on its GameManager with the "PlayOverlay", the
// goals ribbon first, then the clear, continue or fail popups.
public class PlaySceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	// The game; when not set, the one on this object or a child, else a new child.
	public GameManager gameManager;

	private Level level;

	public GameManager GM
	{
		get
		{
			if (gameManager == null)
			{
				gameManager = GetComponentInChildren<GameManager>(true);
			}
			if (gameManager == null)
			{
				GameObject go = new GameObject("GameManager");
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				gameManager = go.AddComponent<GameManager>();
			}
			return gameManager;
		}
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterScene(object param)
	{
		Debugger.Assert(param is Level, "PlaySceneHandler.OnEnterScene : Param is wrong.");
		level = (Level)param;
		DataContainer<Root>.Data.currentTheme = level.theme;
		PlayerPrefs.SetInt("lastPlayed", level.GlobalIndex);
		PlayerPrefs.Save();

		// OnLeaveScene removes this same handler, so each entry into the scene leaves exactly one
		// subscription, even on replays.
		JMFRelay.OnGameOver += OnGameOver;
		Scene.ShowOverlay("PlayOverlay", level);
		GM.StartGame(level);
		// Sent after StartGame so that BoardOffset reads the boards of this level.
		Scene.SendMessage<PlayOverlayHandler>("UpdateMaskPositionAndSize", BoardOffset());
		// The board waits, clock included, while the goals ribbon is up.
		GM.Pause();
		Scene.ShowPopup("RibbonPopup", new RibbonInfo { type = RibbonType.MISSION, level = level }, r => GM.Resume());
		BMSoundHelper.PlayBGM(level.Type == LEVEL_TYPE.ICE ? "play_bgm2" : "play_bgm");
	}

	public void OnLeaveScene()
	{
		JMFRelay.OnGameOver -= OnGameOver;
		GM.StopGame();
		Scene.CloseOverlay("PlayOverlay");
	}

	// How far the middle of the board's cells lies above the middle of the 9x9.
	float BoardOffset()
	{
		// Both starts lie outside rows 0 to 8, so top < 0 afterwards means no cell had a non-empty
		// panel. With used rows 2 to 8: (8 + 2) * 0.5 - 4 = 1, an offset of one cell size.
		int top = -1;
		int bottom = 9;
		foreach (Board b in GM.Boards)
		{
			if (!(b.PND is EmptyPanel))
			{
				top = Mathf.Max(top, b.PT.Y);
				bottom = Mathf.Min(bottom, b.PT.Y);
			}
		}
		return top < 0 ? 0f : ((top + bottom) * 0.5f - 4f) * GM.Size;
	}

	int OnGameOver(bool isWin, int grade, int score)
	{
		if (isWin)
		{
			Level.Record record = level.record;
			record.Cleared = true;
			// Max keeps the best score and grade across replays instead of the latest ones.
			record.Score = Mathf.Max(record.Score, score);
			record.Grade = Mathf.Max(record.Grade, grade);
			level.SaveContext();
			DWATTHelper.logEvent("Play", "Clear", "Stage_" + level.GlobalIndex);
			Scene.ShowPopup("RibbonPopup", new RibbonInfo { type = RibbonType.COMPLETE, level = level }, r =>
			{
				Scene.ShowPopup("ClearPopup", new ClearInfo { level = level, score = score, currGrade = grade }, OnClearResult);
			});
		}
		else if (GM.CountinueCount < 3)
		{
			Scene.ShowPopup("ContinuePopup", level, r =>
			{
				// Any other result, including a non-CONTINUE_RESULT value, counts as giving up.
				if (r is CONTINUE_RESULT && (CONTINUE_RESULT)r == CONTINUE_RESULT.CONTINUE)
				{
					GM.Continue();
				}
				else
				{
					ShowFail(score);
				}
			});
		}
		else
		{
			ShowFail(score);
		}
		return 0;
	}

	void ShowFail(int score)
	{
		DWATTHelper.logEvent("Play", "Fail", "Stage_" + level.GlobalIndex);
		Scene.ShowPopup("FailPopup", new FailInfo { level = level, score = score }, r =>
		{
			if (r is FAIL_RESULT && (FAIL_RESULT)r == FAIL_RESULT.REPLAY)
			{
				Scene.ChangeTo("PlayScene", level);
			}
			else
			{
				Scene.ChangeTo("WorldScene2", "NONE");
			}
		});
	}

	void OnClearResult(object result)
	{
		// A result that is not a CLEAR_RESULT is treated as CLOSE, which leads to "MOVE".
		CLEAR_RESULT r = result is CLEAR_RESULT ? (CLEAR_RESULT)result : CLEAR_RESULT.CLOSE;
		if (r == CLEAR_RESULT.NEXT_LEVEL)
		{
			// "PORTAL" only when the next level belongs to another theme; the last level, with no
			// Next, gets "READY".
			Scene.ChangeTo("WorldScene2", level.Next != null && level.Next.theme != level.theme ? "PORTAL" : "READY");
		}
		else if (r == CLEAR_RESULT.REPLAY)
		{
			Scene.ChangeTo("PlayScene", level);
		}
		else
		{
			Scene.ChangeTo("WorldScene2", "MOVE");
		}
	}

	#region Messages
	void PauseGame()
	{
		GM.Pause();
	}

	void ResumeGame()
	{
		GM.Resume();
	}

	void QuitGame()
	{
		Scene.ChangeTo("WorldScene2", "NONE");
	}

	void MarkOnUseItem(string itemName)
	{
		DWATTHelper.logEvent("Item", itemName, "Stage_" + level.GlobalIndex);
	}

	// During play: the pause popup; otherwise the quit popup, whose QUIT leaves the level.
	void OnEscape()
	{
		if (GM.State == JMF_GAMESTATE.PLAY)
		{
			GM.Pause();
			Scene.ShowPopup("PausePopup", null, OnPauseResult);
		}
		else
		{
			Scene.ShowPopup("QuitPopup", null, r =>
			{
				if (r is QUIT_RESULT && (QUIT_RESULT)r == QUIT_RESULT.QUIT)
				{
					QuitGame();
				}
			});
		}
	}

	void OnPauseResult(object result)
	{
		// An unknown result resumes play, so the board is never left paused.
		PAUSE_RESULT r = result is PAUSE_RESULT ? (PAUSE_RESULT)result : PAUSE_RESULT.RESUME;
		if (r == PAUSE_RESULT.RESTART)
		{
			Scene.ChangeTo("PlayScene", level);
		}
		else if (r == PAUSE_RESULT.QUIT)
		{
			QuitGame();
		}
		else
		{
			GM.Resume();
		}
	}
	#endregion
}
