/*
 * Each UpdateBlock call adds gravity to the block's speed and moves it down. It stays DROPPING
 * while above its cell's local origin and becomes STABLE once it reaches y 0 and its cell can't
 * drop.
 */
using UnityEngine;

public enum JPM_BLOCK_STATE
{
    DROPPING,
    STABLE
}

public class JPMBlock : MonoBehaviour
{
    private Transform tf;
    private JPMCell cell;

    public float speed;

    public JPMCell Cell
    {
        get
        {
            return cell;
        }
        set
        {
            cell = value;
        }
    }

    public JPM_BLOCK_STATE State { get; private set; }


    private void Awake()
    {
        tf = transform;
    }

    public void UpdateBlock()
    {
        speed += Time.deltaTime * -JPMCFG.Gravity;
        var pos = tf.localPosition;
        pos.y += speed * Time.deltaTime;

        if (pos.y > 0)
        {
            tf.localPosition = pos;
            State = JPM_BLOCK_STATE.DROPPING;
            return;
        }

        // At or below y 0 the overshoot is kept, and the cell takes over when it can still drop.
        if (Cell.CanDrop())
        {
            tf.localPosition = pos;
            Cell.Drop();
            return;
        }

        speed = 0;
        pos.y = 0;
        tf.localPosition = pos;
        State = JPM_BLOCK_STATE.STABLE;

        return;
    }
}
