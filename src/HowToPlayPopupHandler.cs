/*
 * Steps through a help scroller whose last page index is 4, keeping two navigation buttons and a
 * page counter sprite in step with the current page. Opening resets to page 0 and enables the
 * scroll area's collider. After that the scroller reports each change through OnChangedPage, which
 * sets the counter sprite. On each page it also shows or hides buttons[0], moves buttons[1] and
 * swaps its label between next and close. The next and OK handlers advance the scroller until page
 * 4, where they close the popup instead.
 */
using UnityEngine;
using PriveLio;

public class HowToPlayPopupHandler : MonoBehaviour, IScrollPage, IHandlerBase, IPopupWnd
{

	#region IHandlerBase Implementations
	
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	#endregion
	public GameObject scrollArea;
	public tk2dUIScrollPage _scrollPage;
	public GameObject[] pages;
	public GameObject[] buttons;
    public tk2dSprite pageText;
	private int pageIndex;
	
	void Awake()
	{
		Director.InspectPublicField(this);
	}
	
	#region IHandlerBase Implementations
	public void DoDataExchange()
	{
	}
	#endregion
	
	#region IPopupWnd Implementations
	public void OnEnterPopup(object param)
	{
		pageIndex = 0;
		scrollArea.GetComponent<BoxCollider>().collider.enabled = true;
		// The opening state is applied directly here and matches OnChangedPage's index-0 case;
		// counter sprite "15" is what its format gives for page 0.
		_scrollPage.ChangePage(pageIndex, false, 0.5f);
		
		buttons[0].SetActive(false);
		buttons[1].SetActive(true);
		// With buttons[0] hidden, buttons[1] sits centred at x 0; on every later page it shifts to
		// x 2.3.
		buttons[1].transform.localPosition = new Vector3(0, -5.5f, 1);
		buttons[1].transform.Find("Button/text").GetComponent<tk2dSprite>().spriteName = "next_text";
		pageText.spriteName = "15";
	}

	public void OnLeavePopup()
	{
	}
	#endregion
	
	#region Click Event Handler
	void OnEscape()
	{
        Scene.ClosePopup(null);
    }
	
	void OnClickClose(tk2dUIItem item)
	{
        BMSoundHelper.Play("button_click");
		Scene.ClosePopup(null);
	}
    
    void OnClickNext()
    {
        BMSoundHelper.Play("button_click");
        
        // Index 4 counts as the last page, so the button closes the popup there instead of
        // scrolling.
        if (_scrollPage.PageIndex == 4)
        {
            Scene.ClosePopup(null);
        }
        else
        {
            _scrollPage.GoToNextPage();
        }
    }
    
    void OnClickPrev()
    {
        BMSoundHelper.Play("button_click");
        _scrollPage.GoToPrevPage();
    }
    
    void OnClickOk()
    {
        BMSoundHelper.Play("button_click");

        if (_scrollPage.PageIndex == 4)
        {
            Scene.ClosePopup(null);
        }
        else
        {
            _scrollPage.GoToNextPage();
        }
    }
    #endregion
    
    /// <summary>
    /// Shows only the page object at index and hides the rest; an index outside the array hides
    /// them all.
    /// </summary>
    void UpdatePage(int index)
    {
        for (int i=0; i<pages.Length; i++)
        {
            pages[i].SetActive(index == i);
        }
    }

    public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex) {
        // The sprite name is the one-based page number followed by "5", so page index 2 gives
        // "35".
        string pageString = string.Format("{0}5", (pageIndex + 1));
        pageText.spriteName = pageString;

        // Only the first page hides buttons[0], and only index 4 labels buttons[1] with
        // "close_text".
        if (pageIndex == 0) {
            buttons[0].SetActive(false);
            buttons[1].SetActive(true);
            buttons[1].transform.localPosition = new Vector3(0, -5.5f, 1);
            buttons[1].transform.Find("Button/text").GetComponent<tk2dSprite>().spriteName = "next_text";
        }
        else if (pageIndex == 4) {
            buttons[0].SetActive(true);
            buttons[1].SetActive(true);
            buttons[1].transform.localPosition = new Vector3(2.3f, -5.5f, 1);
            buttons[1].transform.Find("Button/text").GetComponent<tk2dSprite>().spriteName = "close_text";
        }
        else {
            buttons[0].SetActive(true);
            buttons[1].SetActive(true);
            buttons[1].transform.localPosition = new Vector3(2.3f, -5.5f, 1);
            buttons[1].transform.Find("Button/text").GetComponent<tk2dSprite>().spriteName = "next_text";
        }
    }

    public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex) {
    }
}
