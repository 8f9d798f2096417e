using UnityEngine;

// Base of the board's block counters (IcePop, IcecreamCone, Mystery, YetiBall, Snowman, SpiralSnow).
public class Block : MonoBehaviour
{
}
