// Stand-in for 2D Toolkit (tk2d) UI: buttons, toggles, scroll areas and pages, driven by SimulateClick/calls.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnClickMethodName = "";

	public event Action OnDown;
	public event Action OnClick;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;

	// Host's part: a press and release on the button (down, then click). An enabled toggle on the
	// same object flips first on click, as it is subscribed first in tk2d.
	public void SimulateClick()
	{
		if (!enabled || !gameObject.activeInHierarchy)
		{
			Debug.LogWarning("tk2dUIItem " + name + " is not active: click ignored");
			return;
		}
		if (OnDown != null)
		{
			OnDown();
		}
		if (OnDownUIItem != null)
		{
			OnDownUIItem(this);
		}
		Send(SendMessageOnDownMethodName);
		tk2dUIToggleButton toggle = GetComponent<tk2dUIToggleButton>();
		if (toggle != null && toggle.enabled)
		{
			toggle.IsOn = !toggle.IsOn;
		}
		if (OnClick != null)
		{
			OnClick();
		}
		if (OnClickUIItem != null)
		{
			OnClickUIItem(this);
		}
		Send(SendMessageOnClickMethodName);
	}

	void Send(string method)
	{
		if (sendMessageTarget != null && !string.IsNullOrEmpty(method))
		{
			sendMessageTarget.SendMessage(method, this, SendMessageOptions.RequireReceiver);
		}
	}
}

public class tk2dUIToggleButton : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnToggleMethodName = "";
	[SerializeField]
	private bool isOn;

	public event Action<tk2dUIToggleButton> OnToggle;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			if (isOn == value)
			{
				return;
			}
			isOn = value;
			if (OnToggle != null)
			{
				OnToggle(this);
			}
			if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnToggleMethodName))
			{
				sendMessageTarget.SendMessage(SendMessageOnToggleMethodName, this, SendMessageOptions.RequireReceiver);
			}
		}
	}

	// Host's part: clicks the tk2dUIItem beside it (which flips IsOn while enabled), else flips directly.
	public void SimulateClick()
	{
		tk2dUIItem item = GetComponent<tk2dUIItem>();
		if (item != null)
		{
			item.SimulateClick();
		}
		else if (enabled)
		{
			IsOn = !IsOn;
		}
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes
	{
		XAxis,
		YAxis
	}

	public GameObject contentContainer;
	public Axes scrollAxes = Axes.YAxis;
	[SerializeField]
	private float contentLength = 1f;
	[SerializeField]
	private float visibleAreaLength = 1f;
	private float scrollValue;

	public float ContentLength
	{
		get { return contentLength; }
		set { contentLength = value; Value = scrollValue; }
	}

	public float VisibleAreaLength
	{
		get { return visibleAreaLength; }
		set { visibleAreaLength = value; Value = scrollValue; }
	}

	// 0..1; moves the content by Value * (ContentLength - VisibleAreaLength): up (y) or left (-x).
	public float Value
	{
		get { return scrollValue; }
		set
		{
			scrollValue = float.IsNaN(value) ? 0f : Mathf.Clamp01(value);
			if (contentContainer == null)
			{
				return;
			}
			float offset = scrollValue * Mathf.Max(0f, contentLength - visibleAreaLength);
			Vector3 pos = contentContainer.transform.localPosition;
			if (scrollAxes == Axes.YAxis)
			{
				pos.y = offset;
			}
			else
			{
				pos.x = -offset;
			}
			contentContainer.transform.localPosition = pos;
		}
	}
}

public class tk2dUIScrollPage : MonoBehaviour
{
	public GameObject target;
	public GameObject[] pages;
	public int pageCount;
	[SerializeField]
	private int pageIndex;

	public int PageIndex
	{
		get { return pageIndex; }
	}

	// The pages array when set, else pageCount; 0 = no upper limit.
	public int PageCount
	{
		get { return pages != null && pages.Length > 0 ? pages.Length : pageCount; }
	}

	// Moves at once (no slide animation); tells the IScrollPage on target (else on this object or a
	// parent) OnUpdatePage then OnChangedPage. Out of range indexes are ignored.
	public void ChangePage(int index, bool animate = true, float duration = 0.5f)
	{
		if (index < 0 || (PageCount > 0 && index >= PageCount))
		{
			return;
		}
		pageIndex = index;
		GameObject page = pages != null && index < pages.Length ? pages[index] : null;
		IScrollPage listener = null;
		for (Transform t = target != null ? target.transform : transform; t != null && listener == null; t = target != null ? null : t.parent)
		{
			listener = t.GetComponent<IScrollPage>();
		}
		if (listener != null)
		{
			listener.OnUpdatePage(this, page, index);
			listener.OnChangedPage(this, page, index);
		}
	}

	public void GoToNextPage()
	{
		ChangePage(pageIndex + 1);
	}

	public void GoToPrevPage()
	{
		ChangePage(pageIndex - 1);
	}
}
