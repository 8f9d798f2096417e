/*
 * Singleton scene handler that holds the level editor's serialized references, its tool lists, the
 * level being edited and the key-repeat state. Its scene interface methods do nothing.
 */
using PriveLio;
using Holoville.HOTween;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelEditorSceneHandler : SingletonMonoBehaviour<LevelEditorSceneHandler>, IHandlerBase, IGameScene
{
	private const float CELL_GAP_DISTANCE = 66.6f;

	private const float KEYBOARD_INPUT_DELAY = 0.4f;

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	public Transform cellContainer;

	public LECell cellMold;

	public Toggle[] defaultSpawnToggles;

	public Toggle[] chameleonSpawnToggles;

	public Toggle[] yetiballSpawnToggles;

	public LEItem[] pieces;

	public LEItem[] panels;

	public LEItem shade;

	public LEItem etc;

	public LEItem[] portal;

	public EditLevelConditions conditions;

	public EditWinningConditions winningConditions;

	public Text levelInfoLabel;

	public Text modifedLabel;

	private List<LECell> cells = new List<LECell>();

	private List<LEItem> tools = new List<LEItem>();

	private Data.Level level;

	private int levelIdx;

	/// <summary>
	/// The editor board is fixed at nine columns by nine rows.
	/// </summary>
	private readonly Point boardSize = new Point(9, 9);

	private bool needContinuousKey;

	private float inputHoldSec;

	private int LevelIdx
	{
		get
		{
			return this.levelIdx;
		}
		// Setting the index also pushes it into the conditions editor, so both stay in step, and
		// logs the new value.
		set
		{
			this.levelIdx = value;
			this.conditions.levelIndex = this.levelIdx;
			Debug.Log("LevelIdx : " + value);
		}
	}

	public void DoDataExchange()
	{
		
	}

	public void OnEnterScene(object param)
	{
		
	}

	public void OnLeaveScene()
	{

	}
}
