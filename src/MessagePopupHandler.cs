/*
 * Shows a message built from one comma-separated string holding title, body, button label and a
 * layout type. Type "ENOUGH" turns on the mono layout with its own body and button text. Any other
 * type turns on the duo layout, which shows only the title and body. A button click closes the
 * popup returning the clicked object's name, so callers tell buttons apart by object name.
 */
using UnityEngine;
using System;
using PriveLio;
using PriveLio.Diagnostics;

public class MessagePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    public Camera cam;
    public GameObject curtain;

    public tk2dTextMesh txtTitle;
    public tk2dTextMesh txtContent;
    public tk2dTextMesh txtButton;
    public tk2dTextMesh txtContent2;
    public GameObject bgMesh;
    public GameObject mono;
    public GameObject duo;

    public string type;
	
	#region IHandlerBase Implementations
	public void DoDataExchange()
	{
	}
	#endregion
	
	#region IPopupWnd Implementations
	public void OnEnterPopup(object param)
	{
        //팝업 오픈 소리
        BMSoundHelper.Play("popup");
        // Fields are split on every comma, so "Oops,No coins,OK,ENOUGH" gives type "ENOUGH". A
        // comma inside the title or body shifts the fields, and fewer than four fields throws on
        // buffer[3].
        string[] buffer = ((string)param).Split(new char[] { ',' }); 
        type = buffer[3];
        if (type == "ENOUGH")
        {
            mono.SetActive(true);
            duo.SetActive(false);
            txtTitle.text = buffer[0];
            txtContent.text = buffer[1];
            txtButton.text = buffer[2];

        }
        else
        {
            mono.SetActive(false);
            duo.SetActive(true);
            txtTitle.text = buffer[0];
            txtContent2.text = buffer[1];
        }
        
	}

	public void OnLeavePopup()
	{
        //닫을 때 소리
        BMSoundHelper.Play("popdown");
	}
	#endregion
	
	#region Mono Implementations
	void Start()
	{
	}
	
	void Update()
	{
	}
    #endregion


    #region Click Event Handler
    void OnClick(tk2dUIItem item)
    {
         BMSoundHelper.Play("button_click");

		// name 만 string 으로 보낸다
		string strName = item.gameObject.name;
		// 팝업을 닫으면서 string 값을 리턴함
        Scene.ClosePopup(strName);
    }

    void OnEscape()
    {
        // Escape closes with null, which no button name can equal.
        Scene.ClosePopup(null);
    }
	#endregion
}
