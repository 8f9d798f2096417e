/*
 * Placeholder menu handler: its scene hooks are empty and start only logs a message.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	public void DoDataExchange()
	{
		
	}

	public void OnEnterScene(object param)
	{
		
	}

	public void OnLeaveScene()
	{
		
	}

	public void OnClickStart()
	{
		Debug.Log("Start!!!");
	}
}
