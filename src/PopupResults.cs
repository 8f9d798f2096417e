// What the popups close with (Scene.ClosePopup(result)).
public enum BUY_RESULT
{
	BUY,
	CANCLE
}

/// <summary>
/// ClosePopup hands one of these, boxed as object, to the popup's callback; called with no
/// argument, it hands null.
/// </summary>
public enum CLEAR_RESULT
{
	NEXT_LEVEL,
	REPLAY,
	CLOSE
}

public enum CONTINUE_RESULT
{
	CONTINUE,
	CLOSE
}

public enum FAIL_RESULT
{
	REPLAY,
	CLOSE
}

public enum PAUSE_RESULT
{
	RESUME,
	RESTART,
	QUIT
}

public enum QUIT_RESULT
{
	RESUME,
	QUIT
}

public enum READY_RESULT
{
	PLAY,
	CLOSE
}
