/*
 * In Awake, loads the GhulResources asset bundle from the game's data folder and shares it through
 * the static Instance.
 */
using UnityEngine;

public class GhulResourcesManager : MonoBehaviour {

	public static GhulResourcesManager Instance;

	public AssetBundle ASSET_BUNDLE { get; set; }

	void Awake(){
		Instance = this;
		ASSET_BUNDLE = AssetBundle.CreateFromFile(Application.dataPath + "/GhulResources.unity3d");
	}
}
