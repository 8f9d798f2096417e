// A popup handler: Scene.ShowPopup calls OnEnterPopup(param), Scene.ClosePopup calls OnLeavePopup.
public interface IPopupWnd
{
	void OnEnterPopup(object param);

	void OnLeavePopup();
}
