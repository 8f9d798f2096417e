using UnityEngine;

// The camera whose picture goes with a share (Director.Share); nothing is rendered here.
public class RenderTextureCamera : MonoBehaviour
{
}
