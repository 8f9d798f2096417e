// Base of every scene, overlay and popup handler.
public interface IHandlerBase
{
	void DoDataExchange();
}
