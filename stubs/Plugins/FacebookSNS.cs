// Stand-in for the Facebook plug-in, written from its callers. No sign-in is possible here, so every post fails,
// reported on a later frame through TrophiesManager.ResetLastSharedTrophie.
using System.Collections;
using UnityEngine;

public class FacebookSNS : MonoBehaviour
{
	static FacebookSNS _instance;

	public static FacebookSNS Instance()
	{
		if (_instance == null) _instance = new GameObject("FacebookSNS").AddComponent<FacebookSNS>();
		return _instance;
	}

	public void PostMessage(string title, string link, string linkName, string pictureUrl, string description)
	{
		Debug.Log("Facebook: cannot sign in, post \"" + title + "\" failed");
		StartCoroutine(ReportFailure());
	}

	IEnumerator ReportFailure()
	{
		yield return null;
		TrophiesManager.Instance.ResetLastSharedTrophie();
	}
}
