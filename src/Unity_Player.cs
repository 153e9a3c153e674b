/*
 * Passes messages both ways between Unity and the hosting Android activity, using JSON built by
 * JsonUtility. Outgoing messages go through InputToPlayer, which calls the activity's
 * UnityToPlayer method with a message name and a serialized ToPlayer. Incoming JSON arrives in
 * PlayerToUnity and is parsed into the static jsonData. It is then dispatched on numStr to lock
 * state, language, the verification gate or template unlocking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shape of an incoming message; numStr names the message and selects which branch in PlayerToUnity
/// handles it.
/// </summary>
[Serializable]
public class PlayerData
{
	public string numStr;
	public string actionName;
	public string templateID;
	public int type;
	public int state;
	public long fromTime;
	public long toTime;
	public long todayTime;

	public PlayerData(string numStr, int type,int state, long fromTime, long toTime, long todayTime, string templateID)
	{
		this.numStr = numStr;
		this.type = type;
		this.state = state;
		this.fromTime = fromTime;
		this.toTime = toTime;
		this.todayTime = todayTime;
		this.templateID = templateID;
	}
}

/// <summary>
/// Outgoing payload. Each constructor fills only the fields one message needs; the remaining fields
/// keep their defaults and are still serialized.
/// </summary>
[Serializable]
public class ToPlayer
{
	public int type;
	public int verification;
	public string image;
	public string templateID;
	public int lockState;
	public ToPlayer(int type, int verification, string image, string templateID, int lockState)
	{
		this.type = type;
		this.verification = verification;
		this.image = image;
		this.templateID = templateID;
		this.lockState = lockState;
	}

	public ToPlayer(string image)
	{
		this.image = image;
	}

	public ToPlayer(string templateID, int lockState)
	{
		this.templateID = templateID;
		this.lockState = lockState;
	}

	public ToPlayer(int type, int verification)
	{
		this.type = type;
		this.verification = verification;
	}
}

public class Unity_Player : MonoBehaviour
{
	public static Unity_Player instance;

	private AndroidJavaObject androidObj;

	public static PlayerData jsonData;

	public string[] unlockNames;
	public string modleName;

	void Awake()
	{
		instance = this;
		// Gets the running activity from UnityPlayer's static currentActivity; outgoing calls are
		// made on this object.
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		androidObj = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	}

	private TouchInfo touchInfo;

	public void SendTexture(Texture2D tex)
	{
		// The image is sent as Base64 JPEG text in the image field, under the message name
		// appShareImage.
		byte[] bytes = tex.EncodeToJPG();
		string data = Convert.ToBase64String(bytes);

		ToPlayer toJson = new ToPlayer(data);
		string json = JsonUtility.ToJson(toJson);
		InputToPlayer("appShareImage", json);
	}

	public void SendLockState(string id, int state)
	{
		ToPlayer toJson = new ToPlayer(id, state);
		string json = JsonUtility.ToJson(toJson);
		InputToPlayer("appClickTemplate", json);
		Debug.LogError(id+"_"+state);
	}

	public void PlayerToUnity(string jsonStr)
	{
		try
		{
			// On bad JSON the exception is logged and nothing is dispatched; jsonData keeps its
			// previous value.
			jsonData = JsonUtility.FromJson<PlayerData>(jsonStr);
			Debug.LogWarning("jsonData: " + jsonData.numStr + "_" + jsonData.state + "_" + jsonData.fromTime + "_" + jsonData.toTime + "_" + jsonData.todayTime);
		}
		catch(Exception e)
		{
			Debug.LogError("Exception: " + e);
			return;
		}

		if(jsonData.numStr == "appSubscribeState")
		{
			Debug.LogError("appSubscribeState: " + jsonData.state);
			// State 2 unlocks; any other value locks.
			if (jsonData.state == 2)
			{
				FileSelected.Unlock();
			}
			else
			{
				FileSelected.Tolock();
			}
		}

		if (jsonData.numStr == "appLanguage")
		{
			GameSetting.instance.ChangeLanguage(jsonData.type);
		}

		if (jsonData.numStr == "appVerification")
		{
			// Shows the verification gate, which reports its result back under the message name
			// given in actionName.
			ModleMaker.instance.verPlayer.SetActive(true);
			ModleMaker.instance.verPlayer.GetComponent<Verification>().correctFunction = jsonData.actionName;

			// Handlers are set, not added, so a request made while the gate is still shown leaves
			// exactly one subscription; Verification clears them in OnDisable.
			ModleMaker.instance.verPlayer.GetComponent<Verification>().correctAction = CorrectFunctionName;
			ModleMaker.instance.verPlayer.GetComponent<Verification>().uncorrectAction = UncorrectFunctionName;
		}

		if (jsonData.numStr == "appUnlockTemplate")
		{
				// templateID holds comma-separated IDs, so "a,b" unlocks "a" and then "b".
				unlockNames = jsonData.templateID.Split(',');
			for(int i = 0; i < unlockNames.Length; i++)
			{
				FileSelected.Unlock(unlockNames[i]);
			}
		}
	}

	public void reChick()
	{
		Debug.LogError("reChick--------------");
		InputToPlayer("appUnityInitAfter");
	}

	public void CorrectFunctionName(string function)
	{
		// A passed check sends type 1 with verification 1, and a failed check sends verification
		// 0, under the caller's message name.
		ToPlayer toJson = new ToPlayer(1, 1);
		string json = JsonUtility.ToJson(toJson);
		InputToPlayer(function, json);
	}

	public void UncorrectFunctionName(string function)
	{
		ToPlayer toJson = new ToPlayer(1, 0);
		string json = JsonUtility.ToJson(toJson);
		InputToPlayer(function, json);
	}

	IEnumerator DelaySet()
	{
		yield return new WaitForSeconds(3);

		FileSelected.TestLock();
	}

	public void InputToPlayer(string data, string jsonStr = "")
	{
		try
		{
			// Sending appSubscribeState also runs FileSelected.TestLock locally before the Java
			// call.
			if (data == "appSubscribeState")
			{
				Debug.LogError("------------------appSubscribeState");
				FileSelected.TestLock();
			}
			
			// Exceptions from the Java call are logged as warnings and not rethrown.
			androidObj.Call("UnityToPlayer", data, jsonStr);
			
		}
		catch(Exception e)
			{

			Debug.LogWarning(e);
		}
	}

	private void OnGUI()
	{
	}

}
