using UnityEngine;

// Told by tk2dUIScrollPage when its page changes or moves.
public interface IScrollPage
{
	void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);

	void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
}
