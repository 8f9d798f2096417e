// Stand-in for 2D Toolkit (tk2d) sprite animation: clips are timed by game time, no frames are drawn.
using System;
using UnityEngine;

/// <summary>
/// Empty here, unlike tk2d, whose frames name a sprite collection and sprite id and can carry an
/// event; here frames only count toward Duration.
/// </summary>
public class tk2dSpriteAnimationFrame
{
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		Once
	}

	public string name;
	public float fps = 30f;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[1];
	public WrapMode wrapMode = WrapMode.Loop;

	public float Duration
	{
		get { return fps > 0f ? Mathf.Max(1, frames == null ? 0 : frames.Length) / fps : 1f; }
	}
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		foreach (tk2dSpriteAnimationClip clip in clips)
		{
			if (clip != null && clip.name == name)
			{
				return clip;
			}
		}
		return null;
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public int DefaultClipId;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	private tk2dSpriteAnimationClip currentClip;
	private bool playing;
	private float clipTime;

	public tk2dSpriteAnimationClip DefaultClip
	{
		get
		{
			if (Library == null || DefaultClipId < 0 || DefaultClipId >= Library.clips.Length)
			{
				return null;
			}
			return Library.clips[DefaultClipId];
		}
	}

	public void Play()
	{
		Play(currentClip ?? DefaultClip);
	}

	// A name missing from the library plays as a one-second Once clip, so waiting code goes on.
	public void Play(string name)
	{
		tk2dSpriteAnimationClip clip = Library != null ? Library.GetClipByName(name) : null;
		if (clip == null && IsPlaying(name))
		{
			return;
		}
		Play(clip ?? new tk2dSpriteAnimationClip { name = name, fps = 1f, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once });
	}

	// Playing the clip that already plays does not restart it (as in tk2d).
	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip == null || IsPlaying(clip))
		{
			return;
		}
		currentClip = clip;
		clipTime = 0f;
		playing = true;
	}

	public void Stop()
	{
		playing = false;
	}

	public void StopAndResetFrame()
	{
		playing = false;
		clipTime = 0f;
	}

	public bool IsPlaying(string name)
	{
		return playing && currentClip != null && currentClip.name == name;
	}

	public bool IsPlaying(tk2dSpriteAnimationClip clip)
	{
		return playing && currentClip == clip;
	}

	void Update()
	{
		if (!playing)
		{
			return;
		}
		// Only time advances; unlike tk2d, no sprite is swapped as frames pass.
		clipTime += Time.deltaTime;
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && clipTime >= currentClip.Duration)
		{
			playing = false;
			if (AnimationCompleted != null)
			{
				AnimationCompleted(this, currentClip);
			}
		}
	}
}
