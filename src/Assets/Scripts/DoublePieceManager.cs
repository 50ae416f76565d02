/*
 * Builds and tears down the two-lane ("double") section of an endless track out of pooled piece
 * prefabs. Initialization fills the recyclers and lists, and it must run before anything else here
 * uses them. ReplacePreAndFirstWithDouble starts a section from two single pieces. Each
 * NextDoublePiece call then picks a piece type (normal, left, right or groove) and FetchNextPiece
 * places and links it after _lastSPI. Pieces form a chain through their PRE_PIECE and POST_PIECE
 * links; the Free methods walk that chain to send pieces back to their pools. A connector door,
 * reached through ConnectDoubleToSingle, hands the track back to SinglePieceManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DoublePieceManager : MonoBehaviour
{
    /// <summary>
    /// Singleton handle, set in Awake; if more than one instance wakes, the last one to wake wins.
    /// </summary>
    public static DoublePieceManager    Instance;

    /// <summary>
    /// Marker moved to the spot of the newest piece freed by FreeMyPrePre, so other code can read
    /// where the freed stretch of track ended.
    /// </summary>
    public Transform                    BackOutOfRangeTransform;
    private List<GameObject>            _doublePieceList;
    private List<GameObject>            _walllist;
    private int                         _theme;
    private string                      str = string.Empty;
    private string                      str2 = string.Empty;
    /// <summary>
    /// World distance between the origins of two consecutive pieces; FetchNextPiece multiplies the
    /// forward and right offsets by it.
    /// </summary>
    private float                       _pieceLength                    = 19.84f;
    /// <summary>
    /// Number of NextDoublePiece calls left before a connector door is placed; it is decremented
    /// once per call that gets past the lock and door checks.
    /// </summary>
    private int                         _connectorCounter               = 5;
    /// <summary>
    /// When set, the next normal piece is pushed 5 piece lengths forward instead of 1, which leaves
    /// room for the door placed at a theme change; it is cleared once used.
    /// </summary>
    private bool                        _extraOffsetAfterDoor;
    private bool                        isPreDetermind;//Test
    /// <summary>
    /// Piece ids queued for upcoming calls; a groove run pushes its remaining length here, and the
    /// queue is popped before any random choice is made.
    /// </summary>
    private Stack<int>                  _preDefinedPieceStack;
    private Stack<int>                  testPieceStack;
    /// <summary>
    /// Pools indexed [theme, piece id], where piece ids are 0 normal, 1 left, 2 right, 3 groove;
    /// Initialization only fills themes 1 to 3, so row 0 stays null.
    /// </summary>
    private ObjectRecycler[,]           _doubleStageRecyclers;
    /// <summary>
    /// Wall pools indexed by theme, which is also the number in each wall prefab's name that
    /// RecycleWall parses back.
    /// </summary>
    private ObjectRecycler[]            _stageWallRecyclers;

    /// <summary>
    /// Tail of the chain: the piece that the next piece gets attached to.
    /// </summary>
    private StagePieceInfo              _lastSPI;

    //===========================================================
    //	<GUI>
    //===========================================================
    private void OnGUI()
    {
        // Draws the two debug strings at fixed screen positions on every GUI pass.
        GUI.Label(new Rect(150, 10, 150, 50), str);
        GUI.Label(new Rect(150, 60, 150, 50), str2);
    }

    //=============
    //Set Test
    private void PredetermindStack()
    {
        // Stack popped in NextDoublePiece after the main choice, so any id pushed here overrides
        // the chosen piece type.
        testPieceStack = new Stack<int>();

        isPreDetermind = true;
    }
    
    //--------
    public bool IS_NEXT_PIECE_LOCKED
    { get; set; }
    //===========================================================
    //	<Instantiation>
    //===========================================================
    //--------
    private void Awake()
    {
        // Only the handle is set here; pools are built later in Initialization, so other scripts
        // can reach Instance before the pools exist.
        Instance = this;
    }
    //--------
    public void Initialization()
    {
        // 4x4 grid sized so that theme ids and piece ids can index it directly.
        _doubleStageRecyclers 				= new ObjectRecycler[4,4];
        Texture2D forestTexture 			= GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D;
        Texture2D decorationTexture			= GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D;
		GameObject prefabDouble;

        //Arena
        prefabDouble 						= Resources.Load("_Stages/Double/1/0") as GameObject;
		// Puts the shared texture onto a named child mesh of the loaded prefab, so every pooled
		// copy shows it; FindChild returns null if that child name is not in the prefab.
		prefabDouble.transform.FindChild("polySurface572").renderer.material.SetTexture("_MainTex", decorationTexture);
        // Normal (0) and groove (3) pieces get 10 pooled copies each, while turn pieces (1 and 2)
        // get one copy, because a turn locks the track until the section ends.
        _doubleStageRecyclers[1, 0]			= new ObjectRecycler(prefabDouble, 10);

        prefabDouble 						= Resources.Load("_Stages/Double/1/1") as GameObject;
		prefabDouble.transform.FindChild("polySurface723").renderer.material.SetTexture("_MainTex", decorationTexture);
        _doubleStageRecyclers[1, 1]			= new ObjectRecycler(prefabDouble, 1);

        prefabDouble 						= Resources.Load("_Stages/Double/1/2") as GameObject;
		prefabDouble.transform.FindChild("polySurface684").renderer.material.SetTexture("_MainTex", decorationTexture);
        _doubleStageRecyclers[1, 2]			= new ObjectRecycler(prefabDouble, 1);

        prefabDouble 						= Resources.Load("_Stages/Double/1/3") as GameObject;
		prefabDouble.transform.FindChild("polySurface578").renderer.material.SetTexture("_MainTex", decorationTexture);
        _doubleStageRecyclers[1, 3]			= new ObjectRecycler(prefabDouble, 10);

        //Forest
        prefabDouble 						= Resources.Load("_Stages/Double/2/0") as GameObject;
		prefabDouble.transform.FindChild("polySurface676").renderer.material.SetTexture("_MainTex", forestTexture);
        _doubleStageRecyclers[2, 0]			= new ObjectRecycler(prefabDouble, 10);

        prefabDouble 						= Resources.Load("_Stages/Double/2/1") as GameObject;
		prefabDouble.transform.FindChild("polySurface657").renderer.material.SetTexture("_MainTex", forestTexture);
        _doubleStageRecyclers[2, 1]			= new ObjectRecycler(prefabDouble, 1);

        prefabDouble 						= Resources.Load("_Stages/Double/2/2") as GameObject;
		prefabDouble.transform.FindChild("polySurface658").renderer.material.SetTexture("_MainTex", forestTexture);
        _doubleStageRecyclers[2, 2]			= new ObjectRecycler(prefabDouble, 1);

        prefabDouble 						= Resources.Load("_Stages/Double/2/3") as GameObject;
		prefabDouble.transform.FindChild("polySurface675").renderer.material.SetTexture("_MainTex", forestTexture);
        _doubleStageRecyclers[2, 3]			= new ObjectRecycler(prefabDouble, 10);

        //Desert
        prefabDouble 						= Resources.Load("_Stages/Double/3/0") as GameObject;
		prefabDouble.transform.FindChild("polySurface695").renderer.material.SetTexture("_MainTex", forestTexture);
        _doubleStageRecyclers[3, 0]			= new ObjectRecycler(prefabDouble, 10);

        prefabDouble 						= Resources.Load("_Stages/Double/3/1") as GameObject;
		prefabDouble.transform.FindChild("polySurface718").renderer.material.SetTexture("_MainTex", forestTexture);
        _doubleStageRecyclers[3, 1]			= new ObjectRecycler(prefabDouble, 1);

        prefabDouble 						= Resources.Load("_Stages/Double/3/2") as GameObject;
		prefabDouble.transform.FindChild("polySurface719").renderer.material.SetTexture("_MainTex", forestTexture);
        _doubleStageRecyclers[3, 2]			= new ObjectRecycler(prefabDouble, 1);

        prefabDouble 						= Resources.Load("_Stages/Double/3/3") as GameObject;
		prefabDouble.transform.FindChild("polySurface722").renderer.material.SetTexture("_MainTex", forestTexture);
        _doubleStageRecyclers[3, 3]			= new ObjectRecycler(prefabDouble, 10);	
		
		//walls===============================
		_stageWallRecyclers					= new ObjectRecycler[4];
        // Theme 0 wall is pooled as loaded, with no texture change.
        _stageWallRecyclers[0]				= new ObjectRecycler(Resources.Load("_Stages/Double/Wall/0") as GameObject, 1);

        prefabDouble						= Resources.Load("_Stages/Double/Wall/1") as GameObject;
		// Wall prefabs take the texture on their first child rather than on a named child.
		prefabDouble.transform.GetChild(0).renderer.material.SetTexture("_MainTex", decorationTexture);
        _stageWallRecyclers[1]				= new ObjectRecycler(prefabDouble, 1);
        
        prefabDouble						= Resources.Load("_Stages/Double/Wall/2") as GameObject;
		prefabDouble.transform.GetChild(0).renderer.material.SetTexture("_MainTex", forestTexture);
        _stageWallRecyclers[2]				= new ObjectRecycler(prefabDouble, 1);
        
        prefabDouble						= Resources.Load("_Stages/Double/Wall/3") as GameObject;
		prefabDouble.transform.GetChild(0).renderer.material.SetTexture("_MainTex", forestTexture);
        _stageWallRecyclers[3]				= new ObjectRecycler(prefabDouble, 1);
		//====================================

        _doublePieceList 					= new List<GameObject>();
        _walllist 							= new List<GameObject>();
        // Reset here as well as in ResetToDefault, so any groove queue left over from before
        // Initialization is dropped.
        _preDefinedPieceStack				= new Stack<int>();		
	}
    //===========================================================
    //	<Replace Single To Double>
    //===========================================================
    //-----
    public void ConnectDoubleToSingle()
    {
        // SinglePieceManager replaces the last double piece and the piece before it with single
        // pieces. This has to come before the frees below, because FreeMe clears PRE_PIECE and the
        // next line reads _lastSPI.PRE_PIECE.
        SinglePieceManager.Instance.ReplacePreAndFirstWithSingle(_theme, _lastSPI);
        FreeMe(_lastSPI.PRE_PIECE.GetComponent<StagePieceInfo>());

        // _lastSPI is freed last, which leaves the field pointing at a piece that is already back
        // in the pool until ReplacePreAndFirstWithDouble or ResetToDefault sets it again.
        FreeMe(_lastSPI);

        // Makes the first normal piece after the door sit 5 piece lengths ahead, and unlocks piece
        // placement.
        _extraOffsetAfterDoor = true;
        IS_NEXT_PIECE_LOCKED = false;

        //Means - on StageCleaner Assigned
        if (ObstacleManager.Instance.GetObstacleCounter() == 1)
        {
            // An obstacle count of exactly 1 is moved to 2.
            ObstacleManager.Instance.IncrementObstacleCounter(1);
        }
    } //End ConnectDoubleToSingle
    
    //==============================
    //Start
    //---
    public void ReplacePreAndFirstWithDouble(int themeId, StagePieceInfo firstSPI)
    {
        // Saved so that later pieces, walls and door hand-offs use the same theme row.
        _theme                                              = themeId;
        //--------
        //--Frist
        GameObject pieceOne                                 = _doubleStageRecyclers[themeId, 0].NEXT_FREE;
        // The two new normal pieces take the exact position and rotation of the single piece and
        // its predecessor, so the swap does not move the track.
        pieceOne.transform.position                         = firstSPI.PRE_PIECE.position;
        pieceOne.transform.rotation                         = firstSPI.PRE_PIECE.rotation;
        _doublePieceList.Add(pieceOne);

        GameObject pieceTwo                                 = _doubleStageRecyclers[themeId, 0].NEXT_FREE;
        pieceTwo.transform.position                         = firstSPI.MY_TRANSFORM.position;
        pieceTwo.transform.rotation                         = firstSPI.MY_TRANSFORM.rotation;
        _doublePieceList.Add(pieceTwo);
        //--------

        //--Frist
        pieceOne.GetComponent<StagePieceInfo>().IS_FREE     = false;
        // The pair becomes a chain of its own: pieceOne has no predecessor and pieceTwo has no
        // successor, which cuts it off from the single pieces it replaced.
        pieceOne.GetComponent<StagePieceInfo>().PRE_PIECE   = null;
        pieceOne.GetComponent<StagePieceInfo>().POST_PIECE  = pieceTwo.transform;

        pieceTwo.GetComponent<StagePieceInfo>().IS_FREE     = false;
        pieceTwo.GetComponent<StagePieceInfo>().PRE_PIECE   = pieceOne.transform;
        pieceTwo.GetComponent<StagePieceInfo>().POST_PIECE  = null;

        // New pieces are attached after pieceTwo from here on.
        _lastSPI                                            = pieceTwo.GetComponent<StagePieceInfo>();
        //--21/04/2014 Add
        _extraOffsetAfterDoor                               = true;
        IS_NEXT_PIECE_LOCKED                                = false;
        // Drops any groove queue left from an earlier double section so the new one does not start
        // mid-groove.
        if (_preDefinedPieceStack.Count > 0)
            _preDefinedPieceStack.Clear();//Sometimes!!! - maybe back from double theme
    }//End ReplacePreAndFirstWithDouble
    //==============================
    
    //===========================================================
    //	<Navigation>
    //===========================================================
    //--------
    public void NextDoublePiece(int total, float withXOffSet)
    {
        // Runs only on the first call, creating the override stack.
        if (!isPreDetermind)
            PredetermindStack();

        // After a turn piece or a door request, no piece is placed until something clears the
        // lock.
        if (IS_NEXT_PIECE_LOCKED) return;		
		
        // iPath stays 0 (normal) when the queue is empty and total is not 1, so only single-piece
        // requests are randomized.
        int iPath                       = 0;
        int lastPath                    = _lastSPI.PIECE_ID;
        float factorX                   = 0;

        float factorZ                   = 0;
        float fixedY                    = 0;
        

        Quaternion newRot               = Quaternion.identity;
				
		if (_preDefinedPieceStack.Count > 0)
		{			
            // A queued groove id wins over random selection, which keeps a groove run going until
            // its queue is empty.
            iPath                       = _preDefinedPieceStack.Pop();
		}
        else
        {			
            if (total == 1)
            {
                int retry               = 5;
                iPath                   = UnityEngine.Random.Range(0, 4);
                // Rerolls up to 5 times when the roll repeats the turn just taken. Example:
                // lastPath 1 and a roll of 1 gives a reroll, while a roll of 2 is kept; after 5
                // rerolls the last value is used as it is.
                while ((iPath == lastPath) && ((lastPath == 1) || (lastPath == 2)) && 
                ((iPath == 1) || (iPath == 2)) && (retry > 0))
                {
                    iPath               = UnityEngine.Random.Range(0, 4);
				    retry--;
			    }
		    }

          
            // A groove may only continue through the queue; a random groove right after a groove
            // becomes a normal piece.
            if((lastPath == 3) && (iPath == 3))
                iPath                   = 0;
        }//Else
        //========
        if (_connectorCounter == 0)
        {
            // The counter has run out, so the track moves toward a connector door, which is only
            // placed after a normal piece.
            if (lastPath == 0)
            {				
                if (_lastSPI.OBSTACLES_HOLDER.childCount > 0)
                {
                    // The last piece has obstacles on it, so another normal piece is forced. The
                    // counter goes to 1 here and back to 0 on the decrement below, so the door is
                    // tried again on the next call.
                    iPath               = 0;
                    _connectorCounter   += 1;
                }
                else
                {
                    // Integer Random.Range leaves out its upper bound, so the counter resets to 5.
                    _connectorCounter   = UnityEngine.Random.Range(5, 6);
                    IS_NEXT_PIECE_LOCKED= true;
                    // The door is asked for at the end of the last piece, using the single-track
                    // theme id; the call returns early so no piece is placed while the door is in
                    // progress.
                    DoorManager.Instance.FetchConnectorDoor(SinglePieceManager.Instance.SINGLE_THEME.THEME_ID, _lastSPI.MY_TRANSFORM, ChangeThemeAreaTrigger.DoorFunc.DoubleConnection);
                    return;
                }
            }
            else
            {
                // In the middle of a groove run with more than 3 queued pieces, the door is put
                // off until near the end of the run. Example: 12 queued gives a counter of 10,
                // which the decrement below makes 9.
                if((iPath == 3) && (lastPath == 3) && (_preDefinedPieceStack.Count > 3))
                {
                    _connectorCounter   = _preDefinedPieceStack.Count - 2;
                }
                else
                {
                    // Anything else is turned into a normal piece, and the net counter stays 0, so
                    // the door check repeats on the next call.
                    iPath               = 0;
                    _connectorCounter   += 1;
                }
            }
        }
        _connectorCounter               -= 1;
        //======
        //check for wall
        if ((lastPath == 3) && (iPath == 0))
        {
            FetchWall();
        }

        if (testPieceStack.Count > 0)
            iPath                       = testPieceStack.Pop();

        //====================
        switch (iPath)
        {
            case 0://Normal
                // Normal pieces keep the heading of the last piece; factorZ and factorX, in piece
                // lengths, choose where the new piece starts.
                newRot                  = _lastSPI.MY_TRANSFORM.rotation;
                if (withXOffSet == 0)
                {
                    // After a turn piece the new piece starts 2 lengths ahead, which is about 39.7
                    // units.
                    if ((lastPath == 1) || (lastPath == 2))
                        factorZ         =  2f;
                    else
                    {
                        if(_extraOffsetAfterDoor)
                        {
                            factorZ     = 5f;
                            _extraOffsetAfterDoor = false;
                        }
                        else
                            factorZ     =  1f;
                    }
                }
                else
                {
                    // With a side offset, a piece after a turn goes 3.465 lengths forward and
                    // 1.465 lengths sideways, against the sign of withXOffSet. Example: a positive
                    // offset gives factorX -1.465, about 29.1 units to the left of the turn piece.
                    if ((lastPath == 1) || (lastPath == 2))
                        factorZ         =  3.465f;
                    else
                    {
                        if(_extraOffsetAfterDoor)
                        {
                            factorZ     = 5f;
                            _extraOffsetAfterDoor = false;
                        }
                        else
                            factorZ     =  1f;
                    }
                    
                    if (withXOffSet > 0 )
                    {
                        if ((lastPath == 1) || (lastPath == 2))
                            factorX     = -1.465f;        
                        else
                            factorX     = 0;
                    }
                    else if (withXOffSet < 0)
                    {
                        if ((lastPath == 1) || (lastPath == 2))
                            factorX     = 1.465f;
                        else
                            factorX     = 0;
                    }
                }//Else
                break;
            //----
            case 1://Left
                // Turns rotate 90 degrees about Y from the last heading and lock further pieces,
                // so at most one turn is placed before the lock is cleared elsewhere.
                newRot                  = Quaternion.Euler(0,_lastSPI.MY_TRANSFORM.eulerAngles.y + 90f, 0);
                IS_NEXT_PIECE_LOCKED    = true;
                factorZ                 = 2f;
                break;
            //----
            case 2://Right
                newRot                  = Quaternion.Euler(0,_lastSPI.MY_TRANSFORM.eulerAngles.y - 90f, 0);
                IS_NEXT_PIECE_LOCKED    = true;
                factorZ                 = 2f;
                break;

            case 3://Groove
                newRot                  = _lastSPI.MY_TRANSFORM.rotation;
                // Only the first piece of a groove run pushes the rest of the run and chooses its
                // height; later groove pieces just follow 1 length ahead.
                if (lastPath != 3)
                {
                    if ((lastPath == 1) || (lastPath == 2))
                        factorZ         = 2f;
                    else
                        factorZ         =  1f;

                    // Queues 10 to 19 more groove pieces, because the integer range leaves out 20.
                    int rangeCalc       = UnityEngine.Random.Range(10, 20);
                    for (int i = 0; i < rangeCalc; i++)
                    {
                        _preDefinedPieceStack.Push(iPath);
                    }

                    int rangeCalc2      = UnityEngine.Random.Range(0, 2);
                    // About half of all runs start 13.44 units lower and raise the obstacle
                    // counter. Later pieces in the run are placed from the previous piece's
                    // position, so they stay at that lower height.
                    if (rangeCalc2 == 1)
                    {
                        fixedY          = -13.44f;
                        ObstacleManager.Instance.IncrementObstacleCounter(1);
                    }
                    else
                    {
                        fixedY          = 0;
                    }
                }
                else
                {
                    factorZ             = 1f;
                }
                break;
        }
        // The pool is chosen by the current theme and the final iPath, so any override applied
        // above also decides which prefab is used.
        FetchNextPiece(_doubleStageRecyclers[_theme, iPath], total, newRot, factorX, factorZ, fixedY);
    }//End NextDoublePiece
    //--------
    private void FetchNextPiece(ObjectRecycler recycler, int total, Quaternion rotation, float extraFactorX, float extraFactorZ, float yOffset)
    {
        // Places total pieces one after another, and each new piece becomes _lastSPI for the next
        // pass of the loop.
        for (int i = 0; i < total; i++)
        {
            GameObject newPiece                                 = recycler.NEXT_FREE;
            Transform newPieceTransform                         = newPiece.transform;

            // A destroyed or missing tail transform stops the game by setting timeScale to 0,
            // after logging the tail's details.
            if (!_lastSPI.MY_TRANSFORM)
            {
                Debug.Log("Error!!! : _lastSPI.MY_TRANSFORM");
                Debug.Log(_lastSPI.name);
                Debug.Log(_lastSPI.PIECE_ID);
                Debug.Log(_lastSPI.gameObject.name);
                Time.timeScale = 0;
                return;
            }
            //-----
            //Set Position
            newPieceTransform.position                          = _lastSPI.MY_TRANSFORM.position
                                                                + _lastSPI.MY_TRANSFORM.forward * _pieceLength * extraFactorZ
                                                                + _lastSPI.MY_TRANSFORM.right * _pieceLength * extraFactorX;
            
            // yOffset is added to the height on every pass of the loop, unlike the forward and
            // side factors, which are only used for the first piece.
            newPieceTransform.position                          = new Vector3(newPieceTransform.position.x, newPieceTransform.position.y + yOffset, newPieceTransform.position.z);
            newPieceTransform.rotation                          = rotation;

            //-----			
            extraFactorZ                                        = 1f;
            extraFactorX                                        = 0;
            //-----
            //Set Parent
            _lastSPI.POST_PIECE                                 = newPieceTransform;
            //-----
            //Edit SPI
            newPiece.GetComponent<StagePieceInfo>().IS_FREE     = false;
            newPiece.GetComponent<StagePieceInfo>().PRE_PIECE   = _lastSPI.MY_TRANSFORM;            
            //-----
            _lastSPI                                            = newPiece.GetComponent<StagePieceInfo>();
            _doublePieceList.Add(newPiece);
            //-----
            //Set Obstacle
            if (_lastSPI.OBSTACLES_COL)
            {
                // Obstacles, coins and power-ups are set up only when the piece has the matching
                // collider; obstacles also get the piece's RECYCLE_ID.
                ObstacleManager.Instance.SetupDoubleObstacles(_lastSPI.OBSTACLES_COL, _lastSPI.OBSTACLES_HOLDER, _lastSPI.RECYCLE_ID);
            }
            //-----
            //Set Coin
            if (_lastSPI.COINS_COL)
                CoinManager.Instance.SetupCoins(_lastSPI.COINS_COL, _lastSPI.COINS_HOLDER);	
			//-----
			//POWER UP Test
			if (_lastSPI.POWERUP_COL)
			{
				PowerUpManager.Instance.SetupPowerUp(_lastSPI.POWERUP_COL, _lastSPI.POWERUP_HOLDER);
			}
        }//For Do
    }//End Fetch
    //==============================
    //--------
    //==============================
    public void FreeMyPrePre(StagePieceInfo firstSPI)
    {
        // Needs firstSPI to have at least two pieces behind it; otherwise GetComponent is called
        // on a null link.
        StagePieceInfo prePieceSPI                      = firstSPI.PRE_PIECE.GetComponent<StagePieceInfo>();
        StagePieceInfo prePrePieceSPI                   = prePieceSPI.PRE_PIECE.GetComponent<StagePieceInfo>();

        //Set back out of Range
        BackOutOfRangeTransform.position                = prePrePieceSPI.MY_TRANSFORM.position;
        BackOutOfRangeTransform.rotation                = prePrePieceSPI.MY_TRANSFORM.rotation;

        // Frees the piece two steps back and every piece behind it, then cuts the remaining
        // backward link so the chain starts at prePieceSPI.
        FreeBackwardRecursively(prePrePieceSPI);

        prePieceSPI.PRE_PIECE                           = null;

        //2013-09-03
        if (_lastSPI.DEMON_COL && (_doublePieceList.Count > 5))
        {
            // Demons are only fetched when more than 5 double pieces are active and the tail piece
            // has a demon collider.
            DemonManager.Instance.FetchDemon(_lastSPI.DEMON_COL, _lastSPI.INCUBATED_DEMONS_LIST);
        }
    }//-------------------------------------------
    /// <summary>
    /// Recurses to the oldest piece first, so pieces are freed from oldest to newest; the depth of
    /// the call stack grows with the length of the chain behind targetSPI.
    /// </summary>
    private void FreeBackwardRecursively(StagePieceInfo targetSPI)
    {
        if (targetSPI.PRE_PIECE)
            FreeBackwardRecursively(targetSPI.PRE_PIECE.GetComponent<StagePieceInfo>());

        FreeMe(targetSPI);
    }
    //========
    private void FreeForwardRecursively(StagePieceInfo targetSPI)
    {
        // Mirror of the backward walk: it reaches the newest piece first and frees from the front
        // back to targetSPI.
        if (targetSPI.POST_PIECE)
            FreeForwardRecursively(targetSPI.POST_PIECE.GetComponent<StagePieceInfo>());

        FreeMe(targetSPI);
    }
    //==============================
    private void FreeMe(StagePieceInfo targetSPI)
    {
        // Incubated demons are told to go idle before the piece is reset.
        CheckIncubatedDemons(targetSPI.INCUBATED_DEMONS_LIST);
        targetSPI.ResetToDefault();

        targetSPI.IS_FREE                               = true;
        // Clearing both links makes a pooled piece start with no neighbours the next time it is
        // used.
        targetSPI.PRE_PIECE                             = null;
        targetSPI.POST_PIECE                            = null;

        if (targetSPI.OBSTACLES_HOLDER)
            ObstacleManager.Instance.RecycleDoubleObstacles(targetSPI.OBSTACLES_HOLDER, targetSPI.RECYCLE_ID);


        StageManager.Instance.CleanPiece(targetSPI);

        // Goes back to the pool that made it, picked by [RECYCLE_ID, PIECE_ID], so both values
        // must stay within 0 to 3.
        _doubleStageRecyclers[targetSPI.RECYCLE_ID, targetSPI.PIECE_ID].freeObject(targetSPI.GAME_OBJECT);
        // Removing the piece from the list is what lets the loop in ResetToDefault finish.
        _doublePieceList.Remove(targetSPI.GAME_OBJECT);
    }
    //==============================
    private void FreeAll(StagePieceInfo firstSPI)
    { 
        //firstSPI		
        FreeMyPrePre(firstSPI);

        // Frees everything after firstSPI as well, leaving firstSPI alone as the new tail; it
        // needs firstSPI to have a POST_PIECE.
        FreeForwardRecursively(firstSPI.POST_PIECE.GetComponent<StagePieceInfo>());
        firstSPI.POST_PIECE                             = null;
        _lastSPI                                        = firstSPI;
    }
    //===========================================================
    //	ANOTHER
    //===========================================================
    private void CheckIncubatedDemons(List<Demon> inDemonList)
    {
        // An empty list does nothing, and the list itself must not be null.
        if (inDemonList.Count > 0)
        {
            foreach (Demon demon in inDemonList)
            {
                demon.AmIIdle();
            }
        }
    }
    //===========================================================
    //	<Wall>
    //===========================================================
    private void FetchWall()
    {
        GameObject newPiece                         = _stageWallRecyclers[_theme].NEXT_FREE;
        Transform newPieceTransform                 = newPiece.transform;

        // Placed 10 units forward and 12 units up from the last piece, with the same rotation.
        newPieceTransform.position                  = _lastSPI.MY_TRANSFORM.position + _lastSPI.MY_TRANSFORM.forward * 10f + _lastSPI.MY_TRANSFORM.up * 12f;
        newPieceTransform.rotation                  = _lastSPI.MY_TRANSFORM.rotation;

        _walllist.Add(newPiece);
    }
    //------
    public GameObject FetchDecorationWall()
    {
        // Same placement as FetchWall, but the wall is returned so the caller can handle it; it is
        // still tracked for RecycleWall and ResetToDefault.
        GameObject newPiece                         = _stageWallRecyclers[_theme].NEXT_FREE;
        Transform newPieceTransform                 = newPiece.transform;

        newPieceTransform.position                  = _lastSPI.MY_TRANSFORM.position + _lastSPI.MY_TRANSFORM.forward * 10f + _lastSPI.MY_TRANSFORM.up * 12f;
        newPieceTransform.rotation                  = _lastSPI.MY_TRANSFORM.rotation;

        _walllist.Add(newPiece);
        return newPiece;
    }
    //-------------------------------------------
    //-------------------------------------------
    public void RecycleWall(GameObject wall)
    {
        // Unity adds "(Clone)" to the names of instantiated copies; with it removed, the name must
        // be the pool index, otherwise Convert.ToInt32 throws a FormatException.
        int facetId                                 = System.Convert.ToInt32(wall.name.Replace("(Clone)", string.Empty));
        _stageWallRecyclers[facetId].freeObject(wall);
        _walllist.Remove(wall);
    }
    //===========================================================
    //	<Get/Set>
    //===========================================================
    //--------
    public List<GameObject> GetDoublePieceList()
    {
        // The list itself is returned, not a copy, so a caller that changes it changes this
        // manager's tracking.
        return _doublePieceList;
    }
    //--------
    public StagePieceInfo GetLastSPI()
    {
        return _lastSPI;
    }
    //===========================================================
    //	<Reset>
    //===========================================================
    //------
    public void ResetToDefault()
    {
        IS_NEXT_PIECE_LOCKED				= false;
        // Always frees element 0; FreeMe removes it from the list, so the loop stops once every
        // piece is back in its pool.
        while(_doublePieceList.Count > 0)
        {
            FreeMe(_doublePieceList[0].GetComponent<StagePieceInfo>());
        }

        while(_walllist.Count > 0)
        {
            // RecycleWall removes each wall from _walllist, so the list shrinks on every pass.
            RecycleWall(_walllist[0]);
        }

        _preDefinedPieceStack.Clear();
        // Integer Random.Range leaves out its upper bound, so this is 5.
        _connectorCounter				= UnityEngine.Random.Range(5, 6);
		_extraOffsetAfterDoor			= false;
        // NextDoublePiece reads _lastSPI, so ReplacePreAndFirstWithDouble has to run again before
        // the next double piece is placed.
        _lastSPI 						= null;
    }
}
//##
