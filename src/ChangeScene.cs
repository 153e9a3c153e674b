/*
 * Switches between UI pages. ChangeUI records the page in ModleMaker.NowIns and calls
 * printScreen.PrintUI. One second later it swaps the background and activates only the matching
 * uis entry, so nUI indexes both bgs and uis. A two-second lock ignores further requests, and
 * newChangeScence pulses only on page 0.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChangeScene : MonoBehaviour
{
	public Image bg;

	public Sprite[] bgs;

	public PrintScreen printScreen;

	public GameObject[] uis;

	public Transform changeButton;

	public Transform newChangeScence;

	public static ChangeScene instance;

	private bool lockButton;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		// Scales to 1.2 in 0.3 s halves after a 3 s delay, for 30 yoyo loops.
		newChangeScence.DOScale(1.2f, 0.3f).SetDelay(3f).SetLoops(30, LoopType.Yoyo);
	}

	private void Update()
	{
	}

	public void SetEnd()
	{
		// As last sibling the button draws above the others; SetFirst puts it at index 1 behind
		// them.
		changeButton.SetSiblingIndex(changeButton.parent.childCount - 1);
	}

	public void SetFirst()
	{
		changeButton.SetSiblingIndex(1);
	}

	public void ChangeUI(int nUI)
	{
		if (nUI != ModleMaker.NowIns && !lockButton)
		{
			lockButton = true;
			ModleMaker.NowIns = nUI;
			printScreen.PrintUI();
			StartCoroutine(DelayChangeUI(nUI));
			StartCoroutine(Unlock());
		}
	}

	private IEnumerator DelayChangeUI(int nUI)
	{
		yield return new WaitForSeconds(1f);
		bg.sprite = bgs[nUI];
		if (nUI == 0)
		{
			newChangeScence.DOScale(1.2f, 0.3f).SetDelay(3f).SetLoops(20, LoopType.Yoyo);
		}
		else
		{
			newChangeScence.DOPause();
			newChangeScence.DOScale(1f, 0.3f);
		}
		for (int i = 0; i < uis.Length; i++)
		{
			if (i != nUI)
			{
				uis[i].SetActive(false);
			}
			else
			{
				uis[i].SetActive(true);
			}
		}
	}

	public void ReSetUI()
	{
	}

	private IEnumerator Unlock()
	{
		yield return new WaitForSeconds(2f);
		lockButton = false;
	}

	private void OnGUI()
	{
	}
}
