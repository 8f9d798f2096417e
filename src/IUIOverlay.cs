// An overlay handler (names as the implementers spell them).
public interface IUIOverlay
{
	void OnEnterUIOveray(object param);

	void OnLeaveUIOveray();
}
