/*
 * Minimal popup handler: it plays a sound when shown and closes through Scene.ClosePopup on OK or
 * escape, playing the click sound first on OK.
 */
using System;

using UnityEngine;

public class UpdatePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField]
	private Camera										cam;
	[SerializeField]
	private GameObject									curtain;
	
	private void	Awake()
	{
		Director.InspectPublicField(this);
	}
	
	public	void	DoDataExchange()
	{
	}	
	
	public	void OnEnterPopup(System.Object param)
	{
		BMSoundHelper.Play("popup");
	}
	
	public	void OnLeavePopup()
	{
	}
	
	private void OnEscape()
	{
		Scene.ClosePopup();
	}
	
	private void 	OnClickOK(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click");
		
		Scene.ClosePopup();
	}
}
