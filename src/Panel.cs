using UnityEngine;

// The panel of one board cell (Board.PND); PT is the cell it lies on.
public class Panel : MonoBehaviour
{
	public Board PT { get; private set; }

	public void Setup(Board board)
	{
		PT = board;
		Init();
	}

	protected virtual void Init()
	{
	}

	public virtual void UpdatePanel(object info)
	{
	}
}
