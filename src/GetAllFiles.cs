/*
 * Each time it is enabled, collects every FileSelected on it and beneath it, and calls
 * ResetTexture on each.
 */
using UnityEngine;

public class GetAllFiles : MonoBehaviour
{
	public FileSelected[] fileSelected;

	private void Start()
	{
	}

	public void ResetAll()
	{
	}

	private void OnEnable()
	{
		fileSelected = transform.GetComponentsInChildren<FileSelected>();
		if (fileSelected.Length != 0)
		{
			for (int i = 0; i < fileSelected.Length; i++)
			{
				fileSelected[i].ResetTexture();
			}
		}
	}

	private void Update()
	{
	}
}
