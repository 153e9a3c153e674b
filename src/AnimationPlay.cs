/*
 * Drives two DragonBones armatures, paint and limit, through shared clips and DOTween tweens. The
 * constructor starts "am_over" once on each. PlayArmature with a callback plays one clip on both
 * and runs the callback on the first "complete" event. The position overload moves only the paint
 * armature toward a screen point, picking its clip and travel time from the first animation it
 * has, in a fixed order.
 */
using DG.Tweening;
using DragonBones;
using System;
using UnityEngine;

public class AnimationPlay
{
	public UnityArmatureComponent paintArmature;

	public UnityArmatureComponent limitArmature;

	/// <summary>
	/// Holds at most one callback; any PlayArmature call that gets past its checks replaces it,
	/// even with null.
	/// </summary>
	private Action actionOnComplete;

	public void StopAnimation()
	{
		paintArmature.animation.Stop(null);
		limitArmature.animation.Stop(null);
	}

	public AnimationPlay(Transform paint, Transform limit)
	{
		paintArmature = paint.GetComponent<UnityArmatureComponent>();
		paintArmature.animation.Play("am_over", 1);
		paintArmature.transform.DOPause();
		limitArmature = limit.GetComponent<UnityArmatureComponent>();
		limitArmature.animation.Play("am_over", 1);
		limitArmature.transform.DOPause();
	}

	public void SetObjSize(float size, float time = 1f)
	{
		// Scale is multiplied first, so From() starts the tween at the old scale and ends at the
		// new one: size 2 on scale 1 animates 1 to 2 over time seconds, while the limit armature
		// shrinks to zero in 0.1 s.
		paintArmature.transform.localScale *= size;
		paintArmature.transform.DOScale(paintArmature.transform.localScale * 1f / size, time).From();
		limitArmature.transform.DOScale(limitArmature.transform.localScale * 0f, 0.1f);
	}

	public void SetObjSize(Vector3 vector)
	{
		paintArmature.transform.localScale = vector;
		limitArmature.transform.localScale = vector;
	}

	public void PlayArmature(string playName, int ntime = 1, Action action = null)
	{
		// Only the paint armature is checked; a request made while it plays is dropped along with
		// its callback.
		if (paintArmature.animation.isPlaying)
		{
			return;
		}
		// If the name is missing, the callback runs at once and nothing plays, so it is not kept for
		// a later "complete" event.
		if (action != null && !haveAnimation(playName))
		{
			action();
			return;
		}
		paintArmature.animation.Play(playName, ntime);
		limitArmature.animation.Play(playName, ntime);
		actionOnComplete = action;
		if (action != null)
		{
			// The listener is removed before it is added, so each armature holds it once.
			// OnComplete clearing actionOnComplete keeps each callback to one run.
			paintArmature.RemoveDBEventListener("complete", OnComplete);
			limitArmature.RemoveDBEventListener("complete", OnComplete);
			paintArmature.AddDBEventListener("complete", OnComplete);
			limitArmature.AddDBEventListener("complete", OnComplete);
		}
	}

	public bool haveAnimation(string animationName)
	{
		return paintArmature.animation.HasAnimation(animationName);
	}

	private void OnComplete(string type, EventObject eventObject)
	{
		// Both armatures share this listener, so whichever completes first runs the callback and
		// the other finds it null.
		if (actionOnComplete != null)
		{
			actionOnComplete();
			actionOnComplete = null;
		}
	}

	public void PlayArmature(string playName, Vector2 pos, int ntime = 1, float time = 2f)
	{
		pos = Camera.main.ScreenToWorldPoint(pos);
		// Branches are tried in order: the named clip, then am_04, am_05, am_06, am_07; only the
		// first present one runs.
		if (paintArmature.animation.HasAnimation(playName))
		{
			paintArmature.animation.Stop(null);
			float distance = Vector2.Distance(paintArmature.transform.position, new Vector2(pos.x, pos.y));
			// Travel time is whole 3-unit steps times 0.67 s: distance 7.5 gives (int)2.5 = 2
			// steps, 1.34 s. Under 3 units nothing moves, though the clip is already stopped.
			time = (int)(distance / 3f) * 0.67f;
			if (!(distance < 3f))
			{
				paintArmature.transform.DOPause();
				paintArmature.transform.DOMove(new Vector3(pos.x, pos.y, paintArmature.transform.position.z), time).OnComplete(StopAnimation).SetEase(Ease.Linear);
				// Loop count is the step count again; the added 0.01 keeps a quotient such as
				// 1.9999 from truncating to 1.
				paintArmature.animation.Play(playName, (int)(time / 0.67f + 0.01f));
				int flip = 1;
				// A "reverse" clip on the armature inverts the facing sign.
				if (haveAnimation("reverse"))
				{
					flip = -1;
				}
				// Negative x scale when the armature's x lies right of the target, positive
				// otherwise; the scale's magnitude is kept.
				if (paintArmature.transform.localPosition.x > pos.x)
				{
					paintArmature.transform.localScale = new Vector3(flip * -Mathf.Abs(paintArmature.transform.localScale.x), paintArmature.transform.localScale.y, paintArmature.transform.localScale.z);
				}
				else
				{
					paintArmature.transform.localScale = new Vector3(flip * Mathf.Abs(paintArmature.transform.localScale.x), paintArmature.transform.localScale.y, paintArmature.transform.localScale.z);
				}
			}
		}
		else if (haveAnimation("am_04"))
		{
			// am_04 ignores new targets until its run completes, and the move takes a fixed 3.54 s
			// whatever the distance.
			if (paintArmature.animation.isCompleted)
			{
				paintArmature.transform.DOPause();
				paintArmature.transform.DOMove(new Vector3(pos.x, pos.y, paintArmature.transform.position.z), 3.54f).OnComplete(StopAnimation).SetEase(Ease.Linear);
				paintArmature.animation.Play("am_04", 1);
			}
		}
		else if (haveAnimation("am_05"))
		{
			paintArmature.animation.Play("am_05", 1);
			paintArmature.transform.position = new Vector3(pos.x, pos.y, paintArmature.transform.position.z);
		}
		else if (haveAnimation("am_06"))
		{
			paintArmature.animation.Stop(null);
			float distance = Vector2.Distance(paintArmature.transform.position, new Vector2(pos.x, pos.y));
			// Same stepping as the first branch but 1.5 s per step: distance 6 gives 3 s and 2
			// loops.
			time = (int)(distance / 3f) * 1.5f;
			if (!(distance < 3f))
			{
				paintArmature.transform.DOPause();
				paintArmature.transform.DOMove(new Vector3(pos.x, pos.y, paintArmature.transform.position.z), time).OnComplete(StopAnimation).SetEase(Ease.Linear);
				paintArmature.animation.Play("am_06", (int)(time / 1.5f + 0.01f));
				int flip = 1;
				if (haveAnimation("reverse"))
				{
					flip = -1;
				}
				if (paintArmature.transform.localPosition.x > pos.x)
				{
					paintArmature.transform.localScale = new Vector3(flip * -Mathf.Abs(paintArmature.transform.localScale.x), paintArmature.transform.localScale.y, paintArmature.transform.localScale.z);
				}
				else
				{
					paintArmature.transform.localScale = new Vector3(flip * Mathf.Abs(paintArmature.transform.localScale.x), paintArmature.transform.localScale.y, paintArmature.transform.localScale.z);
				}
			}
		}
		else if (haveAnimation("am_07"))
		{
			float distance = Vector2.Distance(paintArmature.transform.position, new Vector2(pos.x, pos.y));
			time = (int)(distance / 3f) * 0.67f;
			int flip = 1;
			if (haveAnimation("reverse"))
			{
				flip = -1;
			}
			// Unlike the other branches, am_07 turns toward the target even when it is under 3
			// units away and stays put.
			if (paintArmature.transform.localPosition.x > pos.x)
			{
				paintArmature.transform.localScale = new Vector3(flip * -Mathf.Abs(paintArmature.transform.localScale.x), paintArmature.transform.localScale.y, paintArmature.transform.localScale.z);
			}
			else
			{
				paintArmature.transform.localScale = new Vector3(flip * Mathf.Abs(paintArmature.transform.localScale.x), paintArmature.transform.localScale.y, paintArmature.transform.localScale.z);
			}
			if (!(distance < 3f))
			{
				paintArmature.animation.Stop(null);
				paintArmature.animation.Play("am_07", 1);
				paintArmature.transform.DOPause();
				// No OnComplete here, so the clip is not stopped on arrival.
				paintArmature.transform.DOMove(new Vector3(pos.x, pos.y, paintArmature.transform.position.z), time).SetEase(Ease.Linear);
				// This play restarts "am_07" at once, looping every 0.5 s of travel time instead of
				// 0.67 s.
				paintArmature.animation.Play("am_07", (int)(time / 0.5f + 0.01f));
			}
		}
	}
}
