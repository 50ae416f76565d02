/*
 * Spawns power-up pickups on a countdown of calls, drawing instances from six object recyclers
 * built from the _PowerUpItem prefabs. Initialization must run before either spawn method, since
 * it fills the recyclers and sets the countdown. InitialPowerUp and SetupPowerUp share
 * _powerUpCounter: each call counts it down. Only at zero does a call place an instance at a child
 * of powerUpCol, parent it to powerupHolder and refill the count from _powerUpRate.
 */
using UnityEngine;

public class PowerUpManager : MonoBehaviour {
    /* SINGLETON */
    public static PowerUpManager Instance;

    /* PRIVATE FIELDS */
    private ObjectRecycler[] _powerUpRecyclers;
    private int _powerUpRate;
    /// <summary>
    /// Calls left before the next spawn, shared by both spawn methods.
    /// </summary>
    private int _powerUpCounter;

    void Awake()
    {
        Instance = this;
    }

    /* INITIALIZATION */
    public void Initialization() {
        // Index order matters: InitialPowerUp only draws from indices 3 and 4.
        _powerUpRecyclers = new ObjectRecycler[6];
        Texture2D itemsTex = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("items") as Texture2D;
        Texture2D characterTex = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Player_Fighter") as Texture2D;

        // The prefab's first child renderer gets its texture from the asset bundle before the
        // recycler is built from it; prefabs 2, 4 and 5 use other textures than items.
        GameObject _tempObject = Resources.Load("_PowerUpItem/0") as GameObject;
        _tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", itemsTex);
        _powerUpRecyclers[0] = new ObjectRecycler(_tempObject,1);

        _tempObject = Resources.Load("_PowerUpItem/1") as GameObject;
        _tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", itemsTex);
        _powerUpRecyclers[1] = new ObjectRecycler(_tempObject,1);

        _tempObject = Resources.Load("_PowerUpItem/2") as GameObject;
        _tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("ghul_texture") as Texture2D);
        _powerUpRecyclers[2] = new ObjectRecycler(_tempObject,1); 

        _tempObject = Resources.Load("_PowerUpItem/3") as GameObject;
        _tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", itemsTex);
        _powerUpRecyclers[3] = new ObjectRecycler(_tempObject,1);
                                                                         
        _tempObject = Resources.Load("_PowerUpItem/4") as GameObject;
        _tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", characterTex);
        _powerUpRecyclers[4] = new ObjectRecycler(_tempObject,1);

        _tempObject = Resources.Load("_PowerUpItem/5") as GameObject;
        _tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", characterTex);
        _powerUpRecyclers[5] = new ObjectRecycler(_tempObject,1); 

        _powerUpRate = 25;
        _powerUpCounter = 5; /* first power up appears after 5 stages */
    }

    /* PUBLIC METHODS */
    public void InitialPowerUp(Transform powerUpCol, Transform powerupHolder) {
        // The decrement comes before the test, so a count of 5 spawns on the fifth call (5 to 4,
        // down to 0).
        _powerUpCounter--;
        if (_powerUpCounter > 0) return;

        int powerUpColChildlIndex = 2;
        // Unity's integer Random.Range excludes its maximum, so this picks recycler 3 or 4 only,
        // always at spawn child 2.
        GameObject _tempRef = _powerUpRecyclers[Random.Range(3,5)].NEXT_FREE;
        Transform _tempTransform = _tempRef.transform;
        _tempTransform.position = powerUpCol.GetChild(powerUpColChildlIndex).position;
        _tempTransform.rotation = powerUpCol.GetChild(powerUpColChildlIndex).rotation;
        _tempTransform.parent = powerupHolder;
        
        // Refilling to 25 means the next spawn is on the 25th following call.
        _powerUpCounter = _powerUpRate;
    }

    public void SetupPowerUp(Transform powerUpCol, Transform powerupHolder) {
        _powerUpCounter--;
        if (_powerUpCounter > 0) return;

        // Any spawn child and any of the six recyclers can be picked, both upper bounds exclusive.
        int powerUpColChildlIndex = Random.Range(0, powerUpCol.childCount);
        GameObject _tempRef = _powerUpRecyclers[Random.Range(0, _powerUpRecyclers.Length)].NEXT_FREE;
        Transform _tempTransform = _tempRef.transform;
        _tempTransform.position = powerUpCol.GetChild(powerUpColChildlIndex).position;
        _tempTransform.rotation = powerUpCol.GetChild(powerUpColChildlIndex).rotation;
        _tempTransform.parent = powerupHolder;

        _powerUpCounter = _powerUpRate;
    }

    /// <summary>
    /// Returns the manager's own array, so changes by callers affect later spawns.
    /// </summary>
    public ObjectRecycler[] GetPowerUpRecyclers() {
        return _powerUpRecyclers;
    }

    /// <summary>
    /// Resets to default.
    /// </summary>
    public void ResetToDefault() {
        _powerUpRate = 25;
        _powerUpCounter = Random.Range(4, 7); /* first power up appears after 4-6 stages */
    }
}
