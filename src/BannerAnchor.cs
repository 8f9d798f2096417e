using UnityEngine;

// Anchor of the banner ad; BannerActive tells the UI whether a banner is showing.
public class BannerAnchor : MonoBehaviour
{
	public static bool BannerActive;
}
