using UnityEngine;

// The level editor's goal settings.
public class EditWinningConditions : MonoBehaviour
{
}
