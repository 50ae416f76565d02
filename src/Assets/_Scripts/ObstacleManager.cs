/*
 * Keeps pools of obstacle prefabs, places pooled obstacles on spawn points and returns them to
 * their pools. Initialization loads texture atlases, applies them to prefab materials and fills
 * grids of ObjectRecycler pools indexed by theme row and obstacle id column, plus one flat array
 * for buildings. The Setup methods share one countdown, so single, double and building placements
 * together produce one obstacle every few calls. The id comes from whichever restriction list
 * SetObstaclesRestriction last selected. The Recycle methods detach each child of a holder, read
 * the id back from the child's name and free it into the matching pool; Initialization must run
 * before any other call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class is responsible for obstacle placement behaviour
/// Using the ObjectRecycler class for object pooling the following kind of obstacles:
/// - single pieces (one collider, one mesh)
/// - double pieces (one collider, two meshes)
/// </summary>
public class ObstacleManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recent instance to wake; other code reaches the manager through it.
    /// </summary>
    public static ObstacleManager Instance;
   
    // local data
    private ObjectRecycler[,] _singleObstacleRecyclers;
    /// <summary>
    /// Rag pools with the same theme-by-id layout as the single grid, so a rag piece shares the id
    /// of the obstacle it replaces; handed out by FetchSingleObstacleRag.
    /// </summary>
    private ObjectRecycler[,] _singleObstacleRagRecyclers;
    /// <summary>
    /// Special pools with the same layout, handed out by FetchSingleSpecialObstacle.
    /// </summary>
    private ObjectRecycler[,] _singleObstacleSpecialRecyclers;
    /// <summary>
    /// Double pools, theme row by id column; Initialization fills only rows 1 to 3.
    /// </summary>
    private ObjectRecycler[,] _doubleObstacleRecyclers;
    /// <summary>
    /// Building pools, one per building prefab, picked at random without any restriction list.
    /// </summary>
    private ObjectRecycler[] _buildingObstacleRecyclers;

    /// <summary>
    /// Obstacles placed by the Setup methods; the Recycle methods and RemoveObstacleFromList take
    /// entries out, and ResetToDefault clears it.
    /// </summary>
    private List<GameObject> _obstacleslist;
    /// <summary>
    /// The active list of allowed obstacle ids. It refers to one of the three lists below rather
    /// than a copy, and stays empty until SetObstaclesRestriction picks one.
    /// </summary>
    private List<int> _obstaclesRestriction;
    /// <summary>
    /// Ids allowed for restriction case 6: 0, 1 and 3, so column 2 is never picked.
    /// </summary>
    private List<int> _upObstaclesRestriction;
    /// <summary>
    /// Ids allowed for restriction case 7; same values as the up list.
    /// </summary>
    private List<int> _downObstaclesRestriction;
    /// <summary>
    /// All ids 0 to 3, used for restriction cases 0, 8 and 9.
    /// </summary>
    private List<int> _straightObstaclesRestriction;
    /// <summary>
    /// Value the countdown is reset to after each placement; with 3, one call places and the next
    /// two are skipped.
    /// </summary>
    private int _obstaclesRate;
    /// <summary>
    /// Shared countdown that every Setup call decrements; a placement happens only when it drops to
    /// 0 or below.
    /// </summary>
    private int _obstaclesCounter;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Build the recyclers that store the obstacles
    /// This approach uses prefabs and attach the textures through code
    /// </summary>
    public void Initialization()
    {
        // Number of id columns per theme; it also sets the length of the straight restriction list
        // built at the end.
        int noRestrictions = 4;
        // Rows are theme ids 0 to 3 and columns are obstacle ids; SetupSingleObstacles indexes it
        // as [themeId, id].
        _singleObstacleRecyclers = new ObjectRecycler[4, noRestrictions];

        // The as cast yields null rather than throwing when a loaded bundle asset is not a
        // Texture2D.
        Texture2D envAtlas0 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles01") as Texture2D;
        Texture2D envAtlas1 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles02") as Texture2D;
        Texture2D envAtlas2 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles03") as Texture2D;
        Texture2D envAtlas3 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles04") as Texture2D;
        Texture2D envAtlas4 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles05") as Texture2D;
        Texture2D envAtlas5 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles06") as Texture2D;

        #region ENV1

        // Reused for each prefab in turn; each prefab is textured before it is passed to its
        // recycler.
        GameObject obj;

        // Path segments match the grid: _Obstacles/Single/theme/id goes into [theme, id]. If the
        // path is missing, Resources.Load returns null and the next line throws.
        obj = Resources.Load("_Obstacles/Single/0/0") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleRecyclers[0, 0] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Single/0/1") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleRecyclers[0, 1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Single/0/2") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleRecyclers[0, 2] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Single/0/3") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleRecyclers[0, 3] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Single/1/0") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleRecyclers[1, 0] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Single/1/1") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleRecyclers[1, 1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Single/1/2") as GameObject;
        // This prefab nests a second mesh under its first child: the first child gets envAtlas4
        // and its child at index 1 gets envAtlas0, so the hierarchy must keep that shape.
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas4);
        obj.transform.GetChild(0).GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleRecyclers[1, 2] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Single/1/3") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas4);
        obj.transform.GetChild(0).GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleRecyclers[1, 3] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Single/2/0") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas3);
        _singleObstacleRecyclers[2, 0] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Single/2/1") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas3);
        _singleObstacleRecyclers[2, 1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Single/2/2") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas3);
        _singleObstacleRecyclers[2, 2] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Single/2/3") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas3);
        _singleObstacleRecyclers[2, 3] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Single/3/0") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(0).GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleRecyclers[3, 0] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Single/3/1") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(0).GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas5);
        _singleObstacleRecyclers[3, 1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Single/3/2") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        // Unlike its neighbours, this prefab's second texture goes to index 0 under the first
        // child, not index 1.
        obj.transform.GetChild(0).GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas5);
        _singleObstacleRecyclers[3, 2] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Single/3/3") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(0).GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas5);
        _singleObstacleRecyclers[3, 3] = new ObjectRecycler(obj, 3);

        #endregion

        #region ENV1 - RAG

        // Rag grid, sized like the single grid.
        _singleObstacleRagRecyclers = new ObjectRecycler[4, noRestrictions];

        obj = Resources.Load("_ObstaclesRag/Single/0/0") as GameObject;
        // Every direct child of a rag prefab gets the atlas, however many there are.
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            obj.transform.GetChild(i).renderer.material.SetTexture("_MainTex", envAtlas0);
        }
        _singleObstacleRagRecyclers[0, 0] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_ObstaclesRag/Single/0/1") as GameObject;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            obj.transform.GetChild(i).renderer.material.SetTexture("_MainTex", envAtlas0);
        }
        _singleObstacleRagRecyclers[0, 1] = new ObjectRecycler(obj, 3);

        // Some rag prefabs get no texture here and are built with 1 instead of 3 as the second
        // argument.
        obj = Resources.Load("_ObstaclesRag/Single/0/2") as GameObject;
        _singleObstacleRagRecyclers[0, 2] = new ObjectRecycler(obj, 1);

        obj = Resources.Load("_ObstaclesRag/Single/0/3") as GameObject;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            obj.transform.GetChild(i).renderer.material.SetTexture("_MainTex", envAtlas0);
        }
        _singleObstacleRagRecyclers[0, 3] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_ObstaclesRag/Single/1/0") as GameObject;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            obj.transform.GetChild(i).renderer.material.SetTexture("_MainTex", envAtlas0);
        }
        _singleObstacleRagRecyclers[1, 0] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_ObstaclesRag/Single/1/1") as GameObject;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            obj.transform.GetChild(i).renderer.material.SetTexture("_MainTex", envAtlas0);
        }
        _singleObstacleRagRecyclers[1, 1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_ObstaclesRag/Single/1/2") as GameObject;
        _singleObstacleRagRecyclers[1, 2] = new ObjectRecycler(obj, 1);

        obj = Resources.Load("_ObstaclesRag/Single/1/3") as GameObject;
        _singleObstacleRagRecyclers[1, 3] = new ObjectRecycler(obj, 1);

        obj = Resources.Load("_ObstaclesRag/Single/2/0") as GameObject;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            obj.transform.GetChild(i).renderer.material.SetTexture("_MainTex", envAtlas3);
        }
        _singleObstacleRagRecyclers[2, 0] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_ObstaclesRag/Single/2/1") as GameObject;
        _singleObstacleRagRecyclers[2, 1] = new ObjectRecycler(obj, 1);

        obj = Resources.Load("_ObstaclesRag/Single/2/2") as GameObject;
        _singleObstacleRagRecyclers[2, 2] = new ObjectRecycler(obj, 1);

        obj = Resources.Load("_ObstaclesRag/Single/2/3") as GameObject;
        _singleObstacleRagRecyclers[2, 3] = new ObjectRecycler(obj, 1);
        
        obj = Resources.Load("_ObstaclesRag/Single/3/0") as GameObject;
        _singleObstacleRagRecyclers[3, 0] = new ObjectRecycler(obj, 1);

        obj = Resources.Load("_ObstaclesRag/Single/3/1") as GameObject;
        _singleObstacleRagRecyclers[3, 1] = new ObjectRecycler(obj, 1);
        
        obj = Resources.Load("_ObstaclesRag/Single/3/2") as GameObject;
        _singleObstacleRagRecyclers[3, 2] = new ObjectRecycler(obj, 1);

        obj = Resources.Load("_ObstaclesRag/Single/3/3") as GameObject;
        _singleObstacleRagRecyclers[3, 3] = new ObjectRecycler(obj, 1);

        #endregion

        #region SPECIAL

        // Special pools, again theme by id.
        _singleObstacleSpecialRecyclers = new ObjectRecycler[4, noRestrictions];

        // No texture is set for this entry; the prefab keeps its own materials.
        obj = Resources.Load("_ObstaclesSpecial/Single/0/0") as GameObject;
        _singleObstacleSpecialRecyclers[0, 0] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_ObstaclesSpecial/Single/0/1") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleSpecialRecyclers[0, 1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_ObstaclesSpecial/Single/0/2") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleSpecialRecyclers[0, 2] = new ObjectRecycler(Resources.Load("_ObstaclesSpecial/Single/0/2") as GameObject, 3);

        _singleObstacleSpecialRecyclers[0, 3] = new ObjectRecycler(Resources.Load("_ObstaclesSpecial/Single/0/3") as GameObject, 3);
        
        _singleObstacleSpecialRecyclers[1, 0] = new ObjectRecycler(Resources.Load("_ObstaclesSpecial/Single/1/0") as GameObject, 3);

        obj = Resources.Load("_ObstaclesSpecial/Single/1/1") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleSpecialRecyclers[1, 1] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_ObstaclesSpecial/Single/1/2") as GameObject;
        // Here the mesh sits one level deeper, at child 0 of child 0, and that mesh's child at
        // index 2 takes a different atlas.
        obj.transform.GetChild(0).GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(0).GetChild(0).GetChild(2).renderer.material.SetTexture("_MainTex", envAtlas4);
        _singleObstacleSpecialRecyclers[1, 2] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_ObstaclesSpecial/Single/1/3") as GameObject;
        obj.transform.GetChild(0).GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas4);
        obj.transform.GetChild(0).GetChild(0).GetChild(2).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleSpecialRecyclers[1, 3] = new ObjectRecycler(obj, 3);

        // Built directly from the loaded prefab with no texture change.
        _singleObstacleSpecialRecyclers[2, 0] = new ObjectRecycler(Resources.Load("_ObstaclesSpecial/Single/2/0") as GameObject, 3);

        obj = Resources.Load("_ObstaclesSpecial/Single/2/1") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas3);
        _singleObstacleSpecialRecyclers[2, 1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_ObstaclesSpecial/Single/2/2") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas3);
        _singleObstacleSpecialRecyclers[2, 2] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_ObstaclesSpecial/Single/2/3") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas3);
        _singleObstacleSpecialRecyclers[2, 3] = new ObjectRecycler(obj, 3);

        // Theme 3 special prefabs texture child 0 and its child at index 2.
        obj = Resources.Load("_ObstaclesSpecial/Single/3/0") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(0).GetChild(2).renderer.material.SetTexture("_MainTex", envAtlas0);
        _singleObstacleSpecialRecyclers[3, 0] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_ObstaclesSpecial/Single/3/1") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(0).GetChild(2).renderer.material.SetTexture("_MainTex", envAtlas5);
        _singleObstacleSpecialRecyclers[3, 1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_ObstaclesSpecial/Single/3/2") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(0).GetChild(2).renderer.material.SetTexture("_MainTex", envAtlas5);
        _singleObstacleSpecialRecyclers[3, 2] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_ObstaclesSpecial/Single/3/3") as GameObject;
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(0).GetChild(2).renderer.material.SetTexture("_MainTex", envAtlas5);
        _singleObstacleSpecialRecyclers[3, 3] = new ObjectRecycler(obj, 3);
        
        #endregion

        #region DOUBLE

        // Only rows 1 to 3 are filled below and row 0 stays null, so double obstacles exist only
        // for theme ids 1 to 3.
        _doubleObstacleRecyclers = new ObjectRecycler[4, noRestrictions];
        
        // ENV1
        obj = Resources.Load("_Obstacles/Double/1/0") as GameObject;
        // Double prefabs carry their textured mesh at child index 1; child 0 is left as it is.
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        _doubleObstacleRecyclers[1, 0] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Double/1/1") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        _doubleObstacleRecyclers[1, 1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Double/1/2") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(1).GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas4);
        _doubleObstacleRecyclers[1, 2] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Double/1/3") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(1).GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas4);
        _doubleObstacleRecyclers[1, 3] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Double/2/0") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas3);
        _doubleObstacleRecyclers[2, 0] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Double/2/1") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas3);
        _doubleObstacleRecyclers[2, 1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Double/2/2") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas3);
        _doubleObstacleRecyclers[2, 2] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Double/2/3") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas3);
        _doubleObstacleRecyclers[2, 3] = new ObjectRecycler(obj, 3);

        // ENV2
        obj = Resources.Load("_Obstacles/Double/3/0") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        _doubleObstacleRecyclers[3, 0] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Double/3/1") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(1).GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas5);
        _doubleObstacleRecyclers[3, 1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Double/3/2") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(1).GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas5);
        _doubleObstacleRecyclers[3, 2] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Double/3/3") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        obj.transform.GetChild(1).GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas5);
        _doubleObstacleRecyclers[3, 3] = new ObjectRecycler(obj, 3);

        #endregion

        #region BUILDINGS

        // Six building prefabs; the Length of this array bounds the random pick in
        // SetupBuildingObstacles.
        _buildingObstacleRecyclers = new ObjectRecycler[6];
        
        obj = Resources.Load("_Obstacles/Building/0") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        _buildingObstacleRecyclers[0] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Building/1") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        _buildingObstacleRecyclers[1] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Building/2") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        _buildingObstacleRecyclers[2] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Building/3") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        _buildingObstacleRecyclers[3] = new ObjectRecycler(obj, 3);
        
        obj = Resources.Load("_Obstacles/Building/4") as GameObject;
        obj.transform.GetChild(1).renderer.material.SetTexture("_MainTex", envAtlas0);
        _buildingObstacleRecyclers[4] = new ObjectRecycler(obj, 3);

        obj = Resources.Load("_Obstacles/Building/5") as GameObject;
        // The last building is textured at child 0 with envAtlas2, unlike the other five.
        obj.transform.GetChild(0).renderer.material.SetTexture("_MainTex", envAtlas2);
        _buildingObstacleRecyclers[5] = new ObjectRecycler(obj, 3);

        #endregion

        // The tracking list starts empty. The restriction list also starts empty and must be
        // replaced by SetObstaclesRestriction before the first placement.
        _obstacleslist = new List<GameObject>();
        _obstaclesRestriction = new List<int>();

        _straightObstaclesRestriction = new List<int>();
        // Gives 0, 1, 2 and 3 when noRestrictions is 4.
        for (int i = 0; i < noRestrictions; i++)
        {
            _straightObstaclesRestriction.Add(i);
        }

        _upObstaclesRestriction = new List<int>();
        _upObstaclesRestriction.Add(0);
        _upObstaclesRestriction.Add(1);
        _upObstaclesRestriction.Add(3);

        _downObstaclesRestriction = new List<int>();
        _downObstaclesRestriction.Add(0);
        _downObstaclesRestriction.Add(1);
        _downObstaclesRestriction.Add(3);

        // Integer Random.Range excludes its upper bound, so the counter starts at 3: the first two
        // Setup calls skip and the third places.
        _obstaclesRate = 3;
        _obstaclesCounter = Random.Range(3, 4);
    }
    
    // Single pieces - methods used to handle the one collider one mesh obstacles

    /// <summary>
    ///  Returns a transform from the recyclers and places it in the right position and rotation
    /// </summary>
    /// <param name="obstacleCol"> Holder for the obstacles transforms</param>
    /// <param name="obstaclesHolder"> Specific holder for obstacles</param>
    public void SetupSingleObstacles(Transform obstacleCol, Transform obstaclesHolder, int themeId)
    {
        // overall counter for restricting the number of obstacles
        _obstaclesCounter--;
        // Worked example with rate 3: the counter goes 3 to 2 to 1 on skipped calls, then reaches
        // 0 on the third call, which places an obstacle and resets it to 3. Single, double and
        // building setups all share this counter.
        if (_obstaclesCounter > 0)
        {
            return;
        }
        
        // obstacle Id random - setting restrictions if road rises or lowers
        int randomObstacle = Random.Range(0, _obstaclesRestriction.Count);
        // The random value is an index into the restriction list and is then replaced by the id
        // stored there; for the up list {0, 1, 3}, index 2 gives id 3. With an empty list this
        // lookup throws, so SetObstaclesRestriction must have run first.
        randomObstacle = _obstaclesRestriction[randomObstacle];

        // randomly get a position
        int randomPosition = Random.Range(0, obstacleCol.childCount);
       
        // get new obstacle and set its transform
        GameObject obstacleObj = _singleObstacleRecyclers[themeId, randomObstacle].NEXT_FREE;
        // The obstacle takes the world position and rotation of the randomly chosen child of
        // obstacleCol; an obstacleCol with no children makes GetChild fail.
        Transform obstacleTrans = obstacleObj.transform;
        obstacleTrans.position = new Vector3(obstacleCol.GetChild(randomPosition).position.x, obstacleCol.GetChild(randomPosition).position.y, obstacleCol.GetChild(randomPosition).position.z);
        obstacleTrans.rotation = obstacleCol.GetChild(randomPosition).rotation;
        // The parent is set after the world pose, and reparenting keeps the world pose, so the
        // obstacle stays on the spawn point; being under obstaclesHolder is what lets
        // RecycleSingleObstacles find it later.
        obstacleTrans.parent = obstaclesHolder;

        // reset the counter for restricting the number of obstacles
        _obstaclesCounter = _obstaclesRate;

        // Tracked only after a real placement; skipped calls add nothing.
        _obstacleslist.Add(obstacleObj);
    }

    /// <summary>
    /// Swaps a placed single obstacle for a rag piece. The id comes from the obstacle's name and
    /// the theme from SinglePieceManager's current theme. The rag takes the same pose under
    /// _ObstaclesRagHolder in the obstacle's root and is not added to the tracking list.
    /// </summary>
    public void FetchSingleObstacleRag(Transform trans)
    {
        // A name like 2(Clone) becomes 2; any other text left in the name makes Convert.ToInt32
        // throw FormatException.
        int id = System.Convert.ToInt32(trans.name.Replace("(Clone)", string.Empty));

        GameObject clone = _singleObstacleRagRecyclers[SinglePieceManager.Instance.SINGLE_THEME.THEME_ID, id].NEXT_FREE;
        Transform cloneTrans = clone.transform;
        cloneTrans.position = trans.position;
        cloneTrans.rotation = trans.rotation;
        // Looked up by name under the topmost ancestor; if no such child exists, Find returns null
        // and the rag is left at the scene root.
        Transform cloneParent = trans.root.Find("_ObstaclesRagHolder");
        cloneTrans.parent = cloneParent;

        // Only an original with a Rigidbody is pushed: force 100000 and radius 20, from an origin
        // 100 units above its position and 100 units further along z.
        if (trans.rigidbody)
        {
            trans.rigidbody.AddExplosionForce(100000, new Vector3(trans.position.x, trans.position.y + 100, trans.position.z + 100), 20); 
        }
    }

    /// <summary>
    /// Same swap as FetchSingleObstacleRag, but drawn from the special pools and placed under
    /// _ObstaclesSpecialHolder. The original is not pushed; its first child is deactivated instead,
    /// and the clone is returned to the caller.
    /// </summary>
    public GameObject FetchSingleSpecialObstacle(Transform trans)
    {
        int id = System.Convert.ToInt32(trans.name.Replace("(Clone)", string.Empty));

        GameObject clone = _singleObstacleSpecialRecyclers[SinglePieceManager.Instance.SINGLE_THEME.THEME_ID, id].NEXT_FREE;
        Transform cloneTrans = clone.transform;
        cloneTrans.position = trans.position;
        cloneTrans.rotation = trans.rotation;
        Transform cloneParent = trans.root.Find("_ObstaclesSpecialHolder");
        cloneTrans.parent = cloneParent;

        // Deactivates child 0 of the original together with its descendants; the original's own
        // GameObject stays active.
        trans.GetChild(0).gameObject.SetActiveRecursively(false);

        return clone;
    }

    /// <summary>
    /// Recycle single pieces, passes itself the holder and calls the generic method
    /// </summary>
    /// <param name="obstaclesHolder"></param>
    /// <param name="themeId"></param>
    public void RecycleSingleObstacles(Transform obstaclesHolder, int themeId)
    {
        // themeId must match the theme the pieces were taken from, because it selects the row they
        // are freed into.
        RecycleObstacle(obstaclesHolder, this._singleObstacleRecyclers, themeId);
    }

    public void RecycleSingleObstacleRag(Transform obstacleRagHolder, int themeId)
    {
        // Rag pieces are taken with SinglePieceManager's current theme, so the same theme has to
        // be passed here for them to return to the right pool.
        RecycleObstacle(obstacleRagHolder, this._singleObstacleRagRecyclers, themeId);
    }

    public void RecycleSingleSpecialObstacle(Transform obstacleSpecialHolder, int themeId)
    {
        // Special pieces are freed into the special grid by the id in their names.
        RecycleObstacle(obstacleSpecialHolder, this._singleObstacleSpecialRecyclers, themeId);
    }

    // Double pieces - methods used to handle the one collider two meshes obstacles

    /// <summary>
    ///  Returns a transform from the recyclers and places it in the right position and rotation
    /// </summary>
    /// <param name="obstacleCol"> Holder for the obstacles transforms</param>
    /// <param name="obstaclesHolder"> Specific holder for obstacles</param>
    public void SetupDoubleObstacles(Transform obstacleCol, Transform obstaclesHolder, int themeId)
    {
        // overall counter for restricting the number of obstacles
        _obstaclesCounter--;
        // Uses the same countdown as the single and building setups, so a double placement also
        // delays the others.
        if (_obstaclesCounter > 0)
        {
            return;
        }

        // obstacle Id random - setting restrictions if road rises or lowers
        int randomObstacle = Random.Range(0, _obstaclesRestriction.Count);
        randomObstacle = _obstaclesRestriction[randomObstacle];

        // randomly get a position
        int randomPosition = Random.Range(0, obstacleCol.childCount);
       
        // get new obstacle and set its transform
        GameObject obstacleObj = _doubleObstacleRecyclers[themeId, randomObstacle].NEXT_FREE;
        // themeId selects the row of the double grid; only rows 1 to 3 hold pools.
        Transform obstacleTrans = obstacleObj.transform;
        obstacleTrans.position = new Vector3(obstacleCol.GetChild(randomPosition).position.x, obstacleCol.GetChild(randomPosition).position.y, obstacleCol.GetChild(randomPosition).position.z);
        obstacleTrans.rotation = obstacleCol.GetChild(randomPosition).rotation;
        obstacleTrans.parent = obstaclesHolder;

        // reset the counter for restricting the number of obstacles
        _obstaclesCounter = _obstaclesRate;

        _obstacleslist.Add(obstacleObj);
    }

    /// <summary>
    /// Recycle double pieces, passes itself the holder and calls the generic method
    /// </summary>
    /// <param name="obstaclesHolder"></param>
    /// <param name="themeId"></param>
    public void RecycleDoubleObstacles(Transform obstaclesHolder, int themeId)
    {
        // Double pieces return into the row of the double grid given by themeId.
        RecycleObstacle(obstaclesHolder, this._doubleObstacleRecyclers, themeId);
    }

    // Buildings - methods used to handle buildings near the road that are used for decoration
    
    /// <summary>
    /// Returns a transform from the recyclers and places it in the right position and rotation
    /// </summary>
    /// <param name="obstacleCol">Holder for the obstacles transforms</param>
    /// <param name="obstaclesHolder">Specific holder for obstacles</param>
    public void SetupBuildingObstacles(Transform obstacleCol, Transform obstaclesHolder)
    {
        // overall counter for restricting the number of obstacles
        _obstaclesCounter--;
        // Buildings also consume and reset the shared countdown.
        if (_obstaclesCounter > 0)
        {
            return;
        }

        // obstacle Id random
        int randomObstacle = Random.Range(0, this._buildingObstacleRecyclers.Length);

        // randomly get a position
        int randomPosition = Random.Range(0, obstacleCol.childCount);
       
        // get new obstacle and set its transform
        GameObject obstacleObj = _buildingObstacleRecyclers[randomObstacle].NEXT_FREE;
        // Any of the six buildings may be picked; no restriction list applies.
        Transform obstacleTrans = obstacleObj.transform;
        obstacleTrans.position = new Vector3(obstacleCol.GetChild(randomPosition).position.x, obstacleCol.GetChild(randomPosition).position.y, obstacleCol.GetChild(randomPosition).position.z);
        obstacleTrans.rotation = obstacleCol.GetChild(randomPosition).rotation;
        obstacleTrans.parent = obstaclesHolder;

        // reset the counter for restricting the number of obstacles
        _obstaclesCounter = _obstaclesRate;

        _obstacleslist.Add(obstacleObj);
    }

    /// <summary>
    /// Recycle building pieces, passes itself the holder and calls the generic method
    /// </summary>
    /// <param name="obstaclesHolder"></param>
    public void RecycleBuildingObstacles(Transform obstaclesHolder)
    {
        // Buildings have no theme row, so the one dimensional overload is used.
        RecycleObstacle(obstaclesHolder, this._buildingObstacleRecyclers);
    }

    // Two recycle methods, each for different data structures, obstacleHolder children are placed in a 
    // temporary stack, which is then used to free the actual children objects.

    // Generic for one dimensional arrays
    public void RecycleObstacle(Transform holder, ObjectRecycler[] recycler)
    {
        // Children are counted and copied first because setting a child's parent to null removes
        // it from holder. With three children, detaching index 0 moves the old index 1 to index 0,
        // so a loop over GetChild(i) would skip it.
        int holderChildrenCount = holder.childCount;
        Stack<Transform> holderChildren = new Stack<Transform>(holderChildrenCount);

        // copy the children so we dont modify the actual holder while iterating
        for (int i = 0; i < holderChildrenCount; i++)
        {
            holderChildren.Push(holder.GetChild(i));
        }

        for (int i = 0; i < holderChildrenCount; i++)
        {
            // top of the stack, initialy the last child
            Transform trans = holderChildren.Pop();

            // delete link from hierarchy
            trans.parent = null;

            // pass pieceId to method so we know to which recycler to add it back
            int id = System.Convert.ToInt32(trans.name.Replace("(Clone)", string.Empty));
            
            // Any ResetObject method on the object's components runs before the object goes back
            // to its pool; objects without one raise no error.
            trans.SendMessage("ResetObject", SendMessageOptions.DontRequireReceiver);

            // The id read from the name picks the pool. A name that is not a valid index for this
            // array throws, stopping the loop and leaving the rest of the children under the
            // holder.
            recycler[id].freeObject(trans.gameObject);

            // Nothing happens for objects that were never tracked, such as rag and special pieces.
            _obstacleslist.Remove(trans.gameObject);
        }
    }

    // Generic for two dimensional arrays
    public void RecycleObstacle(Transform holder, ObjectRecycler[,] recycler, int themeId)
    {
        // Same copy-then-detach pass as the one dimensional overload, but pieces are freed into
        // [themeId, id].
        int holderChildrenCount = holder.childCount;
        Stack<Transform> holderChildren = new Stack<Transform>(holderChildrenCount);

        // copy the children so we dont modify the actual holder while iterating
        for (int i = 0; i < holderChildrenCount; i++)
        {
            holderChildren.Push(holder.GetChild(i));
        }

        for (int i = 0; i < holderChildrenCount; i++)
        {
            // top of the stack, initialy the last child
            Transform trans = holderChildren.Pop();

            // delete link from hierarchy
            trans.parent = null;

            // pass pieceId to method so we know to which recycler to add it back
            int id = System.Convert.ToInt32(trans.name.Replace("(Clone)", string.Empty));
            
            trans.SendMessage("ResetObject", SendMessageOptions.DontRequireReceiver);

            // id selects the column within the themeId row; an id of 4 or more, or a null pool
            // entry, fails here.
            recycler[themeId, id].freeObject(trans.gameObject);

            _obstacleslist.Remove(trans.gameObject);
        }
    }

    /// <summary>
    /// Chooses which id list the next Setup calls draw from: 0, 8 and 9 allow all four ids, 6
    /// selects the up list and 7 the down list. Any other id keeps the previous choice. The field
    /// then refers to the chosen list itself.
    /// </summary>
    public void SetObstaclesRestriction(int id)
    {
        // chosing the right resctriction if road rises or lowers
        switch (id)
        {
            case 0:
            case 8:
            case 9:
                _obstaclesRestriction = _straightObstaclesRestriction;
                break;
            case 6:
                _obstaclesRestriction = _upObstaclesRestriction;
                break;
            case 7:
                _obstaclesRestriction = _downObstaclesRestriction;
                break;
        }
    }

    /// <summary>
    /// A value of 1 or less means the next Setup call will place an obstacle, since the counter is
    /// decremented before it is checked.
    /// </summary>
    public int GetObstacleCounter()
    {
        return _obstaclesCounter;
    }

    /// <summary>
    /// Returns the live list, so changes made by the caller change the manager's own tracking.
    /// </summary>
    public List<GameObject> GetObstaclesList()
    {
        return _obstacleslist;
    }

    /// <summary>
    /// Only the first matching entry is removed; an object not in the list is ignored.
    /// </summary>
    public void RemoveObstacleFromList(GameObject obstacle)
    {
        _obstacleslist.Remove(obstacle);
    }
    /// <summary>
    /// Positive values put off the next placement by that many Setup calls; a negative value brings
    /// it forward.
    /// </summary>
    public void IncrementObstacleCounter(int val)
    {
        _obstaclesCounter += val;
    }

    /// <summary>
    /// Forgets tracked obstacles without returning them to their pools; pools, restriction lists
    /// and the current restriction stay as they are. The counter is 3 again, so placement resumes
    /// on the third Setup call.
    /// </summary>
    public void ResetToDefault()
    {
        _obstacleslist.Clear();
        _obstaclesRate = 3;
        _obstaclesCounter = Random.Range(3, 4);
    }
}
