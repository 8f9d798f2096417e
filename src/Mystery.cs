/*
 * Keeps a static count of enabled Mystery blocks, raised in OnEnable and lowered in OnDisable.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class Mystery : Block
{
    public static int TotalCount
    {
        get;
        private set;
    }

    void OnEnable()
    {
        TotalCount++;
    }

    void OnDisable()
    {
        TotalCount--;
    }
}
