/*
 * Popup with no behaviour of its own: every handler method is empty, and no code here reads the
 * serialized camera and curtain references.
 */
using UnityEngine;

using PriveLio;


public class ReadyPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	
	#region IHandlerBase Implementations
	public void DoDataExchange()
	{
	}
	#endregion
	
	#region IPopupWnd Implementations
	public void OnEnterPopup(object param)
	{
	}

	public void OnLeavePopup()
	{
	}
	#endregion
}
