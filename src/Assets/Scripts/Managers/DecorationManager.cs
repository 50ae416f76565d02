/*
 * Builds pools of decoration prefabs and places and reclaims their instances on level pieces.
 * Initialization loads the prefabs, gives their renderers textures from the asset bundle, and
 * wraps each prefab in an ObjectRecycler: a grid of single-story decorations and a flat array of
 * rooftop building decorations. The Setup methods take an object from a randomly chosen recycler
 * for each child of a marker transform, copy that marker's pose and parent the object under a
 * holder. The Recycle methods reverse this. They work out which recycler an object came from by
 * parsing the object's name as the recycler index, so prefab names must equal their indices.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DecorationManager : MonoBehaviour 
{
    /// <summary>
    /// Set to this in Awake, so it is null until a DecorationManager has woken; a second instance's
    /// Awake would overwrite it.
    /// </summary>
    public static DecorationManager Instance;

    /// <summary>
    /// Indexed [themeId, decoration index]; Initialization creates 4 rows of 6 but fills only row
    /// 0.
    /// </summary>
    private ObjectRecycler[,] _singleDecorationRecyclers;
    /// <summary>
    /// Indexed by building prefab number; the prefab at "_Decoration/Buildings/n" goes in slot n,
    /// which the name parsing in RecycleToproofDecoration depends on.
    /// </summary>
    private ObjectRecycler[] _toproofDecorationRecyclers;
	
    string str = string.Empty;
    string str2 = string.Empty;
    /// <summary>
    /// Draws str and str2 as labels in two fixed screen rectangles on every GUI pass.
    /// </summary>
    void OnGUI()
    {
        GUI.Label(new Rect(150, 10, 150, 50), str);
        GUI.Label(new Rect(150, 60, 150, 50), str2);
    }

	// Use this for initialization
	void Awake () 
    {
        Instance = this;
	}

    /// <summary>
    /// Must run before any Setup or Recycle call, because the recycler arrays are created here, and
    /// needs GhulResourcesManager's ASSET_BUNDLE already loaded.
    /// </summary>
    public void Initialization()
    {
        _singleDecorationRecyclers = new ObjectRecycler[4, 6]; //6 Decoration are available for single story theme

        Texture2D tempTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles01") as Texture2D;        
        Texture2D tempTexture1 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles02") as Texture2D;
        Texture2D tempTexture2 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles03") as Texture2D;
        
        GameObject tempObject;

        //Theme 0
        tempObject = Resources.Load("_Decoration/Single/0/0") as GameObject;
        // Each texture is set on the loaded prefab's first child before the recycler is built from
        // that prefab.
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _singleDecorationRecyclers[0, 0] = new ObjectRecycler(tempObject,3);

        tempObject = Resources.Load("_Decoration/Single/0/1") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _singleDecorationRecyclers[0, 1] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Single/0/2") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture1);
        _singleDecorationRecyclers[0, 2] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Single/0/3") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _singleDecorationRecyclers[0, 3] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Single/0/4") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _singleDecorationRecyclers[0, 4] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Single/0/5") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture1);
        _singleDecorationRecyclers[0, 5] = new ObjectRecycler(tempObject, 3);




        // The 13 slots hold prefabs 0–12, and SetupToproofDecoration uses this length as its
        // random range, so every slot must be filled here.
        _toproofDecorationRecyclers = new ObjectRecycler[13];

        tempObject = Resources.Load("_Decoration/Buildings/0") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _toproofDecorationRecyclers[0] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/1") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _toproofDecorationRecyclers[1] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/2") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _toproofDecorationRecyclers[2] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/3") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _toproofDecorationRecyclers[3] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/4") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _toproofDecorationRecyclers[4] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/5") as GameObject; 
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _toproofDecorationRecyclers[5] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/6") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _toproofDecorationRecyclers[6] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/7") as GameObject; 
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture);
        _toproofDecorationRecyclers[7] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/8") as GameObject;
        // For prefabs 8 and 9 child 0 is the slab and child 1 the block; 10–12 swap the order, so
        // each child index is paired with its texture per prefab hierarchy.
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture); //SLAB
        tempObject.transform.GetChild(1).renderer.material.SetTexture("_MainTex", tempTexture1);  //BLOCK
        _toproofDecorationRecyclers[8] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/9") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture); //SLAB
        tempObject.transform.GetChild(1).renderer.material.SetTexture("_MainTex", tempTexture1);  //BLOCK
        _toproofDecorationRecyclers[9] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/10") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture1);  //BLOCK
        tempObject.transform.GetChild(1).renderer.material.SetTexture("_MainTex", tempTexture);  //SLAB
        _toproofDecorationRecyclers[10] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/11") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture1);  //BLOCK
        tempObject.transform.GetChild(1).renderer.material.SetTexture("_MainTex", tempTexture);  //SLAB
        _toproofDecorationRecyclers[11] = new ObjectRecycler(tempObject, 3);

        tempObject = Resources.Load("_Decoration/Buildings/12") as GameObject;
        tempObject.transform.GetChild(0).renderer.material.SetTexture("_MainTex", tempTexture2);  //BLOCK
        tempObject.transform.GetChild(1).renderer.material.SetTexture("_MainTex", tempTexture);  //SLAB
        _toproofDecorationRecyclers[12] = new ObjectRecycler(tempObject, 3);
    }

    /// <summary>
    /// For every child of decorationCol, used as a position marker, places one randomly chosen
    /// rooftop decoration at that marker's world position and rotation and parents it under
    /// decorationHolder.
    /// </summary>
    public void SetupToproofDecoration(Transform decorationCol, Transform decorationHolder)
    {
        for (int i = 0; i < decorationCol.childCount; i++)
        {
            // Unity's integer Random.Range excludes its upper bound, so this yields 0–12.
            int random = Random.Range(0, _toproofDecorationRecyclers.Length); 
            GameObject toproofDecoration = _toproofDecorationRecyclers[random].NEXT_FREE;

            Transform decorationT = toproofDecoration.transform;
            Transform positionHolderT = decorationCol.GetChild(i);
            decorationT.position = new Vector3(positionHolderT.position.x, positionHolderT.position.y, positionHolderT.position.z);
            decorationT.rotation = positionHolderT.rotation;
            // The parent is set after the world pose; Unity's transform.parent setter keeps the
            // world position, so the placement survives reparenting.
            decorationT.parent = decorationHolder;
        }
    }

    /// <summary>
    /// Detaches every child of decorationHolder and returns it to the rooftop recycler it came
    /// from.
    /// </summary>
    public void RecycleToproofDecoration(Transform decorationHolder)
    {
        int count = decorationHolder.childCount;
        // Children are collected first because setting parent to null removes a child from
        // decorationHolder and shifts the remaining indices, so detaching inside a GetChild(i)
        // loop would skip children.
        Stack<Transform> stack = new Stack<Transform>(count);

        for (int i = 0; i < count; i++)
        {
            stack.Push(decorationHolder.GetChild(i));
        }

        for (int i = 0; i < count; i++)
        {
            Transform toproofDecorationT = stack.Pop();
            toproofDecorationT.parent = null;

            // For example, "7(Clone)" becomes "7", which maps to _toproofDecorationRecyclers[7]; a
            // name that is not an integer makes Convert.ToInt32 throw FormatException.
            int id = System.Convert.ToInt32(toproofDecorationT.name.Replace("(Clone)", string.Empty));
            _toproofDecorationRecyclers[id].freeObject(toproofDecorationT.gameObject);
        }
    }

    /// <summary>
    /// Same placement as SetupToproofDecoration, but picks among the six decorations of row themeId
    /// in the single-story grid.
    /// </summary>
    public void SetupSingleDecoration(Transform decorationCol, Transform decorationHolder, int themeId)
    {
        for (int i = 0; i < decorationCol.childCount; i++)
        {
            // Yields 0–5, matching the six columns filled for theme 0.
            int random = Random.Range(0, 6);
            GameObject singleDecoration = _singleDecorationRecyclers[themeId, random].NEXT_FREE;
            Transform decorationT = singleDecoration.transform;
            Transform positionHolderT = decorationCol.GetChild(i);
            decorationT.position = new Vector3(positionHolderT.position.x, positionHolderT.position.y, positionHolderT.position.z);
            decorationT.rotation = positionHolderT.rotation;
            decorationT.parent = decorationHolder;
        }
    }

    /// <summary>
    /// The name gives only the column, so themeId must be the same theme passed to
    /// SetupSingleDecoration for this holder.
    /// </summary>
    public void RecycleSingleDecoration(Transform decorationHolder, int themeId)
    {
        int count = decorationHolder.childCount;
        Stack<Transform> stack = new Stack<Transform>(count);

        for (int i = 0; i < count; i++)
        {
            stack.Push(decorationHolder.GetChild(i));
        }

        // Popping from the stack returns children in reverse order; each one is unparented before
        // its recycler takes it back.
        for (int i=0;i<count; i++)
        {
            Transform singleDecorationT = stack.Pop();
            singleDecorationT.parent = null;

            int id = System.Convert.ToInt32(singleDecorationT.name.Replace("(Clone)", string.Empty));
            _singleDecorationRecyclers[themeId, id].freeObject(singleDecorationT.gameObject);
        }
    }


    /// <summary>
    /// Returns the field's array itself, so changes made by callers affect this manager.
    /// </summary>
    public ObjectRecycler[] GetToproofDecorationRecycle()
    {
        return _toproofDecorationRecyclers;
    }
}
