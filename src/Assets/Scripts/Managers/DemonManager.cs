/*
 * Spawns and reclaims pooled demons of four types (0–3) and their ragdolls. Each type has a
 * countdown, and FetchDemon decrements these as a priority chain, from general down to soldier,
 * spawning at most one demon per call. A spawned demon gets a random texture from the first Max
 * entries of its type's texture array. Max grows as more of that type are spawned. Live demons and
 * ragdolls are tracked in lists so that ResetToDefault can return them all to their recyclers and
 * draw new countdowns. Initialization must run before any fetch.
 */
using UnityEngine;
using System.Collections.Generic;

public class DemonManager : MonoBehaviour
{
    /// <summary>
    /// Set to this in Awake, so it is null until a DemonManager has woken.
    /// </summary>
    public static DemonManager Instance;

    /// <summary>
    /// Each Counter is the number of FetchDemon steps left before that type spawns; the steps are
    /// described at FetchDemon.
    /// </summary>
    private int _soldierCounter;
    /// <summary>
    /// Each Max is how many leading textures of that type may be chosen; it starts at 1 and never
    /// exceeds the array length.
    /// </summary>
    private int _soldierMax = 1;
    /// <summary>
    /// Each ChangeMaxCount is the number of spawns of that type still needed before its Max may
    /// grow.
    /// </summary>
    private int _soldierChangeMaxCount = 2;

    private int _brigadierCounter;
    private int _brigadierMax = 1;
    private int _brigadierChangeMaxCount = 4;

    private int _commanderCounter;
    private int _commanderMax = 1;
    private int _commanderChangeMaxCount = 3;                                

    private int _generalCounter;
    private int _generalMax = 1;
    private int _generalChangeMaxCount = 2;

    /// <summary>
    /// Slot n holds the prefab loaded from a path ending in "/n", which RecycleDemon(GameObject)
    /// relies on when it parses names; 0 is soldier, 1 brigadier, 2 commander, 3 general.
    /// </summary>
    private ObjectRecycler[] _demonRecyclers;
    private ObjectRecycler[] _demonRagdollRecyclers;

    private Texture2D[] _generalTextures;
    private Texture2D[] _commanderTextures;
    private Texture2D[] _brigadierTextures;
    private Texture2D[] _soldierTextures;

    /// <summary>
    /// Live demons and ragdolls handed out by the Fetch methods and removed again on recycle.
    /// </summary>
    private List<GameObject> _demonlist;
    private List<GameObject> _demonRagdolllist;

	void Awake () 
    {
        Instance = this;
	}

    /// <summary>
    /// Loads the four demon prefabs and ragdoll prefabs into recyclers and sets weapon textures on
    /// each prefab's child renderers before its recycler is built. It also loads each type's body
    /// textures, creates the tracking lists, draws the first countdowns and disables collisions
    /// between layers 16 and 17.
    /// </summary>
    public void Initialization()
    {
        Texture2D tempTexture2D = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("DemonWeapons") as Texture2D;

        _demonRecyclers = new ObjectRecycler[4];

        #region SOLDIER

        _demonRecyclers[0] = new ObjectRecycler(Resources.Load("_Demons/Soldier/0") as GameObject, 3);


        _soldierTextures = new Texture2D[6];
        for (int i = 0; i < _soldierTextures.Length; i++)
        {
            _soldierTextures[i] = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Soldier" + i) as Texture2D;
        }

        #endregion

        #region Brigadier

        // The long FindChild chain walks the prefab's bone hierarchy by exact name; a renamed bone
        // makes FindChild return null and the next call throw.
        GameObject tempObject = Resources.Load("_Demons/Brigadier/1") as GameObject;
        tempObject.transform.FindChild("Body").
            FindChild("MeshBody").FindChild("root").FindChild("spine_root").
            FindChild("back_A").FindChild("back_B").FindChild("back_C").
            FindChild("back_D").FindChild("shoulder_root").FindChild("L_clavical").
            FindChild("L_shoulder").FindChild("L_elbow").FindChild("L_wrist").
            FindChild("BrigadierGun").renderer.material.SetTexture("_MainTex", tempTexture2D);

        _demonRecyclers[1] = new ObjectRecycler(tempObject, 3);

        _brigadierTextures = new Texture2D[2];

        for (int i = 0; i < _brigadierTextures.Length; i++)
        {
            _brigadierTextures[i] = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Brigadier" + i) as Texture2D;
        }

        #endregion

        #region Commander

        tempObject = Resources.Load("_Demons/Commander/2") as GameObject;
        tempObject.transform.FindChild("Body").FindChild("SuperSpeed").renderer.material.SetTexture("_MainTex",
            GhulResourcesManager.Instance.ASSET_BUNDLE.Load("FireBlast") as Texture2D);
        tempObject.transform.FindChild("Body").FindChild("MeshBody").FindChild("commander_plus_rig:root").
            FindChild("commander_plus_rig:Spine_base").FindChild("commander_plus_rig:Back_A").
            FindChild("commander_plus_rig:Back_B").FindChild("commander_plus_rig:Back_C").
            FindChild("commander_plus_rig:Shoulder_root").FindChild("commander_plus_rig:R_clavical").
            FindChild("BackGun").renderer.material.SetTexture("_MainTex", tempTexture2D);

        tempObject.transform.FindChild("Body").FindChild("MeshBody").FindChild("commander_plus_rig:root").
            FindChild("commander_plus_rig:Spine_base").FindChild("commander_plus_rig:Back_A").
            FindChild("commander_plus_rig:Back_B").FindChild("commander_plus_rig:Back_C").
            FindChild("commander_plus_rig:Shoulder_root").FindChild("commander_plus_rig:L_clavical").
            FindChild("commander_plus_rig:L_U_shoulder").FindChild("commander_plus_rig:L_U_elbow").
            FindChild("commander_plus_rig:L_U_wrist").FindChild("Sword").renderer.material.SetTexture("_MainTex", tempTexture2D);

        tempObject.transform.FindChild("Body").FindChild("MeshBody").FindChild("commander_plus_rig:root").
            FindChild("commander_plus_rig:Spine_base").FindChild("commander_plus_rig:Back_A").
            FindChild("commander_plus_rig:Back_B").FindChild("commander_plus_rig:Back_C").
            FindChild("commander_plus_rig:Shoulder_root").FindChild("commander_plus_rig:L_clavical").
            FindChild("commander_plus_rig:L_U_shoulder").FindChild("commander_plus_rig:L_U_elbow").
            FindChild("commander_plus_rig:L_U_wrist").FindChild("Sword").GetChild(0).renderer.material.SetTexture("_MainTex", 
            GhulResourcesManager.Instance.ASSET_BUNDLE.Load("237-v6") as Texture2D);

        _demonRecyclers[2] = new ObjectRecycler(tempObject, 3);

        _commanderTextures = new Texture2D[2];

        for (int i = 0; i < _commanderTextures.Length; i++)
        {
            _commanderTextures[i] = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Commander" + i) as Texture2D;
        }

        #endregion

        #region General
        tempObject = Resources.Load("_Demons/General/3") as GameObject;

        tempObject.transform.FindChild("Body").
            FindChild("MeshBody").FindChild("root").FindChild("spine_root").
            FindChild("Back_a").FindChild("back_B").FindChild("back_C").
            FindChild("shoulder_root").FindChild("R_clavical").FindChild("R_shoulder").
            FindChild("R_elbow").FindChild("R_wrist").FindChild("R_hand_root").
            FindChild("Shield").renderer.material.SetTexture("_MainTex", tempTexture2D);

        tempObject.transform.FindChild("Body").
            FindChild("MeshBody").FindChild("root").FindChild("spine_root").
            FindChild("Sword").renderer.material.SetTexture("_MainTex", tempTexture2D);

        tempObject.transform.FindChild("Body").
            FindChild("MeshBody").FindChild("root").FindChild("spine_root").
            FindChild("Back_a").FindChild("back_B").FindChild("back_C").
            FindChild("shoulder_root").FindChild("L_clavical").FindChild("L_shoulder").
            FindChild("L_elbow").FindChild("L_wrist").FindChild("L_hand_root").
            FindChild("Hummer").renderer.material.SetTexture("_MainTex", tempTexture2D);
        

        _demonRecyclers[3]=  new ObjectRecycler(tempObject, 3);

        _generalTextures = new Texture2D[2];

        for (int i = 0; i < _generalTextures.Length; i++)
        {
            _generalTextures[i] = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("General" + i) as Texture2D;
        }
        #endregion

        #region Create Ragdoll Recyclers

        _demonRagdollRecyclers = new ObjectRecycler[4];
        _demonRagdollRecyclers[0] = new ObjectRecycler(Resources.Load("_DemonsRagdoll/Soldier/0") as GameObject, 3);
        _demonRagdollRecyclers[1] = new ObjectRecycler(Resources.Load("_DemonsRagdoll/Brigadier/1") as GameObject, 3);
        _demonRagdollRecyclers[2] = new ObjectRecycler(Resources.Load("_DemonsRagdoll/Commander/2") as GameObject, 3);
        _demonRagdollRecyclers[3] = new ObjectRecycler(Resources.Load("_DemonsRagdoll/General/3") as GameObject, 3);
        
        #endregion

        _demonlist = new List<GameObject>();
        _demonRagdolllist = new List<GameObject>();
        // Unity's integer Random.Range excludes the maximum, so the soldier starts at 10–14 steps
        // and the general at 120–149.
        _soldierCounter = Random.Range(10, 15);
        _brigadierCounter = Random.Range(20, 30);
        _commanderCounter = Random.Range(50, 60);
        _generalCounter = Random.Range(120, 150);


        // Physics.IgnoreLayerCollision is a global physics setting and stays in effect for every
        // object on those layers.
        Physics.IgnoreLayerCollision(16,17);
    }

    /// <summary>
    /// Decrements type countdowns and, if one reaches zero, spawns that type at a random child of
    /// enemyCol and adds it to both _demonlist and inDemonList. Otherwise it returns without
    /// spawning.
    /// </summary>
    public void FetchDemon(Transform enemyCol, List<Demon> inDemonList)
    {
        int typeId = 0;
        Texture2D[] textureArray = null;
        int maxTextureIndex = 0;

        // During a Building stage a general due on this call is pushed back by one step, so the
        // decrement below leaves 1, and the general stays pending while the category remains
        // Building.
        if (_generalCounter == 1 && StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Building)
        {
            _generalCounter++;
        }

        // The else-if chain short-circuits. The general counts down on every call, but each lower
        // type counts down only when no higher type fired. For example, with general at 5 and
        // commander at 1, general drops to 4 and commander fires, while brigadier and soldier keep
        // their values.
        if(--_generalCounter==0)
        {
            typeId = 3;
            textureArray = _generalTextures;
            // After the first general, later ones come every 70–79 steps rather than 120–149.
            _generalCounter = Random.Range(70, 80);

            if (_generalChangeMaxCount > 0)
            {
                _generalChangeMaxCount--;
            }

            // The general's ChangeMaxCount starts at 2. The first general leaves it at 1, so Max
            // stays 1 and only texture 0 is used. The second drops it to 0 and Max becomes 2, the
            // array length, so both textures can appear from then on.
            if (_generalChangeMaxCount == 0 && _generalMax < _generalTextures.Length)
            {
                _generalMax++;
            }
            // Used below as the exclusive upper bound of Random.Range, so with Max 1 only index 0
            // is chosen.
            maxTextureIndex = _generalMax;


            ShopManager.Instance.ShowQuickWeaponOfferLevel3();
        }
        else if(--_commanderCounter == 0)
        {
            typeId = 2;
            textureArray = _commanderTextures;
            _commanderCounter = Random.Range(40, 50);

            if (_commanderChangeMaxCount > 0)
            {
                _commanderChangeMaxCount--;
            }

            if (_commanderChangeMaxCount == 0 && _commanderMax < _commanderTextures.Length)
            {
                _commanderMax++;
            }
            maxTextureIndex = _commanderMax;

            ShopManager.Instance.ShowQuickWeaponOfferLevel2();
        }
        else if (--_brigadierCounter == 0)
        {
            typeId = 1;
            textureArray = _brigadierTextures;
            _brigadierCounter = Random.Range(20, 30);

            if (_brigadierChangeMaxCount > 0)
            {
                _brigadierChangeMaxCount--;
            }

            if (_brigadierChangeMaxCount == 0 && _brigadierMax < _brigadierTextures.Length)
            {
                _brigadierMax++;
            }
            maxTextureIndex = _brigadierMax;

            ShopManager.Instance.ShowQuickWeaponOfferLevel1();
        }
        else if (--_soldierCounter == 0)
        {
            typeId = 0;
            textureArray = _soldierTextures;
            _soldierCounter = Random.Range(8, 12);

            if (_soldierChangeMaxCount > 0)
            {
                _soldierChangeMaxCount--;
            }

            if (_soldierChangeMaxCount == 0 && _soldierMax < _soldierTextures.Length)
            {
                // Unlike the other types, the soldier's count restarts at 5. Max goes from 1 to 2
                // on the 2nd soldier, then to 3 on the 7th, 4 on the 12th, and so on up to 6.
                _soldierChangeMaxCount = 5;
                _soldierMax++;
            }
            maxTextureIndex = _soldierMax;
        }
        else
        {
            // No countdown reached zero on this call, so nothing is spawned; the counters that
            // were decremented stay decremented.
            return;
        }

        // childCount must be above zero: with no children, GetChild(0) throws.
        int random = Random.Range(0, enemyCol.childCount);
        GameObject demon = _demonRecyclers[typeId].NEXT_FREE;
        Transform demonT = demon.transform;
        Transform pointT = enemyCol.GetChild(random);
        demonT.position = pointT.position;
        demonT.rotation = pointT.rotation;

        // The target and texture are assigned before ResetDemon is called on the pooled object.
        Demon d = demon.GetComponent<Demon>();
        d.TARGET_TRANSFORM = Player.Instance.MY_TRANSFORM;
        d.MY_TEXTURE = textureArray[Random.Range(0, maxTextureIndex)];
        d.ResetDemon();
        _demonlist.Add(demon);
        inDemonList.Add(d);
    }
    
    /// <summary>
    /// Finds the recycler from the name, as in DecorationManager ("2(Clone)" → slot 2), and also
    /// calls DisableDemon; ResetToDefault uses this overload.
    /// </summary>
    void RecycleDemon(GameObject enemy)
    {
        int id = System.Convert.ToInt32(enemy.name.Replace("(Clone)", string.Empty));
        _demonRecyclers[id].freeObject(enemy);
        enemy.GetComponent<Demon>().DisableDemon();
        _demonlist.Remove(enemy);
    }

    /// <summary>
    /// The caller supplies the type id. This overload does not call DisableDemon.
    /// </summary>
    public void RecycleDemon(GameObject enemy, int id)
    {
        _demonRecyclers[id].freeObject(enemy);
        _demonlist.Remove(enemy);
    }


    /// <summary>
    /// Takes a ragdoll of type id, places it half a unit below trans along trans's own up axis with
    /// trans's rotation, and passes the joints list and texture to its RagdollJointsManager.
    /// </summary>
    public void FetchDemonRagdoll(int id, Transform trans, List<Transform> joints, Texture2D texture)
    {
        GameObject ragdoll = _demonRagdollRecyclers[id].NEXT_FREE;
        Transform demonT = ragdoll.transform;
        demonT.position = trans.position+trans.up*-0.5f;
        demonT.rotation = trans.rotation;

        demonT.GetComponent<RagdollJointsManager>().synicJoints(joints);
        demonT.GetComponent<RagdollJointsManager>().SetTexture(texture);
        
        _demonRagdolllist.Add(ragdoll);
    }

    /// <summary>
    /// Same name-to-slot parsing as RecycleDemon(GameObject).
    /// </summary>
    void RecycleDemonRagdoll(GameObject ragdoll)
    {
        int id = System.Convert.ToInt32(ragdoll.name.Replace("(Clone)", string.Empty));
        _demonRagdollRecyclers[id].freeObject(ragdoll);
        _demonRagdolllist.Remove(ragdoll);
    }

    public void RecycleDemonRagdoll(GameObject ragdoll, int id)
    {
        _demonRagdollRecyclers[id].freeObject(ragdoll);
        _demonRagdolllist.Remove(ragdoll);
    }

    /// <summary>
    /// Returns the live list itself, so callers see later spawns and removals, and anything they
    /// change affects this manager.
    /// </summary>
    public List<GameObject> GetDemonsList()
    {
        return _demonlist;
    }

    /// <summary>
    /// Sends "PlayerIsDead" to every live demon; DontRequireReceiver stops Unity from reporting an
    /// error for objects with no such method.
    /// </summary>
    public void PlayerIsDead()
    {
        if (_demonlist.Count > 0)
        {
            foreach (GameObject enemy in _demonlist)
            {
                enemy.SendMessage("PlayerIsDead", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Adds val to all four countdowns, so a positive val delays every pending type by val steps;
    /// for example, a soldier due in 3 steps becomes due in 3 + val.
    /// </summary>
    public void IncrementDemonCounter(int val)
    {
        _soldierCounter += val;
        _brigadierCounter += val;
        _commanderCounter += val;
        _generalCounter += val;
    }

    /// <summary>
    /// Returns every tracked demon and ragdoll to its recycler and draws fresh countdowns.
    /// </summary>
    public void ResetToDefault()
    {
        // Ends because each RecycleDemon call removes element 0 from _demonlist.
        while(_demonlist.Count>0)
        {
            RecycleDemon(_demonlist[0]);
        }

        while (_demonRagdolllist.Count > 0)
        {
            RecycleDemonRagdoll(_demonRagdolllist[0]);
        }

        // These ranges differ from Initialization: commander 40–49 instead of 50–59, and general
        // 120–129 instead of 120–149. The texture Max and ChangeMaxCount values are not reset.
        _soldierCounter = Random.Range(10, 15);
        _brigadierCounter = Random.Range(20, 30);
        _commanderCounter = Random.Range(40, 50);
        _generalCounter = Random.Range(120, 130);
    }
}
