/*
 * Shows the logo, loads the Play scene in the background, and each frame shifts a progress bar's
 * alpha texture to match the load progress.
 */
using UnityEngine;

public class LoadingHandler : MonoBehaviour {
    private AsyncOperation asyncOp = null;
    public tk2dCamera cam;

    public LogoAnimation logo;

    public tk2dTextMesh progressText;

    public GameObject progress;

    void Start()
    {
        logo.Play();
        
        asyncOp = Application.LoadLevelAsync("Play");
    }

    void Update()
    { 
        // For example, progress 0.5 gives val 0.61 and an offset of 0.39, while progress of 0.9 or
        // more clamps to 1 and gives an offset of 0.
        float val = asyncOp.progress + 0.11f;
        Debug.Log(asyncOp.progress);
        if(val > 1)
            val = 1f;

        float pVal = 1 - val;

        this.progress.renderer.material.SetTextureOffset("_Alpha", new Vector2(pVal, 0));
    }
}
