/*
 * Mission widget showing the yeti's remaining health. It shows the current count when enabled and
 * listens for health changes until disabled. Each change updates the text with a pop, and health
 * at or below zero swaps the text for the complete icon.
 */
using UnityEngine;
using Holoville.HOTween;

public class YetiMission : MonoBehaviour
{
    public tk2dSprite icon;
    public tk2dSprite completeIcon;
    public tk2dTextMesh textMesh;

    void OnEnable()
    {
        completeIcon.gameObject.SetActive(false);
        textMesh.gameObject.SetActive(true);

        textMesh.text = JMFUtils.GM.YetiHealth.ToString();
        textMesh.Commit();
        
        JMFRelay.OnChangeYetiHealth += OnChangeYetiHealth;
    }

    void OnDisable()
    {
        JMFRelay.OnChangeYetiHealth -= OnChangeYetiHealth;
    }

    void OnChangeYetiHealth(int health)
    {
        textMesh.text = health.ToString();
        textMesh.Commit();

        AnimateGain(textMesh.gameObject);

        if (health <= 0)
        {
            completeIcon.gameObject.SetActive(true);
            textMesh.gameObject.SetActive(false);

            AnimateGain(completeIcon.gameObject);
        }
    }

    private Tweener AnimateGain(GameObject go)
    {
        // Finishes any running pop on this object first, so a quick second change starts from the
        // end state instead of stacking.
        HOTween.Complete(go.GetInstanceID());

        // Two yoyo loops of 0.2 seconds scale up to 1.5 and back.
        var parms = new TweenParms().
            Prop("localScale", Vector3.one * 1.5f).
            IntId(go.GetInstanceID()).
            Loops(2, LoopType.Yoyo).
            Ease(EaseType.EaseInOutQuad);
        return HOTween.To(go.transform, 0.2f, parms);
    }
}
