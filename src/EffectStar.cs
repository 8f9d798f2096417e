/*
 * Plays a short flash of three rotating lines. Act shows them, then a coroutine spins and fades
 * them for TARGET_TICK seconds and hides them again. Init, which Awake also runs, hides the lines.
 * The lines list needs at least three entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EffectStar : MonoBehaviour 
{
	const float   TARGET_TICK = 0.1f;
	
	public List<GameObject> lines;
	
	private float angleSpeed;
	private float myAngle;
	private float tick;
	
	public void Awake()
	{
		tick = 0;
		Init();
	}
	
	public void Init()
	{
		tick = 0;

		for(int i = 0;i < 3; i ++)
		{
			GameObject go = lines[i].gameObject;
			go.renderer.enabled = false;
		}
	}
	
	public void Act()
	{
		Run();
	}
	
	void Run()
	{
		for(int i = 0;i < 3; i ++)
		{
			GameObject go = lines[i].gameObject;
			go.renderer.enabled = true;
			// Each line sits 20 units further back on z (-1, -21, -41), so the three always layer
			// in a fixed order.
			go.transform.localPosition = new Vector3(0,0,-1-20 * i);
		}
			
		angleSpeed = 100.0f;
		myAngle = UnityEngine.Random.Range(0.0f,180.0f);	
		// At 100 degrees per second over 0.1 s, the lines turn about 10 degrees from a random
		// start.
		tick = TARGET_TICK;
		StartCoroutine("IRUN");
	}
	
	IEnumerator IRUN()
	{
		float alpha = 0.0f;
		while (tick > 0.0f) 
		{
			// This ramps up over the first 0.02 s, holds, then fades out over the last 0.02 s. For
			// example, tick 0.09 gives alpha 0.5.
			if (tick > TARGET_TICK - 0.02f) {
				alpha = (TARGET_TICK - tick)/0.02f;
				if (alpha > 1.0f) {
					alpha = 1.0f;
				}
			}
			else if (tick < 0.02f) {
				alpha = tick/0.02f;
				if (alpha > 1.0f) {
					alpha = 1.0f;
				}
			}
			
			tick -= Time.deltaTime;
			
			myAngle -= angleSpeed*Time.deltaTime;
			for(int i = 0;i < 3; i ++)
			{
				GameObject go = lines[i].gameObject;
				// Each later line trails the first by 20 degrees, which spreads the three into a
				// fan.
				go.transform.localEulerAngles = new Vector3(0, 0, myAngle-20*i);
				Alpha(go,alpha);
			}			
			yield return null;
		}
		yield return null;
	
		OnDone();
	}
	
	private void OnDone()
	{
		for(int i = 0;i < 3; i ++)
		{
			GameObject go = lines[i].gameObject;
			go.renderer.enabled = false;
		}
	}
	
	private void Alpha(GameObject go, float alpha=1.0f)
	{
		go.renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, alpha));
	}
}
