using UnityEngine;

// A tool of the level editor's palette (piece, panel, shade...).
public class LEItem : MonoBehaviour
{
}
