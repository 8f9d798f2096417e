using UnityEngine;

// The level editor's level settings; levelIndex is the level being edited.
public class EditLevelConditions : MonoBehaviour
{
	public int levelIndex;
}
