/*
 * Settings panel that slides over the scene and forwards volume sliders to MusicMgr. It stores the
 * language in PlayerPrefs and broadcasts it through FontChange.ChangeAction. Clearing all images
 * passes through a Verification gate before LoadRes.ClearAllPng runs. It relies on the MusicMgr,
 * ChangeScene, LoadRes and ModleMaker singletons.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameSetting : MonoBehaviour
{
	public Transform settingPlan;

	public ScrollRect scrollRect;

	public Image mark;

	public Image markiOS;

	public Image languageDisplay;

	private int nowWidth;

	private CanvasScaler canvas;

	public Text[] texts;

	public Image[] toggles;

	public GameObject verificationObj;

	public static GameSetting instance;

	private int nowLanguage;

	private void Start()
	{
		instance = this;
		canvas = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
		// Screen width in canvas units for a 1080-high reference: 1280x720 gives 1920, so x
		// becomes -960 + 100 = -860.
		nowWidth = (int)(Screen.width * (1080f / Screen.height));
		transform.localPosition = new Vector3(-nowWidth / 2 + 100, transform.localPosition.y, transform.localPosition.z);
		if (!PlayerPrefs.HasKey("language"))
		{
			PlayerPrefs.SetInt("language", 0);
			PlayerPrefs.Save();
			ChangeLanguage(0);
		}
		else
		{
			ChangeLanguage(PlayerPrefs.GetInt("language"));
		}
		// When ModleMaker exists, its verAllPngs object replaces the gate set in the Inspector.
		if (ModleMaker.instance != null)
			verificationObj = ModleMaker.instance.verAllPngs;
		settingPlan.SetSiblingIndex(settingPlan.parent.childCount - 1);
	}

	public void SettingDisplay(bool display)
	{
		MusicMgr.instance.PlayEffect(MusicMgr.AudioClipType.TouchButton);
		// Scrolling stops while the panel is open. Opening slides it to y 0 and darkens the mark;
		// closing slides it to -1040 and hides the mark.
		scrollRect.enabled = !display;
		if (display)
		{
			settingPlan.DOLocalMoveY(0f, 0.5f);
			mark.gameObject.SetActive(true);
			mark.DOColor(new Color(0.3f, 0.3f, 0.3f, 0.6f), 0.5f);
			ChangeScene.instance.SetFirst();
		}
		else
		{
			settingPlan.DOLocalMoveY(-1040f, 0.5f);
			mark.gameObject.SetActive(false);
			mark.DOColor(new Color(0.3f, 0.3f, 0.3f, 0f), 0.5f);
			ChangeScene.instance.SetEnd();
		}
	}

	public void SetEffectVolume(Slider slider)
	{
		MusicMgr.instance.SetEffiectVolume(slider.value);
	}

	public void ClearAllPngs()
	{
		verificationObj.SetActive(true);
		// Handlers are set, not added, so a request made while the gate is still shown leaves one;
		// Verification clears them when it closes.
		verificationObj.GetComponent<Verification>().correct = ClearAllPngsVerification;
		verificationObj.GetComponent<Verification>().uncorrect = VerificationChanel;
	}

	private void ClearAllPngsVerification()
	{
		verificationObj.SetActive(false);
		System.Action funcAction = delegate
		{
			ModleMaker.instance.ResetScroll();
		};
		// Clearing runs as a coroutine on this object, with ResetScroll passed to LoadRes as its
		// callback.
		StartCoroutine(LoadRes.instance.ClearAllPng(funcAction));
	}

	private void VerificationChanel()
	{
		verificationObj.SetActive(false);
	}

	public void SetBGMVolume(Slider slider)
	{
		MusicMgr.instance.SetBGMVolume(slider.value);
	}

	public void CalliOS(string data)
	{
		Unity_Player.instance.InputToPlayer(data, "");
	}

	private void Update()
	{
	}

	public void DisplayLanguage(bool isDisplay)
	{
		languageDisplay.transform.DOScale(isDisplay ? 1f : 0f, 0.2f).SetDelay(isDisplay ? 0.01f : 0.1f);
	}

	public void ChangeLanguage(int n)
	{
		// The preference is saved at once, while toggles update now and fonts change 0.1 s later
		// inside SetToggle.
		StartCoroutine(SetToggle(n));
		PlayerPrefs.SetInt("language", n);
		PlayerPrefs.Save();
	}

	private IEnumerator SetToggle(int nLanguage)
	{
		for (int k = 0; k < toggles.Length; k++)
		{
			if (k != nLanguage)
			{
				toggles[k].enabled = false;
			}
			else
			{
				toggles[k].enabled = true;
				// Each marker's grandparent carries the Toggle that is switched on for the chosen
				// language.
				toggles[k].transform.parent.parent.GetComponent<Toggle>().isOn = true;
			}
		}
		yield return new WaitForSeconds(0.1f);
		DisplayLanguage(false);
		FontChange.ChangeAction(nLanguage);
	}

	private void OnGUI()
	{
	}
}
