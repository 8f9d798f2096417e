/*
 * Spawns the combo, complete and fork animations from prefabs in Resources and parents each one
 * under this object at its local origin. The callback destroys the spawned copy when its animation
 * ends. Each call makes its own copy, so overlapping calls play independently.
 */
using UnityEngine;
using Holoville;

public class MatchAnimation : MonoBehaviour {
    
    public void Combo()
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("MatchAnimation/ComboPrefab"));
        ComboPrefab combo = obj.GetComponent<ComboPrefab>();
        combo.gameObject.transform.parent = transform;
        combo.gameObject.transform.localPosition = Vector3.zero;

        combo.Combo(()=> Destroy(combo.gameObject));
    }
    
    public void Complete()
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("MatchAnimation/CompletePrefab"));
        CompletePrefab complete = obj.GetComponent<CompletePrefab>();
        complete.gameObject.transform.parent = transform;
        complete.gameObject.transform.localPosition = Vector3.zero;

        complete.Complete(()=> Destroy(complete.gameObject));
    }

    public void Fork(Vector3 target1, Vector3 target2)
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("MatchAnimation/ForkPrefab"));
        ForkPrefab fork = obj.GetComponent<ForkPrefab>();
        fork.gameObject.transform.parent = transform;
        fork.gameObject.transform.localPosition = Vector3.zero;

        // ForkPrefab uses target1 and target2 as world positions, so the parenting here does not
        // move them.
        fork.Fork(target1, target2, ()=> Destroy(fork.gameObject));
    }
}
