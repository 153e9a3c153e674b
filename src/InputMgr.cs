/*
 * Queries the primary mouse button's held and released state every frame.
 */
using System;
using UnityEngine;

public class InputMgr : MonoBehaviour
{
	private Action<Vector2> ChickActionDown;

	private Action<Vector2> ChickActionUp;

	private void Start()
	{
	}

	private void Update()
	{
		Input.GetMouseButton(0);
		Input.GetMouseButtonUp(0);
	}
}
