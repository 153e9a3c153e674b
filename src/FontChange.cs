/*
 * Sets its Text to the fonts entry for a language index; enabled instances follow the static
 * ChangeAction, and nLan lets newly enabled ones match.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontChange : MonoBehaviour
{
	public static System.Action<int> ChangeAction;

	public string[] fonts;

	public static int nLan;

	private Text myText;

	private void OnEnable()
	{
		myText = GetComponent<Text>();
		SetFont(nLan);
		ChangeAction += SetFont;
	}

	private void SetFont(int nType)
	{
		nLan = nType;
		myText.text = fonts[nType];
	}

	private void OnDisable()
	{
		ChangeAction -= SetFont;
	}
}
