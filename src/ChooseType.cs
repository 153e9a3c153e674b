/*
 * Per-page picker that maps scroll panels to four category buttons and enlarges the active one.
 * instances keeps one picker per page index ModleMaker.NowIns. Each page's chosen panel is saved
 * in PlayerPrefs and restored half a second after the picker is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ChooseType : MonoBehaviour
{
	public Transform[] chooseTypeButtons;

	public int[] type_0;

	public int[] type_1;

	public int[] type_2;

	public int[] type_3;

	public static List<ChooseType> instances = new List<ChooseType>();

	public SimpleScrollSnap ScrollSnap;

	private void Awake()
	{
		// A rebuilt picker takes its list's place, so instances[NowIns] is never a destroyed one.
		if (instances.Count > ModleMaker.NowIns)
		{
			instances[ModleMaker.NowIns] = this;
		}
		else
		{
			instances.Add(this);
		}
	}

	private void OnEnable()
	{
		StartCoroutine(DelayGoPanel(PlayerPrefs.GetInt($"NowPlan_{ModleMaker.NowIns}")));
	}

	private IEnumerator DelayGoPanel(int nPanel)
	{
		yield return new WaitForSeconds(0.5f);
		ScrollSnap.GoToPanel(nPanel);
	}

	private void Update()
	{
	}

	public void SetBotton(int nType)
	{
		PlayerPrefs.SetInt($"NowPlan_{ModleMaker.NowIns}", nType);
		PlayerPrefs.Save();
		int nButton = -1;
		// Panel indices are 0-based while the type lists hold 1-based numbers: panel 4 becomes 5,
		// and if type_1 holds 5, button 1 grows. Later lists win when a number appears in several.
		nType++;
		for (int i = 0; i < type_0.Length; i++)
		{
			if (nType == type_0[i])
			{
				nButton = 0;
			}
		}
		for (int j = 0; j < type_1.Length; j++)
		{
			if (nType == type_1[j])
			{
				nButton = 1;
			}
		}
		for (int k = 0; k < type_2.Length; k++)
		{
			if (nType == type_2[k])
			{
				nButton = 2;
			}
		}
		for (int l = 0; l < type_3.Length; l++)
		{
			if (nType == type_3[l])
			{
				nButton = 3;
			}
		}
		// Past the last number in type_3 it wraps to button 0. A number found in no list leaves
		// nButton at -1, so the index below fails.
		if (nType > type_3[type_3.Length - 1])
		{
			nButton = 0;
		}
		// Every button eases back to 1 before the chosen one grows to 1.5; DOPause halts any
		// running scale tween first.
		for (int m = 0; m < chooseTypeButtons.Length; m++)
		{
			chooseTypeButtons[m].DOPause();
			chooseTypeButtons[m].DOScale(1f, 0.3f);
		}
		chooseTypeButtons[nButton].DOPause();
		chooseTypeButtons[nButton].DOScale(1.5f, 0.3f);
	}

	public void SetType(int nType)
	{
		for (int i = 0; i < chooseTypeButtons.Length; i++)
		{
			chooseTypeButtons[i].DOPause();
			chooseTypeButtons[i].DOScale(1f, 0.3f);
		}
		int nPanel = -1;
		switch (nType)
		{
		// Type 0 goes to panel type_0[0] itself, the others to their first number minus 1, so
		// type_1[0] = 6 gives panel 5.
		case 0:
			nPanel = type_0[0];
			break;
		case 1:
			nPanel = type_1[0] - 1;
			break;
		case 2:
			nPanel = type_2[0] - 1;
			break;
		case 3:
			nPanel = type_3[0] - 1;
			break;
		}
		chooseTypeButtons[nType].DOPause();
		chooseTypeButtons[nType].DOScale(1.5f, 0.3f);
		ScrollSnap.GoToPanel(nPanel);
	}

	private void OnGUI()
	{
	}
}
