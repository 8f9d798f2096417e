using UnityEngine;

// A cell of the level editor's board.
public class LECell : MonoBehaviour
{
}
