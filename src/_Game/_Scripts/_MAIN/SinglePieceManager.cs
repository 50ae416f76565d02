/*
 * Builds and maintains a single-lane track out of pooled stage pieces, each carrying a
 * StagePieceInfo that links to its previous and next piece. Initialization textures the piece
 * prefabs and stores one recycler per theme and piece type, and StartupPieces lays the opening run
 * of straights. After that, NextPiece decides the next piece type from a queue, a random draw or
 * forced straights, and FetchNextPiece places and links that many pieces ahead of _lastSPI, the
 * newest piece, which nearly every method reads or replaces. The Free methods walk the PRE_PIECE
 * and POST_PIECE links and return pieces to their pools through FreeMe, while connector doors,
 * theme changes and a lock flag let other managers take over the track and hand it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SinglePieceManager : MonoBehaviour
{
    /// <summary>
    /// Becomes true the first time NextPiece runs, after testPieceStack exists, so the Count check
    /// on that stack later in NextPiece never sees null.
    /// </summary>
    private bool isPreDetermind;
    /// <summary>
    /// When it holds values, its top value replaces whatever NextPiece chose by every other rule,
    /// because it is popped last, just before the switch.
    /// </summary>
    private Stack<int> testPieceStack;
    /// <summary>
    /// Null until the first-ever play, when StartupPieces fills it with five 8s; NextPiece pops one
    /// per call after the connector logic, which is why that check also tests for null.
    /// </summary>
    private Stack<int> StartupPieceStack;
    /// <summary>
    /// Set only together with StartupPieceStack; the next connector door NextPiece fetches is then
    /// forced to BuildingConnetion, and the flag is cleared so this happens once.
    /// </summary>
    private bool _firstPlayTime;

    /// <summary>
    /// Creates the empty test stack on first use; NextPiece calls this itself, so callers never
    /// need to.
    /// </summary>
    private void PredetermindStack()
    {
		testPieceStack = new Stack<int> ();

		isPreDetermind = true;
    }

    /// <summary>
    /// While true, NextPiece returns at once without consuming any queue or counter; turns and
    /// connector doors set it, and the connect, replace and reset methods clear it.
    /// </summary>
    private bool _isNextPieceLock;
    /// <summary>
    /// Backs IS_MONITORING_WINDOW, which NextPiece sets when a run of type 8 or 9 begins and which
    /// NextPieceNewDirection and ResetToDefault clear.
    /// </summary>
    private bool _isItReversingPiece;

    /// <summary>
    /// Public so other code can release the lock after a turn; inside this class only
    /// ConnectSingleToDouble, ConnectSingleToBuilding, ReplacePreAndFirstWithSingle and
    /// ResetToDefault clear it.
    /// </summary>
    public bool IS_NEXT_PIECE_LOCKED
    {
        get { return _isNextPieceLock; }
        set { _isNextPieceLock = value;}
    }
    /// <summary>
    /// Raised when the first piece of an 8 or 9 run is placed.
    /// </summary>
    public bool IS_MONITORING_WINDOW
    {
        get { return _isItReversingPiece; }
        set { _isItReversingPiece = value; }
    }

    /// <summary>
    /// Backs IS_REVERSE_MONITORING_WINDOW; this class only clears it, and clearing it in
    /// NextPieceNewDirection also turns off the outside camera and recycles the cities.
    /// </summary>
    private bool _isItReversingPiece2;

    /// <summary>
    /// When NextPieceNewDirection finds this true, it resets it and does the extra camera and city
    /// cleanup.
    /// </summary>
    public bool IS_REVERSE_MONITORING_WINDOW
    {
        get { return _isItReversingPiece2; }
        set { _isItReversingPiece2 = value; }
    }

    //SINGLETON
    public static SinglePieceManager Instance;

    /// <summary>
    /// Marks the oldest piece that is kept: FreeMyPrePre, ChangeTheme and OffSetPrePiece move it
    /// onto that piece, and ResetToDefault parks it at z = -1000.
    /// </summary>
    public Transform BackOutOfRangeTransform;

    //Variables
    //Private
    private float _pieceLength = 19.84f;
    /// <summary>
    /// Current theme, assigned from _themes; THEME_ID picks the recycler row for every new piece
    /// and TOTAL_NUMBER is the exclusive upper bound for random piece types.
    /// </summary>
    public StageTheme SINGLE_THEME;//#stage
    /// <summary>
    /// Every piece currently taken from the pools, in the order taken; FreeMe removes entries,
    /// ResetToDefault drains it, and FreeMyPrePre only fetches a demon when it holds more than five
    /// pieces.
    /// </summary>
    private List<GameObject> _singlePieceList;

    /// <summary>
    /// Piece types queued ahead of random choice: runs of 6, 7, 8 and 9 push copies of themselves
    /// and the end of an 8 or 9 run pushes straights; it is cleared whenever the track is cut or
    /// rebuilt.
    /// </summary>
    private Stack<int> _preDefinedPieceStack;

    /// <summary>
    /// Counts NextPiece calls in themes other than 0; when it reaches 0 and the last piece is
    /// straight, a connector door is fetched instead of new pieces, and the counter restarts at 7
    /// to 9.
    /// </summary>
    private int _connectorCounter;
    /// <summary>
    /// Set after a door, theme change or replacement so that the next straight, or the first piece
    /// of an 8 or 9 run, placed without X offset starts 5 piece lengths ahead instead of 1; it is
    /// cleared once used.
    /// </summary>
    private bool _extraOffsetAfterDoor;
    /// <summary>
    /// NextPieceNewDirection places a change-theme door when this is 0 and decrements it on every
    /// call; once below 0 it only returns to 0 or 1 in ChangeTheme or ResetToDefault. Starting at
    /// 1, the second new direction gets the door.
    /// </summary>
    private int _changeThemeCounter = 1;//Set this to 2 to see Changetheme again

    /// <summary>
    /// Each Awake overwrites Instance, so with more than one instance the last to wake is the one
    /// the rest of the code reaches.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Indexed [THEME_ID, piece type]. Rows 0 and 3 fill columns 0 to 7 and rows 1 and 2 fill 0 to
    /// 9, which matches each theme's TOTAL_NUMBER; FreeMe returns pieces using RECYCLE_ID as the
    /// row.
    /// </summary>
    private ObjectRecycler[,] _stageRecyclers;
    /// <summary>
    /// The newest piece in the chain. New pieces are positioned from its transform, its PIECE_ID is
    /// the previous type in NextPiece, and it is null after ResetToDefault until StartupPieces runs
    /// again.
    /// </summary>
    private StagePieceInfo _lastSPI;

    /// <summary>
    /// Four entries whose THEME_ID equals their array index, which RandomTheme relies on when it
    /// turns an id back into an index.
    /// </summary>
    private StageTheme[] _themes;

    /// <summary>
    /// Tint for the trigger objects shown by StartDebuggingMonitoring.
    /// </summary>
    private Color _color02;

    //Initialization
    public void Initialization()
    {
        // HexToRGB turns the packed RGB integer into a Color for the debug tint.
        _color02 = GameplayManager.Instance.HexToRGB(0x3F82A8);

        //Stage
        _stageRecyclers = new ObjectRecycler[4, 10];//#stage

        //Theme - Wasteland
        GameObject pieceWasteland00Type00 = Resources.Load("_Stages/Single/0/0") as GameObject;
        ((pieceWasteland00Type00.transform.FindChild("polySurface16")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // Each piece type follows this pattern: load the prefab by theme/type path, set the main
        // texture on named child meshes, then wrap it in a recycler. Column 0, the straight that
        // StartupPieces and FetchSpecialNextPiece take from, is built with 10 while every other
        // column gets 1.
        _stageRecyclers[0, 0] = new ObjectRecycler(pieceWasteland00Type00, 10);


        // A missing child name or index makes FindChild or GetChild return nothing, and the
        // chained .renderer access then throws, so these lookups must match the prefab hierarchy
        // exactly.
        GameObject pieceWasteland00Type01 = Resources.Load("_Stages/Single/0/1") as GameObject;

        ((pieceWasteland00Type01.transform.FindChild("polySurface567")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // Types 1 and 2 are the turn pieces; NextPiece rotates them ±90° and locks further
        // placement after them.
        _stageRecyclers[0, 1] = new ObjectRecycler(pieceWasteland00Type01, 1);


        GameObject pieceWasteland00Type02 = Resources.Load("_Stages/Single/0/2") as GameObject;

        ((pieceWasteland00Type02.transform.FindChild("polySurface568")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // Textures come from the asset bundle held by GhulResourcesManager, so that bundle has to
        // be loaded before Initialization runs.
        _stageRecyclers[0, 2] = new ObjectRecycler(pieceWasteland00Type02, 1);


        // Type 3 has nested straight segments under children 0 and 1 and doors under children 7
        // and 8, each door with Part1 and Part2 meshes.
        GameObject pieceWasteland00Type03 = Resources.Load("_Stages/Single/0/3") as GameObject;

        //bottom
        ((pieceWasteland00Type03.transform.FindChild("polySurface514")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        //up
        ((pieceWasteland00Type03.transform.GetChild(0).FindChild("polySurface16")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        //middle
        ((pieceWasteland00Type03.transform.GetChild(1).FindChild("polySurface16")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        ((pieceWasteland00Type03.transform.GetChild(7).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceWasteland00Type03.transform.GetChild(7).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceWasteland00Type03.transform.GetChild(7).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);

        ((pieceWasteland00Type03.transform.GetChild(8).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceWasteland00Type03.transform.GetChild(8).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceWasteland00Type03.transform.GetChild(8).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);

        // The door meshes of this theme use Door3, while the floor meshes use the shared base
        // texture.
        _stageRecyclers[0, 3] = new ObjectRecycler(pieceWasteland00Type03, 1);


        // Types 4 and 5 keep their door under child 6 here, so their index layout differs from
        // type 3 and each needs its own lookups.
        GameObject pieceWasteland00Type04 = Resources.Load("_Stages/Single/0/4") as GameObject;

        ((pieceWasteland00Type04.transform.FindChild("polySurface535")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        ((pieceWasteland00Type04.transform.GetChild(0).FindChild("polySurface16")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        ((pieceWasteland00Type04.transform.GetChild(6).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceWasteland00Type04.transform.GetChild(6).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceWasteland00Type04.transform.GetChild(6).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);

        // Every type-4 piece placed later gets this textured prefab as the recycler's template.
        _stageRecyclers[0, 4] = new ObjectRecycler(pieceWasteland00Type04, 1);


        GameObject pieceWasteland00Type05 = Resources.Load("_Stages/Single/0/5") as GameObject;

        ((pieceWasteland00Type05.transform.FindChild("polySurface536")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        ((pieceWasteland00Type05.transform.GetChild(0).FindChild("polySurface16")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        ((pieceWasteland00Type05.transform.GetChild(6).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceWasteland00Type05.transform.GetChild(6).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceWasteland00Type05.transform.GetChild(6).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);

        // Types 3, 4 and 5 are the ones NextPiece treats as a group when it decides how far ahead
        // the next piece starts.
        _stageRecyclers[0, 5] = new ObjectRecycler(pieceWasteland00Type05, 1);


        GameObject pieceWasteland00Type06 = Resources.Load("_Stages/Single/0/6") as GameObject;

        ((pieceWasteland00Type06.transform.FindChild("polySurface59")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // Types 6 and 7 are the rising and falling pieces NextPiece raises or lowers by yOffset.
        _stageRecyclers[0, 6] = new ObjectRecycler(pieceWasteland00Type06, 1);


        GameObject pieceWasteland00Type07 = Resources.Load("_Stages/Single/0/7") as GameObject;
        ((pieceWasteland00Type07.transform.FindChild("polySurface59")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // Theme 0 stops at type 7, matching its TOTAL_NUMBER of 8, so columns 8 and 9 of this row
        // stay empty.
        _stageRecyclers[0, 7] = new ObjectRecycler(pieceWasteland00Type07, 1);

        //Theme - Marsh
        GameObject pieceMarsh00Type00 = Resources.Load("_Stages/Single/1/0") as GameObject;
        ((pieceMarsh00Type00.transform.FindChild("polySurface255")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // The marsh theme loads all ten types; types 8 and 9 start the runs that raise
        // IS_MONITORING_WINDOW.
        _stageRecyclers[1, 0] = new ObjectRecycler(pieceMarsh00Type00, 10);


        GameObject pieceMarsh00Type01 = Resources.Load("_Stages/Single/1/1") as GameObject;

        ((pieceMarsh00Type01.transform.FindChild("polySurface420")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // The marsh turn pieces differ only in the mesh that gets the shared base texture.
        _stageRecyclers[1, 1] = new ObjectRecycler(pieceMarsh00Type01, 1);


        GameObject pieceMarsh00Type02 = Resources.Load("_Stages/Single/1/2") as GameObject;


        ((pieceMarsh00Type02.transform.FindChild("polySurface421")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // One pooled copy is made up front, as with the other non-straight types.
        _stageRecyclers[1, 2] = new ObjectRecycler(pieceMarsh00Type02, 1);


        // The marsh type 3 doors are under children 6 and 7 and have an extra pCube7 mesh that
        // also gets Door2.
        GameObject pieceMarsh00Type03 = Resources.Load("_Stages/Single/1/3") as GameObject;

        //bottom
        ((pieceMarsh00Type03.transform.FindChild("polySurface402")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        ((pieceMarsh00Type03.transform.GetChild(0).FindChild("polySurface255")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        //middle
        ((pieceMarsh00Type03.transform.GetChild(1).FindChild("polySurface255")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        ((pieceMarsh00Type03.transform.GetChild(6).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type03.transform.GetChild(6).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type03.transform.GetChild(6).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type03.transform.GetChild(6).FindChild("E-Door").FindChild("pCube7")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);

        ((pieceMarsh00Type03.transform.GetChild(7).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type03.transform.GetChild(7).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type03.transform.GetChild(7).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type03.transform.GetChild(7).FindChild("E-Door").FindChild("pCube7")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);

        // Door2 is the marsh door texture; the floor meshes use the same base texture as the
        // wasteland pieces.
        _stageRecyclers[1, 3] = new ObjectRecycler(pieceMarsh00Type03, 1);


        GameObject pieceMarsh00Type04 = Resources.Load("_Stages/Single/1/4") as GameObject;


        ((pieceMarsh00Type04.transform.FindChild("polySurface404")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        ((pieceMarsh00Type04.transform.GetChild(0).FindChild("polySurface255")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        ((pieceMarsh00Type04.transform.GetChild(4).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type04.transform.GetChild(4).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type04.transform.GetChild(4).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type04.transform.GetChild(4).FindChild("E-Door").FindChild("pCube7")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);

        // Marsh types 4 and 5 keep their door under child 4.
        _stageRecyclers[1, 4] = new ObjectRecycler(pieceMarsh00Type04, 1);


        GameObject pieceMarsh00Type05 = Resources.Load("_Stages/Single/1/5") as GameObject;

        ((pieceMarsh00Type05.transform.FindChild("polySurface405")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        ((pieceMarsh00Type05.transform.GetChild(0).FindChild("polySurface255")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        ((pieceMarsh00Type05.transform.GetChild(4).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type05.transform.GetChild(4).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type05.transform.GetChild(4).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
        ((pieceMarsh00Type05.transform.GetChild(4).FindChild("E-Door").FindChild("pCube7")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);

        // Same door layout as type 4 with a different base mesh name.
        _stageRecyclers[1, 5] = new ObjectRecycler(pieceMarsh00Type05, 1);

        GameObject pieceMarsh00Type06 = Resources.Load("_Stages/Single/1/6") as GameObject;

        ((pieceMarsh00Type06.transform.FindChild("polySurface256")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // Rising piece for this theme.
        _stageRecyclers[1, 6] = new ObjectRecycler(pieceMarsh00Type06, 1);


        GameObject pieceMarsh00Type07 = Resources.Load("_Stages/Single/1/7") as GameObject;
        ((pieceMarsh00Type07.transform.FindChild("polySurface256")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // Falling piece for this theme.
        _stageRecyclers[1, 7] = new ObjectRecycler(pieceMarsh00Type07, 1);


        GameObject pieceMarsh00Type08 = Resources.Load("_Stages/Single/1/8") as GameObject;
        ((pieceMarsh00Type08.transform.FindChild("polySurface295")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // Type 8; NextPiece queues 10 to 19 more of these when a run of it starts.
        _stageRecyclers[1, 8] = new ObjectRecycler(pieceMarsh00Type08, 1);


        GameObject pieceMarsh00Type09 = Resources.Load("_Stages/Single/1/9") as GameObject;
        ((pieceMarsh00Type09.transform.FindChild("polySurface296")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D);

        // Type 9, the counterpart of type 8; after a 9 run ends, only a drawn type 2 avoids the
        // forced straight filler.
        _stageRecyclers[1, 9] = new ObjectRecycler(pieceMarsh00Type09, 1);

        //Theme - Tundra
        GameObject pieceTundra00Type00 = Resources.Load("_Stages/Single/2/0") as GameObject;
        ((pieceTundra00Type00.transform.FindChild("polySurface677")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        // The recycler gets a second Resources.Load of the same path instead of the variable that
        // was just textured.
        _stageRecyclers[2, 0] = new ObjectRecycler(Resources.Load("_Stages/Single/2/0") as GameObject, 10);


        GameObject pieceTundra00Type01 = Resources.Load("_Stages/Single/2/1") as GameObject;


        ((pieceTundra00Type01.transform.FindChild("polySurface490")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        // Tundra meshes use a second base texture, EnemyBaseB1&B5, which the garden theme shares.
        _stageRecyclers[2, 1] = new ObjectRecycler(pieceTundra00Type01, 1);


        GameObject pieceTundra00Type02 = Resources.Load("_Stages/Single/2/2") as GameObject;

        ((pieceTundra00Type02.transform.FindChild("polySurface491")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        // Tundra turn pieces follow the same one-mesh pattern as the other themes.
        _stageRecyclers[2, 2] = new ObjectRecycler(pieceTundra00Type02, 1);


        GameObject pieceTundra00Type03 = Resources.Load("_Stages/Single/2/3") as GameObject;

        ((pieceTundra00Type03.transform.FindChild("polySurface449")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceTundra00Type03.transform.GetChild(0).FindChild("polySurface677")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceTundra00Type03.transform.GetChild(1).FindChild("polySurface677")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceTundra00Type03.transform.GetChild(5).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceTundra00Type03.transform.GetChild(5).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceTundra00Type03.transform.GetChild(5).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);

        ((pieceTundra00Type03.transform.GetChild(6).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceTundra00Type03.transform.GetChild(6).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceTundra00Type03.transform.GetChild(6).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        // Tundra type 3 keeps its doors under children 5 and 6 and uses Door3 like the wasteland
        // theme.
        _stageRecyclers[2, 3] = new ObjectRecycler(pieceTundra00Type03, 1);


        GameObject pieceTundra00Type04 = Resources.Load("_Stages/Single/2/4") as GameObject;


        ((pieceTundra00Type04.transform.FindChild("polySurface488")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);
        ((pieceTundra00Type04.transform.GetChild(0).FindChild("polySurface677")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceTundra00Type04.transform.GetChild(4).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceTundra00Type04.transform.GetChild(4).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceTundra00Type04.transform.GetChild(4).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);

        // Tundra types 4 and 5 keep their door under child 4.
        _stageRecyclers[2, 4] = new ObjectRecycler(pieceTundra00Type04, 1);


        GameObject pieceTundra00Type05 = Resources.Load("_Stages/Single/2/5") as GameObject;


        ((pieceTundra00Type05.transform.FindChild("polySurface489")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceTundra00Type05.transform.GetChild(0).FindChild("polySurface677")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceTundra00Type05.transform.GetChild(4).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceTundra00Type05.transform.GetChild(4).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
        ((pieceTundra00Type05.transform.GetChild(4).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);

        // Last door piece of this theme.
        _stageRecyclers[2, 5] = new ObjectRecycler(pieceTundra00Type05, 1);


        GameObject pieceTundra00Type06 = Resources.Load("_Stages/Single/2/6") as GameObject;

        ((pieceTundra00Type06.transform.FindChild("polySurface62")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        // Types 6 and 7 here share one mesh name and differ only by prefab.
        _stageRecyclers[2, 6] = new ObjectRecycler(pieceTundra00Type06, 1);


        GameObject pieceTundra00Type07 = Resources.Load("_Stages/Single/2/7") as GameObject;

        ((pieceTundra00Type07.transform.FindChild("polySurface62")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        _stageRecyclers[2, 7] = new ObjectRecycler(pieceTundra00Type07, 1);


        GameObject pieceTundra00Type08 = Resources.Load("_Stages/Single/2/8") as GameObject;

        ((pieceTundra00Type08.transform.FindChild("polySurface679")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        // Tundra type 8.
        _stageRecyclers[2, 8] = new ObjectRecycler(pieceTundra00Type08, 1);


        GameObject pieceTundra00Type09 = Resources.Load("_Stages/Single/2/9") as GameObject;

        ((pieceTundra00Type09.transform.FindChild("polySurface678")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        // With this column filled, theme 2 can produce every type 0 to 9, which the first-play
        // five-8 start needs.
        _stageRecyclers[2, 9] = new ObjectRecycler(pieceTundra00Type09, 1);

        //Theme - Garden
        GameObject pieceGarden00Type00 = Resources.Load("_Stages/Single/3/0") as GameObject;


        ((pieceGarden00Type00.transform.FindChild("polySurface380")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        // Garden straight, with the same count of 10 pooled copies as the other themes' straights.
        _stageRecyclers[3, 0] = new ObjectRecycler(pieceGarden00Type00, 10);


        GameObject pieceGarden00Type01 = Resources.Load("_Stages/Single/3/1") as GameObject;

        ((pieceGarden00Type01.transform.FindChild("polySurface384")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        // Garden turn pieces.
        _stageRecyclers[3, 1] = new ObjectRecycler(pieceGarden00Type01, 1);


        GameObject pieceGarden00Type02 = Resources.Load("_Stages/Single/3/2") as GameObject;

        ((pieceGarden00Type02.transform.FindChild("polySurface385")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        // Second garden turn piece.
        _stageRecyclers[3, 2] = new ObjectRecycler(pieceGarden00Type02, 1);


        GameObject pieceGarden00Type03 = Resources.Load("_Stages/Single/3/3") as GameObject;


        ((pieceGarden00Type03.transform.FindChild("polySurface386")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceGarden00Type03.transform.GetChild(0).FindChild("polySurface380")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);
        ((pieceGarden00Type03.transform.GetChild(1).FindChild("polySurface380")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceGarden00Type03.transform.GetChild(4).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);
        ((pieceGarden00Type03.transform.GetChild(4).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);
        ((pieceGarden00Type03.transform.GetChild(4).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);

        ((pieceGarden00Type03.transform.GetChild(5).FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);
        ((pieceGarden00Type03.transform.GetChild(5).FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);
        ((pieceGarden00Type03.transform.GetChild(5).FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);

        // Garden type 3 has doors under children 4 and 5 and uses Door1.
        _stageRecyclers[3, 3] = new ObjectRecycler(pieceGarden00Type03, 1);


        GameObject pieceGarden00Type04 = Resources.Load("_Stages/Single/3/4") as GameObject;


        ((pieceGarden00Type04.transform.FindChild("polySurface383")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceGarden00Type04.transform.FindChild("0").FindChild("polySurface380")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceGarden00Type04.transform.FindChild("DoorTrigger").FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);
        ((pieceGarden00Type04.transform.FindChild("DoorTrigger").FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);
        ((pieceGarden00Type04.transform.FindChild("DoorTrigger").FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);

        // Garden types 4 and 5 find children by name ("0", "DoorTrigger") rather than by index, so
        // they do not depend on child order.
        _stageRecyclers[3, 4] = new ObjectRecycler(pieceGarden00Type04, 1);


        GameObject pieceGarden00Type05 = Resources.Load("_Stages/Single/3/5") as GameObject;


        ((pieceGarden00Type05.transform.FindChild("polySurface382")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceGarden00Type05.transform.FindChild("0").FindChild("polySurface380")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        ((pieceGarden00Type05.transform.FindChild("DoorTrigger").FindChild("E-Door")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);
        ((pieceGarden00Type05.transform.FindChild("DoorTrigger").FindChild("E-Door").FindChild("Part1")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);
        ((pieceGarden00Type05.transform.FindChild("DoorTrigger").FindChild("E-Door").FindChild("Part2")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);

        // Same named-child lookup as type 4.
        _stageRecyclers[3, 5] = new ObjectRecycler(pieceGarden00Type05, 1);


        GameObject pieceGarden00Type06 = Resources.Load("_Stages/Single/3/6") as GameObject;

        ((pieceGarden00Type06.transform.FindChild("polySurface381")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        // Garden rising piece.
        _stageRecyclers[3, 6] = new ObjectRecycler(pieceGarden00Type06, 1);


        GameObject pieceGarden00Type07 = Resources.Load("_Stages/Single/3/7") as GameObject;
        ((pieceGarden00Type07.transform.FindChild("polySurface381")).renderer).material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D);

        // Garden falling piece; no types 8 or 9 are loaded for this theme, matching its
        // TOTAL_NUMBER of 8.
        _stageRecyclers[3, 7] = new ObjectRecycler(pieceGarden00Type07, 1);


        //Default
        _singlePieceList = new List<GameObject>();
        // Created here, so ResetToDefault and NextPiece depend on Initialization having run.
        _preDefinedPieceStack = new Stack<int>();//#stage

        //Theme info
        _themes = new StageTheme[4];

        // Ids match array indices; RandomTheme depends on this when it indexes _themes with
        // THEME_ID - 1.
        _themes[0].THEME_ID = 0;
        // Random.Range(0, 8) over ints yields 0 to 7, exactly the columns loaded for this row.
        _themes[0].TOTAL_NUMBER = 8;

        _themes[1].THEME_ID = 1;
        // 10 lets random draws reach types 8 and 9, which only the marsh and tundra rows contain.
        _themes[1].TOTAL_NUMBER = 10;

        _themes[2].THEME_ID = 2;
        // Same count as the marsh theme, since both rows load ten types.
        _themes[2].TOTAL_NUMBER = 10;

        _themes[3].THEME_ID = 3;
        // Garden, like wasteland, draws only from types 0 to 7.
        _themes[3].TOTAL_NUMBER = 8;

        // The random start of 5 to 19 is replaced on the next line, so the effective starting
        // value is 1.
        _connectorCounter = Random.Range(5, 20);

        // With 1, the first NextPiece in a non-zero theme decrements to 0, and the call after that
        // fetches a connector door if the previous piece is straight.
        _connectorCounter =1;

    }

    //INITIAL PIECE
    public void StartupPieces(bool sameTheme)
    {
        // Random.Range(1, 4) over ints yields 1, 2 or 3, so a fresh start never begins in theme 0.
        if (!sameTheme)
        {
            SINGLE_THEME = _themes[Random.Range(1, _themes.Length)];//#stage
        }

        // On the first stored play the theme is forced to index 2 and five type-8 pieces are
        // queued, and the flag is written at once so this branch runs only once.
        if (PlayerPrefsManager.Instance.GetInt("IsFirstStageToPlay") == 0)
        {
            PlayerPrefsManager.Instance.SetValue("IsFirstStageToPlay", 1);

            SINGLE_THEME = _themes[2];//winter//#stage

            StartupPieceStack = new Stack<int>();
            for (int i = 0; i < 5; i++)
            {
                StartupPieceStack.Push(8);
            }
            _firstPlayTime = true;

        }

        // Yields 9 or 10 extra straights, giving 10 or 11 pieces counting the first.
        int total = Random.Range(9, 11);

        //First Peice
        GameObject go_01 = _stageRecyclers[SINGLE_THEME.THEME_ID, 0].NEXT_FREE;//#stage
        // The first piece starts two lengths behind the origin: 19.84 × -2 = -39.68 on Z.
        go_01.transform.position = new Vector3(0, 0, _pieceLength * -2.0f);
        go_01.transform.rotation = Quaternion.identity;
        go_01.GetComponent<StagePieceInfo>().IS_FREE = false;
        _singlePieceList.Add(go_01);

        //Other piec
        for (int i = 0; i < total; i++)
        {
            // With identity rotation each piece sits exactly one length further along +Z than the
            // one before.
            GameObject go_02 = _stageRecyclers[SINGLE_THEME.THEME_ID, 0].NEXT_FREE;//#stage
            go_02.transform.position = go_01.transform.position + go_01.transform.forward * _pieceLength;
            go_02.transform.rotation = Quaternion.identity;

            // The links are set on the previous piece; the new piece is only marked in use on the
            // next pass or after the loop.
            StagePieceInfo go_01SPI = go_01.GetComponent<StagePieceInfo>();
            go_01SPI.POST_PIECE = go_02.transform;
            go_01SPI.IS_FREE = false;

            go_02.GetComponent<StagePieceInfo>().PRE_PIECE = go_01.transform;

            go_01 = go_02;
            _singlePieceList.Add(go_01);

            // go_01SPI still refers to the previous piece, so coins and power-ups go on every
            // piece except the last. With total 9, pieces 0 to 8 get them and piece 9 gets none.
            // SetupCoins is called three times per piece.
            if (go_01SPI.COINS_COL)
            {
                CoinManager.Instance.SetupCoins(go_01SPI.COINS_COL, go_01SPI.COINS_HOLDER);
                CoinManager.Instance.SetupCoins(go_01SPI.COINS_COL, go_01SPI.COINS_HOLDER);
                CoinManager.Instance.SetupCoins(go_01SPI.COINS_COL, go_01SPI.COINS_HOLDER);
            }
            if (go_01SPI.POWERUP_COL)
            {
                PowerUpManager.Instance.InitialPowerUp(go_01SPI.POWERUP_COL, go_01SPI.POWERUP_HOLDER);

            }
        }

        // The loop only marks previous pieces as in use, so the final piece is marked here while
        // it becomes the tail.
        _lastSPI = go_01.GetComponent<StagePieceInfo>();
        _lastSPI.IS_FREE = false;

    }

    //NEXT PIECES
    //Has Logic way of fetching new pieces
    public void NextPiece(int total, float withXOffSet)
    {
        if (!isPreDetermind)
        {
            PredetermindStack();
        }

        // A locked track discards the request entirely; no queue is popped and _connectorCounter
        // does not move.
        if (IS_NEXT_PIECE_LOCKED)
        {
            return;
        }

        int pieceType = 0;
        // The type of the current tail drives every spacing and repetition rule below.
        int prePieceType = _lastSPI.PIECE_ID;

        // offsetZ and offsetX are multiples of _pieceLength along the tail's forward and right;
        // yOffset is in world units and is added to Y.
        int offsetX = 0;
        int offsetZ = 0;
        float yOffset = 0;

        Quaternion rotation = Quaternion.identity;

        //Get Prefine piece
        //Locked Piece - Prefine : 01 - Box Chase
        if (_preDefinedPieceStack.Count > 0)
        {
            // A queued type skips every random and straight-forcing rule, which is how runs of 6,
            // 7, 8 and 9 keep repeating; the connector, startup and test overrides still apply.
            pieceType = _preDefinedPieceStack.Pop();
        }
        else
        {
            //get random piece
            if (total == 1)
            {
                // Only a single-piece request draws randomly; larger batches keep pieceType 0
                // unless a later rule changes it, so they are all straights.
                int myCounter = 5;

                pieceType = Random.Range(0, SINGLE_THEME.TOTAL_NUMBER);

                // Because the condition needs both an exact repeat and a turn on both sides, it
                // only rerolls the same turn twice in a row, at most 5 times. A draw of 1 after 2
                // ends the loop but is still forced to straight below.
                while (myCounter > 0 && pieceType == prePieceType && ((prePieceType == 1 || prePieceType == 2) && (pieceType == 1 || pieceType == 2)))
                {
                    pieceType = Random.Range(0, SINGLE_THEME.TOTAL_NUMBER);

                    myCounter--;
                }
            }

            // && binds tighter than ||, so this reads (pre 8 and not 1) or (pre 9 and not 2). When
            // an 8 run's queued copies are used up, anything but a drawn 1 becomes a straight, and
            // 7 to 9 more straights are queued.
            if (prePieceType == 8 && pieceType != 1 || prePieceType == 9 && pieceType != 2)
            {
                int obstaclesTotal = Random.Range(7, 10);//(7-9)

                for (int counter = 0; counter < obstaclesTotal; counter++)
                {
                    _preDefinedPieceStack.Push(0);
                }
                pieceType = 0;
            }
            else
            {
                // Forces a straight for any exact repeat and for back-to-back turns, back-to-back
                // 6/7 slopes or back-to-back 8/9 pieces. For example, pre 6 with a drawn 7 becomes
                // 0.
                if (pieceType == prePieceType || (((prePieceType == 1 || prePieceType == 2) && (pieceType == 1 || pieceType == 2)) || ((prePieceType == 6 || prePieceType == 7)) && ((pieceType == 6 || pieceType == 7)) || ((prePieceType == 8 || prePieceType == 9)) && ((pieceType == 8 || pieceType == 9))))
                {
                    pieceType = 0;
                }
            }


        }

        //Connector - Door
        if (SINGLE_THEME.THEME_ID != 0)
        {
            // Theme 0 skips the whole connector block, so its counter neither counts down nor
            // triggers doors.
            if (_connectorCounter == 0) // 0 means right before changing theme
            {

                if (prePieceType == 0)
                {

                    // The early return below skips the decrement, so the counter stays at 7, 8 or
                    // 9 until the next unlocked call.
                    _connectorCounter = Random.Range(7, 10);

                    // Locking here stops further pieces until a connect method builds the door's
                    // continuation and unlocks.
                    IS_NEXT_PIECE_LOCKED = true;

                    // Yields 0 or 1 with equal weight.
                    int randomFunc = Random.Range(0, 2);

                    if (_firstPlayTime)
                    {
                        randomFunc = 1;
                        _firstPlayTime = false;
                    }


                    // The door is attached at the tail's transform, and no pieces are placed on
                    // this call.
                    if (randomFunc == 0)
                    {
                        DoorManager.Instance.FetchConnectorDoor(SINGLE_THEME.THEME_ID, _lastSPI.MY_TRANSFORM, ChangeThemeAreaTrigger.DoorFunc.DoubleConnection);//#stage
                    }
                    else
                    {
                        DoorManager.Instance.FetchConnectorDoor(SINGLE_THEME.THEME_ID, _lastSPI.MY_TRANSFORM, ChangeThemeAreaTrigger.DoorFunc.BuildingConnetion);//#stage
                    }

                    // Leaving here also skips SetObstaclesRestriction and the startup and test
                    // stacks.
                    return;

                }
                else
                {
                    // A door only goes after a straight, so a straight is forced now. The
                    // increment cancels the decrement below and keeps the counter at 0 to retry
                    // next call: with pre 3, the counter goes 0 → 1 → 0.
                    pieceType = 0;
                    _connectorCounter++;//don't count when it's not 0;
                }

            }

            // Counts down on every call in a non-zero theme, including calls that use a queued
            // type.
            _connectorCounter--;


        }
        //Startpiece stack only use once
        if (StartupPieceStack != null && StartupPieceStack.Count > 0)
        {
            // One first-play 8 is popped per call after the connector block, so it replaces even a
            // forced straight but never a door.
            pieceType = StartupPieceStack.Pop();
        }

        //SP-Test - stack
        if (testPieceStack.Count > 0)
        {
            // Popped last, so a test value wins over every rule above.
            pieceType = testPieceStack.Pop();
        }

        switch (pieceType)
        {
            case 0://Straight
                // Straights keep the tail's orientation, so after a turn they continue in the
                // turned direction.
                rotation = _lastSPI.MY_TRANSFORM.rotation;

                // Without a sideways shift, the start distance depends on the previous type: 2
                // lengths after a turn and 3 after types 3 to 5, otherwise 1 (or 5 once after a
                // door). After a type 3, the start is 3 × 19.84 = 59.52 ahead of the tail.
                if (withXOffSet == 0)
                {
                    if ((prePieceType == 1 || prePieceType == 2))
                    {
                        offsetZ = 2;
                    }
                    else if (prePieceType == 3 || prePieceType == 4 || prePieceType == 5)
                    {
                        offsetZ = 3;
                    }
                    else
                    {
                        // The extra door gap is used only on this path and is reset at once, so
                        // only the first straight after a door gets it.
                        if (_extraOffsetAfterDoor)
                        {
                            offsetZ = 5;
                            _extraOffsetAfterDoor = false;
                        }
                        else
                        {
                            offsetZ = 1;
                        }
                    }
                }
                else
                {
                    //X-Offset
                    if (prePieceType == 0)
                    {
                        offsetZ = 1;
                    }
                    else if ((prePieceType == 1 || prePieceType == 2))
                    {
                        offsetZ = 2;
                    }
                    else if (prePieceType == 3 || prePieceType == 4 || prePieceType == 5)
                    {
                        offsetZ = 2;
                    }

                    // Only the sign of withXOffSet is used. After a turn, a positive value moves
                    // one length toward the tail's -right and a negative value one length toward
                    // +right; after any other piece there is no sideways shift.
                    if (withXOffSet > 0)
                    {
                        if ((prePieceType == 1 || prePieceType == 2))
                        {
                            offsetX = -1;
                        }
                        else
                        {
                            offsetX = 0;
                        }

                    }
                    else if (withXOffSet < 0)
                    {
                        if ((prePieceType == 1 || prePieceType == 2))
                        {
                            offsetX = 1;
                        }
                        else
                        {
                            offsetX = 0;
                        }
                    }

                }
                break;
            case 1://Left
                // Yaw is the tail's yaw plus 90°, so consecutive turns add up relative to the
                // current heading.
                rotation = Quaternion.Euler(0, _lastSPI.MY_TRANSFORM.eulerAngles.y + 90, 0);
                // Nothing more is placed after a turn until the lock is cleared from outside
                // NextPiece.
                IS_NEXT_PIECE_LOCKED = true;

                // Turns start 3 lengths ahead after types 3 to 5 and 1 length ahead otherwise, the
                // same rule as the other turn.
                if (prePieceType == 3 || prePieceType == 4 || prePieceType == 5)
                {
                    offsetZ = 3;
                }
                else
                {
                    offsetZ = 1;
                }
                break;
            case 2://Right
                // Mirrors case 1 with -90° and the same lock and spacing.
                rotation = Quaternion.Euler(0, _lastSPI.MY_TRANSFORM.eulerAngles.y - 90, 0);
                IS_NEXT_PIECE_LOCKED = true;

                if (prePieceType == 3 || prePieceType == 4 || prePieceType == 5)
                {
                    offsetZ = 3;
                }
                else
                {
                    offsetZ = 1;
                }
                break;
            case 3:
                rotation = _lastSPI.MY_TRANSFORM.rotation;

                // Types 3, 4 and 5 start 3 lengths after one of the other two, 2 after a turn, and
                // 1 otherwise, which includes following itself.
                if (prePieceType == 1 || prePieceType == 2)
                {
                    offsetZ = 2;
                }
                else if (prePieceType == 4 || prePieceType == 5)
                {
                    offsetZ = 3;
                }
                else
                {
                    offsetZ = 1;
                }
                break;
            case 4:
                rotation = _lastSPI.MY_TRANSFORM.rotation;

                // Same rule as type 3, with 4 treated as the repeating case.
                if (prePieceType == 1 || prePieceType == 2)
                {
                    offsetZ = 2;
                }
                else if (prePieceType == 3 || prePieceType == 5)
                {
                    offsetZ = 3;
                }
                else
                {
                    offsetZ = 1;
                }
                break;
            case 5:
                rotation = _lastSPI.MY_TRANSFORM.rotation;
                // Same rule again, with 5 as the repeating case.
                if (prePieceType == 1 || prePieceType == 2)
                {
                    offsetZ = 2;
                }
                else if (prePieceType == 3 || prePieceType == 4)
                {
                    offsetZ = 3;
                }
                else
                {
                    offsetZ = 1;
                }
                break;

            case 6:
                rotation = _lastSPI.MY_TRANSFORM.rotation;

                // The first 6 of a run is spaced by the previous type and raised 4 units, and it
                // queues 0 to 9 more 6s. Each queued 6 then starts 1 length ahead and 7.6 units
                // higher than the tail.
                if (prePieceType != 6)
                {
                    if (prePieceType == 1 || prePieceType == 2)
                    {
                        offsetZ = 2;
                    }
                    else if (prePieceType == 3 || prePieceType == 4 || prePieceType == 5)
                    {
                        offsetZ = 3;
                    }
                    else
                    {
                        offsetZ = 1;
                    }
                    yOffset = 4;

                    // The counter is only moved from exactly 1 to 2; any other value is left as
                    // is.
                    if (ObstacleManager.Instance.GetObstacleCounter() == 1)
                    {
                        ObstacleManager.Instance.IncrementObstacleCounter(1);
                    }

                    int obstaclesTotal = Random.Range(0, 10);//(0-9)

                    for (int counter = 0; counter < obstaclesTotal; counter++)
                    {
                        // Pushing the current type means the following NextPiece calls pop 6
                        // before any random draw, until the queue empties.
                        _preDefinedPieceStack.Push(pieceType);
                    }

                }
                else
                {
                    offsetZ = 1;
                    yOffset = 7.6f;
                }

                break;
            case 7:
                rotation = _lastSPI.MY_TRANSFORM.rotation;
                // Mirror of case 6 going down: -4 on entry, -7.6 per continuing piece, and up to
                // 19 queued copies.
                if (prePieceType != 7)
                {
                    if (prePieceType == 1 || prePieceType == 2)
                    {
                        offsetZ = 2;
                    }
                    else if (prePieceType == 3 || prePieceType == 4 || prePieceType == 5)
                    {
                        offsetZ = 3;
                    }
                    else
                    {
                        offsetZ = 1;
                    }

                    yOffset = -4;

                    if (ObstacleManager.Instance.GetObstacleCounter() == 1)
                    {
                        ObstacleManager.Instance.IncrementObstacleCounter(1);
                    }

                    int obstaclesTotal = Random.Range(0, 20);//(0-19)

                    for (int counter = 0; counter < obstaclesTotal; counter++)
                    {
                        _preDefinedPieceStack.Push(pieceType);
                    }

                }
                else
                {
                    offsetZ = 1;
                    yOffset = -7.6f;
                }

                break;
            case 8:
                rotation = _lastSPI.MY_TRANSFORM.rotation;
                // Entering an 8 run raises IS_MONITORING_WINDOW and uses the straight's spacing,
                // except that after types 3 to 5 with a shift it starts 1 length ahead, not 2.
                if (prePieceType != 8)
                {
                    IS_MONITORING_WINDOW = true;

                    if (withXOffSet == 0)
                    {
                        if ((prePieceType == 1 || prePieceType == 2))
                        {
                            offsetZ = 2;
                        }
                        else if (prePieceType == 3 || prePieceType == 4 || prePieceType == 5)
                        {
                            offsetZ = 3;
                        }
                        else
                        {
                            if (_extraOffsetAfterDoor)
                            {
                                offsetZ = 5;
                                _extraOffsetAfterDoor = false;
                            }
                            else
                            {
                                offsetZ = 1;
                            }
                        }
                    }
                    else
                    {
                        //X-Offset
                        if (prePieceType == 0)
                        {
                            offsetZ = 1;
                        }
                        else if ((prePieceType == 1 || prePieceType == 2))
                        {
                            offsetZ = 2;
                        }
                        else if (prePieceType == 3 || prePieceType == 4 || prePieceType == 5)
                        {
                            offsetZ = 1;
                        }

                        if (withXOffSet > 0)
                        {
                            if ((prePieceType == 1 || prePieceType == 2))
                            {
                                offsetX = -1;
                            }
                            else
                            {
                                offsetX = 0;
                            }

                        }
                        else if (withXOffSet < 0)
                        {
                            if ((prePieceType == 1 || prePieceType == 2))
                            {
                                offsetX = 1;
                            }
                            else
                            {
                                offsetX = 0;
                            }
                        }
                    }

                    // These 10 to 19 copies are popped on later calls; when they run out, the rule
                    // near the top of the method forces the straight filler unless a 1 is drawn.
                    int obstaclesTotal = Random.Range(10, 20);//(10-19)

                    for (int counter = 0; counter < obstaclesTotal; counter++)
                    {
                        _preDefinedPieceStack.Push(pieceType);
                    }

                }
                else
                {
                    // A continuing 8 always starts 1 length ahead with no shift.
                    offsetZ = 1;
                }
                break;
            case 9:
                rotation = _lastSPI.MY_TRANSFORM.rotation;

                // Same entry rules as type 8; when its copies run out, only a drawn 2 avoids the
                // forced straights.
                if (prePieceType != 9)
                {
                    IS_MONITORING_WINDOW = true;

                    if (withXOffSet == 0)
                    {
                        if ((prePieceType == 1 || prePieceType == 2))
                        {
                            offsetZ = 2;
                        }
                        else if (prePieceType == 3 || prePieceType == 4 || prePieceType == 5)
                        {
                            offsetZ = 3;
                        }
                        else
                        {
                            if (_extraOffsetAfterDoor)
                            {
                                offsetZ = 5;
                                _extraOffsetAfterDoor = false;
                            }
                            else
                            {
                                offsetZ = 1;
                            }
                        }
                    }
                    else
                    {
                        //X-Offset
                        if (prePieceType == 0)
                        {
                            offsetZ = 1;
                        }
                        else if ((prePieceType == 1 || prePieceType == 2))
                        {
                            offsetZ = 2;
                        }
                        else if (prePieceType == 3 || prePieceType == 4 || prePieceType == 5)
                        {
                            offsetZ = 1;
                        }

                        if (withXOffSet > 0)
                        {
                            if ((prePieceType == 1 || prePieceType == 2))
                            {
                                offsetX = -1;
                            }
                            else
                            {
                                offsetX = 0;
                            }

                        }
                        else if (withXOffSet < 0)
                        {
                            if ((prePieceType == 1 || prePieceType == 2))
                            {
                                offsetX = 1;
                            }
                            else
                            {
                                offsetX = 0;
                            }
                        }
                    }

                    int obstaclesTotal = Random.Range(10, 20);//(10-19)

                    for (int counter = 0; counter < obstaclesTotal; counter++)
                    {
                        _preDefinedPieceStack.Push(pieceType);
                    }

                }
                else
                {
                    offsetZ = 1;
                }
                break;
        }

        // The first piece after a rising run is raised 4 more and the first after a falling run is
        // lowered 4, overriding any yOffset set above.
        if ((pieceType != 6 && prePieceType == 6))
        {
            yOffset = 4;
        }
        else if ((pieceType != 7 && prePieceType == 7))
        {
            yOffset = -4;
        }
        // ObstacleManager receives the chosen type before any new piece is set up with obstacles.
        ObstacleManager.Instance.SetObstaclesRestriction(pieceType);
        // Row is the current theme and column the chosen type, so the whole batch is one piece
        // type.
        FetchNextPiece(_stageRecyclers[SINGLE_THEME.THEME_ID, pieceType], total, rotation, offsetX, offsetZ, yOffset);

    }

    //NEXT PIECES NEW DIRECTION
    public void NextPieceNewDirection(StagePieceInfo firstSPI, Transform director, float withXOffset)
    {
        //Going to the regular path if it's reversing
        IS_MONITORING_WINDOW = false;

        //close its opposite side right away
        if (IS_REVERSE_MONITORING_WINDOW)
        {
            IS_REVERSE_MONITORING_WINDOW = false;

            CameraManager.Instance.EnableOutsideCamera(false);

            CityManager.Instance.RecycleAllCitys();

        }
        //free first piece
        DemonManager.Instance.IncrementDemonCounter(2);//Add more demon

        // Afterwards firstSPI is the tail, with at most one piece kept behind it.
        FreeAll(firstSPI);

        if (_preDefinedPieceStack.Count > 0)
        {
            // Queued types belong to the discarded path, so they are dropped before building the
            // new one.
            _preDefinedPieceStack.Clear();
        }

        // This straight is placed from director's transform rather than the tail's, but it is
        // still linked after the tail.
        FetchSpecialNextPiece(director, 0, 2);//#stage

        if (_changeThemeCounter == 0)
        {
            // The door is attached at the straight just placed; that straight is then freed and
            // firstSPI becomes the tail again with no next piece.
            DoorManager.Instance.FetchChangeThemeDoor(SINGLE_THEME.THEME_ID, _lastSPI.MY_TRANSFORM);//#stage

            //temp for new direction
            StagePieceInfo go_01SPI = ((StagePieceInfo)_lastSPI.PRE_PIECE.GetComponent(typeof(StagePieceInfo)));

            // FreeMe clears PRE_PIECE, which is why the predecessor was read into go_01SPI first.
            FreeMe(_lastSPI);

            _lastSPI = go_01SPI;
            _lastSPI.POST_PIECE = null;
        }
        else
        {
            // Asks for 9 or 10 pieces; since total is not 1, they are straights unless a queue or
            // the connector changes that, and a set lock makes this do nothing.
            NextPiece(Random.Range(9, 11), withXOffset);
        }

        // Decremented after the check, so a counter of 1 gives one normal branch and then a door.
        _changeThemeCounter--;
    }

    //NEW PIECE
    private void FetchNextPiece(ObjectRecycler recycler, int total, Quaternion rotation, float extraFactorX, float extraFactorZ, float yOffset)
    {
        for (int i = 0; i < total; i++)
        {
            GameObject newPiece = recycler.NEXT_FREE;
            Transform newPieceTransform = newPiece.transform;
            // Read before this piece is linked, so after the first piece it equals the batch's own
            // type.
            int prePieceType = _lastSPI.PIECE_ID;
            // The new position is tail position + forward × 19.84 × Z + right × 19.84 × X. With Z
            // 3 and X 0 that is 59.52 along the tail's forward.
            newPieceTransform.position = _lastSPI.MY_TRANSFORM.position + _lastSPI.MY_TRANSFORM.forward * _pieceLength * extraFactorZ + _lastSPI.MY_TRANSFORM.right * _pieceLength * extraFactorX;
            // yOffset is not reset, so it adds up across a batch: with 3 pieces and 7.6, heights
            // are +7.6, +15.2 and +22.8 relative to the old tail.
            newPieceTransform.position = new Vector3(newPieceTransform.position.x, newPieceTransform.position.y + yOffset, newPieceTransform.position.z);
            newPieceTransform.rotation = rotation;
            // Later pieces in the batch sit one length ahead with no shift.
            extraFactorZ = 1;
            extraFactorX = 0;

            _lastSPI.POST_PIECE = newPieceTransform;
            newPiece.GetComponent<StagePieceInfo>().IS_FREE = false;
            newPiece.GetComponent<StagePieceInfo>().PRE_PIECE = _lastSPI.MY_TRANSFORM;

            // From here on _lastSPI is the new piece, so the setups below apply to it.
            _lastSPI = newPiece.GetComponent<StagePieceInfo>();

            _singlePieceList.Add(newPiece);

            if (_lastSPI.DECORATION_COL)
            {
                // Decorations and obstacles are given the theme id, matching the RECYCLE_ID that
                // FreeMe later uses to recycle them.
                DecorationManager.Instance.SetupSingleDecoration(_lastSPI.DECORATION_COL, _lastSPI.DECORATION_HOLDER, SINGLE_THEME.THEME_ID);//#stage
            }
            if (_lastSPI.OBSTACLES_COL)
            {
                ObstacleManager.Instance.SetupSingleObstacles(_lastSPI.OBSTACLES_COL, _lastSPI.OBSTACLES_HOLDER, SINGLE_THEME.THEME_ID);//#stage
            }
            if (_lastSPI.COINS_COL)
            {
                // && binds tighter than ||: no coins on the first piece after a falling run ends
                // or on the first 6 of a rising run. Only a batch's first piece can match, since
                // later pieces follow their own type.
                if (prePieceType == 7 && _lastSPI.PIECE_ID != 7 || (prePieceType != 6 && _lastSPI.PIECE_ID == 6))
                {
                    Debug.Log("Don't setup any coins");
                }
                else
                {
                    CoinManager.Instance.SetupCoins(_lastSPI.COINS_COL, _lastSPI.COINS_HOLDER);
                }
            }
            if (_lastSPI.POWERUP_COL)
            {
                // Power-ups use SetupPowerUp here, while StartupPieces uses InitialPowerUp.
                PowerUpManager.Instance.SetupPowerUp(_lastSPI.POWERUP_COL, _lastSPI.POWERUP_HOLDER);
            }
        }
    }

    /// <summary>
    /// Places one straight of the current theme relative to director instead of the tail and links
    /// it after the tail. Unlike FetchNextPiece, it sets up no decorations, obstacles, coins or
    /// power-ups.
    /// </summary>
    private void FetchSpecialNextPiece(Transform director, float extraFactorX, float extraFactorZ)
    {
        GameObject newPiece = _stageRecyclers[SINGLE_THEME.THEME_ID, 0].NEXT_FREE;//#stage
        Transform newPieceTransform = newPiece.transform;
        newPieceTransform.position = director.position + director.forward * _pieceLength * extraFactorZ + director.right * _pieceLength * extraFactorX;
        newPieceTransform.rotation = director.rotation;
        newPiece.GetComponent<StagePieceInfo>().IS_FREE = false;
        // The link points back to the old tail even though the new position comes from director.
        newPiece.GetComponent<StagePieceInfo>().PRE_PIECE = _lastSPI.MY_TRANSFORM;

        _lastSPI.POST_PIECE = newPieceTransform;

        _lastSPI = newPiece.GetComponent<StagePieceInfo>();

        _singlePieceList.Add(newPiece);
    }

    //Debugging
    public GameObject DebuggingCamera;

    /// <summary>
    /// Cached camera transform that Update pans once debugging starts.
    /// </summary>
    private Transform _debuggingCameraTransform;
    public GameObject DebuggingText;
    private bool _startDebugging;


    /// <summary>
    /// Freezes game time, hides the gameplay UI and camera, and shows a top-down debug camera with
    /// a text label over every listed piece, then turns on touch panning in Update.
    /// </summary>
    private void StartDebuggingMonitoring()
    {

        // A timeScale of 0 stops time-scaled movement, but Update still runs, so panning keeps
        // working.
        Time.timeScale = 0;

        Player.Instance.DispalyPlayerHealthBar(false);
        ControlManager.Instance.DisplayControlUI(false);
        CameraManager.Instance.EnableCamera(false);

        DebuggingCamera.SetActiveRecursively(true);
        // The camera starts 50 units above the player and looks down at it.
        DebuggingCamera.transform.position = Player.Instance.MY_TRANSFORM.position + Vector3.up * 50;
        DebuggingCamera.transform.LookAt(Player.Instance.MY_TRANSFORM);

        foreach (GameObject pieceGO in _singlePieceList)
        {
            StagePieceInfo spi = pieceGO.GetComponent<StagePieceInfo>();
            // Each label floats 10 units above its piece, turned 90° on X to lie flat under the
            // top-down camera.
            GameObject go_03 = Instantiate(DebuggingText, spi.MY_TRANSFORM.position + Vector3.up * 10, Quaternion.Euler(90, spi.MY_TRANSFORM.eulerAngles.y, 0)) as GameObject;
            TextMesh text = go_03.GetComponent<TextMesh>();
            // The label lists the piece's position and its next and previous positions, or leaves
            // them blank when a link is missing, so broken chain links show up.
            text.text = "*" + spi.MY_TRANSFORM.position;
            if (spi.POST_PIECE)
            {
                text.text += "\nPOST : " + spi.POST_PIECE.position;
            }
            else
            {
                text.text += "\nPOST : ";
            }
            if (spi.PRE_PIECE)
            {
                text.text += "\nPRE : " + spi.PRE_PIECE.position;
            }
            else
            {
                text.text += "\nPRE : ";
            }

            Transform monitorTrigger = spi.MY_TRANSFORM.FindChild("Trigger");

            // Makes the piece's Trigger child visible and tints it with _color02.
            if (monitorTrigger)
            {
                monitorTrigger.renderer.enabled = true;
                monitorTrigger.renderer.material.color = _color02;
            }
        }

        _debuggingCameraTransform = DebuggingCamera.transform;

        // Set last, so Update starts panning only once the camera transform is cached.
        _startDebugging = true;
    }

    //Debugging Camera
    private void Update()
    {
        // Nothing happens unless StartDebuggingMonitoring has run.
        if (!_startDebugging)
            return;

        if (Input.touches.Length > 0)
        {
            Touch newTouch = Input.touches[0];

            if (newTouch.phase == TouchPhase.Moved)
            {
                // The first touch's drag moves the camera in the opposite direction on X and Z,
                // with screen Y mapped to world Z and the raw pixel delta used as world units.
                _debuggingCameraTransform.position = new Vector3(_debuggingCameraTransform.position.x - newTouch.deltaPosition.x, _debuggingCameraTransform.position.y, _debuggingCameraTransform.position.z - newTouch.deltaPosition.y);
            }
        }
    }

    //Free Piece
    public void FreeMyPrePre(StagePieceInfo firstSPI)
    {
        if (!firstSPI.PRE_PIECE)
        {
            Debug.Log("Missing Piece!!");
            return;
        }

        StagePieceInfo go_01SPI = ((StagePieceInfo)firstSPI.PRE_PIECE.GetComponent(typeof(StagePieceInfo)));
        StagePieceInfo go_02SPI = ((StagePieceInfo)go_01SPI.PRE_PIECE.GetComponent(typeof(StagePieceInfo)));

        // The marker is moved onto the piece two back before that piece is freed, while its
        // transform is still in place.
        BackOutOfRangeTransform.position = go_02SPI.MY_TRANSFORM.position;
        BackOutOfRangeTransform.rotation = go_02SPI.MY_TRANSFORM.rotation;

        // Frees the piece two back and every piece behind it.
        FreeBackwardRecursively(go_02SPI);

        // The kept predecessor now starts the chain.
        go_01SPI.PRE_PIECE = null;

        // The demon check looks at the tail, not at firstSPI, and only runs with more than five
        // pieces in use.
        if (_lastSPI.DEMON_COL && _singlePieceList.Count > 5)
        {
            DemonManager.Instance.FetchDemon(_lastSPI.DEMON_COL, _lastSPI.INCUBATED_DEMONS_LIST);
        }
    }

    /// <summary>
    /// Frees targetSPI and everything behind it, oldest first, because the recursion finishes
    /// before FreeMe. Recursion depth equals the number of pieces behind.
    /// </summary>
    private void FreeBackwardRecursively(StagePieceInfo targetSPI)
    {
        // When trimming keeps up, the piece two back has nothing behind it; a predecessor here
        // means pieces piled up, which is logged and then freed anyway.
        if (targetSPI.PRE_PIECE)
        {
            Debug.Log("Missing Piece Error!!! - Frame Rate");
        }

        if (targetSPI.PRE_PIECE)
        {
            FreeBackwardRecursively((StagePieceInfo)targetSPI.PRE_PIECE.GetComponent(typeof(StagePieceInfo)));
        }

        FreeMe(targetSPI);
    }

    /// <summary>
    /// Frees targetSPI and everything ahead of it, newest first.
    /// </summary>
    private void FreeForwardRecursively(StagePieceInfo targetSPI)
    {
        if (targetSPI.POST_PIECE)
        {
            FreeForwardRecursively((StagePieceInfo)targetSPI.POST_PIECE.GetComponent(typeof(StagePieceInfo)));
        }

        FreeMe(targetSPI);
    }

    /// <summary>
    /// Returns one piece to its pool: wakes its incubated demons, resets and unlinks it, recycles
    /// its decoration and obstacle holders, and removes it from _singlePieceList.
    /// </summary>
    private void FreeMe(StagePieceInfo targetSPI)
    {
        // Demons are handled before ResetToDefault runs on the piece.
        CheckIncubatedDemons(targetSPI.INCUBATED_DEMONS_LIST);

        targetSPI.ResetToDefault();
        targetSPI.IS_FREE = true;
        // Unlinking only this piece's own fields; neighbours that point at it keep their links
        // until callers clear them.
        targetSPI.PRE_PIECE = null;
        targetSPI.POST_PIECE = null;

        //RECYCLE
        if (targetSPI.DECORATION_HOLDER)
        {
            // RECYCLE_ID is used as the theme row for every pool here, so it must match the row
            // the piece was taken from.
            DecorationManager.Instance.RecycleSingleDecoration(targetSPI.DECORATION_HOLDER, targetSPI.RECYCLE_ID);
        }

        if (targetSPI.OBSTACLES_HOLDER)
        {
            ObstacleManager.Instance.RecycleSingleObstacles(targetSPI.OBSTACLES_HOLDER, targetSPI.RECYCLE_ID);
        }

        if (targetSPI.OBSTACLES_RAG_HOLDER)
        {
            ObstacleManager.Instance.RecycleSingleObstacleRag(targetSPI.OBSTACLES_RAG_HOLDER, targetSPI.RECYCLE_ID);
        }
        if (targetSPI.OBSTACLES_SPECIAL_HOLDER)
        {
            ObstacleManager.Instance.RecycleSingleSpecialObstacle(targetSPI.OBSTACLES_SPECIAL_HOLDER, targetSPI.RECYCLE_ID);
        }

        // StageManager gets its own cleanup before the object goes back to the recycler.
        StageManager.Instance.CleanPiece(targetSPI);
        _stageRecyclers[targetSPI.RECYCLE_ID, targetSPI.PIECE_ID].freeObject(targetSPI.GAME_OBJECT);
        // List.Remove takes out the first matching entry and does nothing if the piece is not
        // listed.
        _singlePieceList.Remove(targetSPI.GAME_OBJECT);
    }

    //Free all pieces
    private void FreeAll(StagePieceInfo firstSPI)
    {
        // Needs firstSPI to have a next piece as well as two behind it. Afterwards firstSPI is the
        // only piece ahead of the kept predecessor.
        FreeMyPrePre(firstSPI);
        FreeForwardRecursively((StagePieceInfo)firstSPI.POST_PIECE.GetComponent(typeof(StagePieceInfo)));
        firstSPI.POST_PIECE = null;
        _lastSPI = firstSPI;
    }

    /// <summary>
    /// Calls AmIIdle on every demon incubated on the piece being freed.
    /// </summary>
    private void CheckIncubatedDemons(List<Demon> inDemonList)
    {
        if (inDemonList.Count > 0)
        {
            foreach (Demon tempDemon in inDemonList)
            {
                tempDemon.AmIIdle();
            }
        }
    }

    //free all of the existed pieces and spawn them with new theme
    public void ChangeTheme(Vector3 pos, Quaternion rot)
    {

        if (SINGLE_THEME.THEME_ID == 0)
        {

            // From theme 0 it picks another of themes 0 to 3; from any other theme it goes back to
            // 0, so theme changes alternate through theme 0.
            RandomTheme(0, 4);

        }
        else
        {
            SINGLE_THEME = _themes[0];//#stage
        }

        GameObject go_01 = _stageRecyclers[SINGLE_THEME.THEME_ID, 0].NEXT_FREE;//#stage
        go_01.transform.position = pos;
        go_01.transform.rotation = rot;

        // go_01 ends one length behind pos and go_02, placed next, two lengths behind; go_01
        // becomes the tail.
        go_01.transform.position = go_01.transform.position + go_01.transform.forward * -_pieceLength;

        _singlePieceList.Add(go_01);

        GameObject go_02 = _stageRecyclers[SINGLE_THEME.THEME_ID, 0].NEXT_FREE;//#stage
        go_02.transform.position = go_01.transform.position + go_01.transform.forward * -_pieceLength;
        go_02.transform.rotation = go_01.transform.rotation;

        _singlePieceList.Add(go_02);

        go_02.GetComponent<StagePieceInfo>().IS_FREE = false;
        go_02.GetComponent<StagePieceInfo>().PRE_PIECE = null;
        go_02.GetComponent<StagePieceInfo>().POST_PIECE = go_01.transform;

        go_01.GetComponent<StagePieceInfo>().IS_FREE = false;
        go_01.GetComponent<StagePieceInfo>().PRE_PIECE = go_02.transform;
        go_01.GetComponent<StagePieceInfo>().POST_PIECE = null;

        // The predecessor is freed before the old tail, because freeing the tail would clear the
        // PRE_PIECE link used to reach it.
        FreeMe((StagePieceInfo)_lastSPI.PRE_PIECE.GetComponent(typeof(StagePieceInfo)));
        FreeMe(_lastSPI);

        _lastSPI = go_01.GetComponent<StagePieceInfo>();

        BackOutOfRangeTransform.position = _lastSPI.MY_TRANSFORM.position;
        BackOutOfRangeTransform.rotation = _lastSPI.MY_TRANSFORM.rotation;

        // A connector already due is pushed back by 7 to 9 calls, so the next NextPiece builds
        // track instead of a door.
        if (_connectorCounter == 0)
        {
            Debug.Log("Connecter + Change Theme!!!!");
            _connectorCounter = Random.Range(7, 10);
        }

        // The first straight of the new batch therefore starts 5 lengths ahead of the new tail: 5
        // × 19.84 = 99.2.
        _extraOffsetAfterDoor = true;
        if (ObstacleManager.Instance.GetObstacleCounter() == 1)
        {
            ObstacleManager.Instance.IncrementObstacleCounter(1);
        }

        if (_preDefinedPieceStack.Count > 0)
        {
            _preDefinedPieceStack.Clear();
        }

        // A total of 7 to 9 is never 1, so this batch is straights unless a queue or the connector
        // changes it.
        NextPiece(Random.Range(7, 10), 0);

        // Yields 0 or 1, so the next change-theme door comes on the first or second
        // NextPieceNewDirection.
        _changeThemeCounter = Random.Range(0, 2);
    }

    /// <summary>
    /// Picks a theme in [t0, t1) different from the current one: up to 6 random draws, then a fixed
    /// fallback. It treats THEME_ID as an index into _themes.
    /// </summary>
    public void RandomTheme(int t0, int t1)
    {
        int currentID = SINGLE_THEME.THEME_ID;//#stage

        int errorCount = 5;
        SINGLE_THEME = _themes[Random.Range(t0, t1)];//#stage
        while (SINGLE_THEME.THEME_ID == currentID && errorCount > 0)//#stage
        {
            SINGLE_THEME = _themes[Random.Range(t0, t1)];//#stage
            errorCount--;
        }

        // If every draw repeated the current theme, it steps down one index, or at t0 draws from
        // t0 + 1 to t1 - 1. With 0 to 4 and current 0 that gives 1 to 3; with current 2 it gives
        // 1.
        if (SINGLE_THEME.THEME_ID == currentID)//#stage
        {
            if (SINGLE_THEME.THEME_ID > t0)
            {
                SINGLE_THEME = _themes[SINGLE_THEME.THEME_ID - 1];//#stage
            }
            else if (SINGLE_THEME.THEME_ID == t0)
            {
                SINGLE_THEME = _themes[Random.Range(t0 + 1, t1)];//#stage
            }
        }


    }

    //Connector Part
    //No Next piece every door
    public void ConnectSingleToDouble()
    {
        DoublePieceManager.Instance.ReplacePreAndFirstWithDouble(SINGLE_THEME.THEME_ID, _lastSPI);//#stage
        // The predecessor is freed first, because FreeMe on the tail clears the PRE_PIECE link
        // used to find it.
        FreeMe(((StagePieceInfo)_lastSPI.PRE_PIECE.GetComponent(typeof(StagePieceInfo))));
        FreeMe(_lastSPI);

        _extraOffsetAfterDoor = true;
        IS_NEXT_PIECE_LOCKED = false;

        // Same one-step obstacle counter bump as the slope and theme-change paths: 1 becomes 2,
        // other values stay.
        if (ObstacleManager.Instance.GetObstacleCounter() == 1)
        {
            ObstacleManager.Instance.IncrementObstacleCounter(1);
        }
    }

    public void ConnectSingleToBuilding()
    {
        // The building manager gets the tail before it is freed, so it can read the tail's
        // position and links.
        BuidlingPieceManager.Instance.ReplacePreAndFirstWithBuidling(_lastSPI);

        FreeMe(((StagePieceInfo)_lastSPI.PRE_PIECE.GetComponent(typeof(StagePieceInfo))));
        FreeMe(_lastSPI);

        _extraOffsetAfterDoor = true;
        IS_NEXT_PIECE_LOCKED = false;
        // Unlike the double connector, this always adds 3 to the obstacle counter, whatever its
        // value.
        ObstacleManager.Instance.IncrementObstacleCounter(3);

    }

    /// <summary>
    /// Takes the track back from another manager: two straights of themeId are placed where
    /// firstSPI's predecessor and firstSPI are, linked, and the second becomes the tail, with the
    /// door gap set and the lock and queue cleared.
    /// </summary>
    public void ReplacePreAndFirstWithSingle(int themeId, StagePieceInfo firstSPI)
    {
        // The pieces come from row themeId, while later NextPiece calls use SINGLE_THEME.THEME_ID,
        // which this method leaves as it is.
        GameObject go_01 = _stageRecyclers[themeId, 0].NEXT_FREE;
        go_01.transform.position = firstSPI.PRE_PIECE.position;
        go_01.transform.rotation = firstSPI.PRE_PIECE.rotation;

        _singlePieceList.Add(go_01);

        GameObject go_02 = _stageRecyclers[themeId, 0].NEXT_FREE;
        go_02.transform.position = firstSPI.MY_TRANSFORM.position;
        go_02.transform.rotation = firstSPI.MY_TRANSFORM.rotation;

        _singlePieceList.Add(go_02);

        go_01.GetComponent<StagePieceInfo>().IS_FREE = false;
        go_01.GetComponent<StagePieceInfo>().PRE_PIECE = null;
        go_01.GetComponent<StagePieceInfo>().POST_PIECE = go_02.transform;

        go_02.GetComponent<StagePieceInfo>().IS_FREE = false;
        go_02.GetComponent<StagePieceInfo>().PRE_PIECE = go_01.transform;
        go_02.GetComponent<StagePieceInfo>().POST_PIECE = null;

        _lastSPI = go_02.GetComponent<StagePieceInfo>();

        _extraOffsetAfterDoor = true;
        IS_NEXT_PIECE_LOCKED = false;
        if (_preDefinedPieceStack.Count > 0)
        {
            _preDefinedPieceStack.Clear();
        }
    }

    /// <summary>
    /// Moves the tail by offset measured in piece lengths along its own axes: (1, 0, 0) moves it
    /// 19.84 along its right. Links are transforms, so later placement starts from the moved
    /// position.
    /// </summary>
    public void OffSetFirstPiece(Vector3 offset)
    {
        _lastSPI.MY_TRANSFORM.position = _lastSPI.MY_TRANSFORM.position + (_lastSPI.MY_TRANSFORM.right * _pieceLength) * offset.x + (_lastSPI.MY_TRANSFORM.up * _pieceLength) * offset.y + (_lastSPI.MY_TRANSFORM.forward * _pieceLength) * offset.z;
    }

    /// <summary>
    /// Same shift for the tail's predecessor, and the back marker follows it so it stays on the
    /// oldest kept piece.
    /// </summary>
    public void OffSetPrePiece(Vector3 offset)
    {
        _lastSPI.PRE_PIECE.position = _lastSPI.PRE_PIECE.position + (_lastSPI.PRE_PIECE.right * _pieceLength) * offset.x + (_lastSPI.PRE_PIECE.up * _pieceLength) * offset.y + (_lastSPI.PRE_PIECE.forward * _pieceLength) * offset.z;

        BackOutOfRangeTransform.position = _lastSPI.PRE_PIECE.position;
        BackOutOfRangeTransform.rotation = _lastSPI.PRE_PIECE.rotation;
    }

    /// <summary>
    /// Returns the live list itself, so changes a caller makes show up in this manager's
    /// bookkeeping.
    /// </summary>
    public List<GameObject> GetSinglePieceList()
    {
        return _singlePieceList;
    }

    /// <summary>
    /// May be null after ResetToDefault until StartupPieces runs.
    /// </summary>
    public StagePieceInfo GetLastSPI()
    {
        return _lastSPI;
    }

    /// <summary>
    /// Returns every listed piece to its pool and restores counters and flags. The test stack,
    /// first-play stack and _firstPlayTime are left as they are.
    /// </summary>
    public void ResetToDefault()
    {
        // FreeMe removes each piece from the list, so repeatedly freeing index 0 empties it.
        while (_singlePieceList.Count > 0)
        {
            FreeMe((StagePieceInfo)_singlePieceList[0].GetComponent(typeof(StagePieceInfo)));
        }

        _preDefinedPieceStack.Clear();

        BackOutOfRangeTransform.position = new Vector3(0, 0, -1000);
        _changeThemeCounter = Random.Range(0, 2);
        // Restarts at 5 to 19, unlike Initialization, which ends with 1.
        _connectorCounter = Random.Range(5, 20);
        IS_NEXT_PIECE_LOCKED = false;
        _extraOffsetAfterDoor = false;
        IS_MONITORING_WINDOW = false;
        IS_REVERSE_MONITORING_WINDOW = false;
        // With no tail, NextPiece cannot run until StartupPieces lays new track.
        _lastSPI = null;
    }
}
