using UnityEngine;

/// <summary>
/// The "WorldOverlay" over the world map: the daily spin button and the minimap of the theme
/// gates.
/// </summary>
public class WorldOverlayHandler : MonoBehaviour, IHandlerBase, IUIOverlay
{
	public GameObject minimap;
	// Shown on the spin button while today's spin is available.
	public GameObject dailySpinMark;

	void Awake()
	{
		Director.InspectPublicField(this);
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterUIOveray(object param)
	{
		CloseMinimap();
		SetDailySpinButton();
	}

	public void OnLeaveUIOveray()
	{
		CloseMinimap();
	}

	public void SetDailySpinButton()
	{
		dailySpinMark.SetActive(Director.IsAvailableDailySpin());
	}

	public void CloseMinimap()
	{
		minimap.SetActive(false);
	}
}
