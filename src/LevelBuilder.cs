/*
 * Generates a grid maze level and spawns everything in it. A float map records a random-walk main
 * path of whole-number room indices from 1 to m_Room + 1, and side branches get fractional
 * indices. Room objects are kept both in m_RoomList and in the m_RoomRef grid. InitLevel drives
 * DoMaze, which fills the map and then instantiates, in order, room prefabs chosen by which
 * neighbours connect, the player, segment doors, the boss door, breakables, trees and a forest
 * ring around the occupied cells. Every world position comes from a cell as cell * mRoomSize +
 * mRoomSize / 2 under this object's transform. At runtime the class tracks remaining enemies and
 * enchantables, and emptying either list opens the boss door and starts the end sequences through
 * delayed Invoke calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelBuilder : Singleton<LevelBuilder> {
	protected static bool m_DontDestroyOnLoad = false;

	/// <summary>
	/// Maze grid indexed [x][y]. 0 is an empty cell, whole numbers are main-path steps in walk
	/// order, and values such as 3.1 or 3.2 are side-branch cells grown from main room 3. Room
	/// shapes and door sides are decided by reading these values.
	/// </summary>
	private float[][] mLevelMap;

	private LevelInfoManager.LevelInfo m_CurrentLevelInfo;

	public LevelInfoManager.LevelInfo Info {
		get {
			return m_CurrentLevelInfo;
		}
	}
	
	/// <summary>
	/// Multiplier on the attempt budget of CreateSecondaryPath: with m_SidePath 3 it tries up to 15
	/// times to grow a branch before giving up.
	/// </summary>
	private int mMaxLoopBeforeForfeit = 5;
	/// <summary>
	/// Edge length of one grid cell in local units; with 4, cell (2, 3) is centred at x 10, z 14.
	/// </summary>
	public float mRoomSize = 4;

	/// <summary>
	/// Index of the last room placed by the main walk; CreateStartPos sets it to 1 and
	/// CreateExpeditionPath raises it until it reaches m_Room + 1.
	/// </summary>
	private int mCurrentIndex;
	/// <summary>
	/// Grid cell of the walk's head, moved one step for each new main room.
	/// </summary>
	private int mCurrentPosX, mCurrentPosY;
	
	/// <summary>
	/// Every generated Room in creation order; entry 0 is the start room, which CreatePlayer relies
	/// on.
	/// </summary>
	private List<Room> m_RoomList;

	public CameraController oCamera;

	/// <summary>
	/// Room prefab tables, one per opening pattern; CreateRoom draws a random entry from the table
	/// that matches a room's connected sides, so each table needs at least one entry.
	/// </summary>
	public GameObject[] Door1_Room_Down;
	public GameObject[] Door1_Room_Up;
	public GameObject[] Door1_Room_Left;
	public GameObject[] Door1_Room_Right;
	public GameObject[] Door2_Room_Corner_DL;
	public GameObject[] Door2_Room_Corner_DR;
	public GameObject[] Door2_Room_Corner_UL;
	public GameObject[] Door2_Room_Corner_UR;
	public GameObject[] Door2_Room_Straith_LR;
	public GameObject[] Door2_Room_Straith_UD;
	public GameObject[] Door2_Room_Straith_Joust;
	public GameObject[] Door3_Room_T;
	public GameObject[] Door3_Room_D;
	public GameObject[] Door3_Room_L;
	public GameObject[] Door3_Room_R;
	public GameObject[] Door4_Room;
	public GameObject oForestTile;
	public GameObject oEmptyTile;
	/// <summary>
	/// Cell that gets the empty tile instead of forest in CreateForest; the default -2 lies outside
	/// the scanned range of -1 to m_MazeSize, so no cell matches unless it is changed.
	/// </summary>
	public int mJoustExitX = -2;
	public int mJoustExitY = -2;
	private float m_EmptyTileRotate;

	[HideInInspector] public PlayerController oPlayer;
	/// <summary>
	/// Room objects by cell, indexed [x][y] like mLevelMap, and null where the map holds 0.
	/// </summary>
	[HideInInspector] public Room[][] m_RoomRef;
	[HideInInspector] public List<Door> m_DoorRef;
	[HideInInspector] public List<MovingObject> m_EnemyRef;
	[HideInInspector] public List<Enchantable> m_Enchantable;

	/// <summary>
	/// Raised once for each enemy room that CreateDoor assigns.
	/// </summary>
	[HideInInspector] public int mTotalEnemy;
	[HideInInspector] public int mCoinThisLevel;
	/// <summary>
	/// Set by CreateBossDoor; KillEnemy and the end sequences open it.
	/// </summary>
	[HideInInspector] public Door mBossDoor;

	/// <summary>
	/// The level description is stored before DoMaze because every generation step reads it through
	/// Info; input detection is switched on only after the maze is built.
	/// </summary>
	public void InitLevel(LevelInfoManager.LevelInfo i_Info) {
		m_CurrentLevelInfo = i_Info;
		DoMaze ();
		InputManager.Instance.DetectionEnable = true;
	}
	// Use this for initialization
	public void Start () {
		// Picks the level to build from the test setting or from the current progression level and
		// passes it to LevelInfoManager.GetLevelInit, after resetting the level's coin count.
		mCoinThisLevel = 0;
		int mLevelIndex = 0;

		if (ProgressionManager.Instance.m_TestMode)
		{
			Debug.Log("Level build : !!!TEST MODE!!!");
			mLevelIndex = LevelInfoManager.Instance.m_TestLevel;
		}
		else
		{
			Debug.Log("Level build : !!!PROGRESSION MODE!!!");
			mLevelIndex = ProgressionManager.Instance.m_CurrentLevel;
		}
		LevelInfoManager.Instance.GetLevelInit(mLevelIndex);
	}
	
	/// <summary>
	/// Runs the generation steps in a fixed order. The map and start cell must exist before the
	/// main walk, branches need main rooms to grow from, prefabs need the finished map to choose
	/// their shape, and the player, doors and spawners need the instantiated rooms. When the walk
	/// gets stuck, CreateExpeditionPath has already rebuilt the whole level by calling DoMaze
	/// again, so its false result makes this outer call skip the rest instead of building twice.
	/// </summary>
	void DoMaze(){		
		// A fresh list is needed on each attempt because a retry discards the rooms of the failed
		// walk.
		m_RoomList = new List<Room>();

		CreateEmptyMaze();

		CreateStartPos();

		if(CreateExpeditionPath()){
			CreateSecondaryPath();
			
			CreateRoom();
			CreatePlayer();
			//Display in debug window
			ShowMazeInDebug();
			
			//Door placement
			CreateDoor();
			CreateBossDoor();
			
			//Breakable Placement
			CreateBreakable();
			
			//Tree
			CreateTree();
			//Forest add
			
			CreateForest();
			
			// The camera follows the player made in CreatePlayer.
			oCamera.SetTarget(oPlayer._transform);
		}
	}
	
	/// <summary>
	/// Surrounds the maze with forest tiles. It scans one cell beyond each edge (-1 to m_MazeSize)
	/// and fills every empty or out-of-grid cell that has a room among its eight neighbours. For
	/// example, a lone room at (0, 0) gets tiles on the eight cells from (-1, -1) to (1, 1) around
	/// it.
	/// </summary>
	private void CreateForest(){
		bool bTileValid = false;
		bool bCloseToWall = false;
		Vector3 mRealPos = Vector3.zero;
		GameObject mTile = null;
		for(int h = -1; h <= m_CurrentLevelInfo.m_MazeSize; h++){
			for(int w = -1; w <= m_CurrentLevelInfo.m_MazeSize; w++){
				bTileValid = false;
				// In-grid cells with a non-zero map value are rooms and get no tile; cells outside
				// the grid always count as empty.
				if(h >= 0 && h < m_CurrentLevelInfo.m_MazeSize){
					if(w >= 0 && w < m_CurrentLevelInfo.m_MazeSize){
						if(mLevelMap[h][w]!= 0){
							bTileValid = true;
						}
					}else{
						bTileValid = false;
					}
				}else{
					bTileValid = false;
				}

				bCloseToWall = false;
				if(!bTileValid){
					for(int dX = -1; dX <= 1; dX++){
						for(int dY = -1; dY <= 1; dY++){
							// Neighbour checks skip positions outside the grid, so border-ring
							// cells only look at their in-grid neighbours.
							if(h + dX >= 0 && h + dX < m_CurrentLevelInfo.m_MazeSize && w + dY >= 0 && w + dY < m_CurrentLevelInfo.m_MazeSize){
								if(mLevelMap[h + dX][w + dY] != 0){
									bCloseToWall = true;

									// Forcing both counters to 1 ends both loops once a room is
									// found, because the next increments push them past the bound.
									dX = 1;
									dY = 1;
								}
							}
						}
					}
				}

				if(bCloseToWall){
					bool bIsJoustTile = false;
					if(h == mJoustExitX && w == mJoustExitY){
						bIsJoustTile = true;
						mTile = (GameObject)Instantiate(oEmptyTile);
					}else{
						mTile = (GameObject)Instantiate(oForestTile);
					}
					mTile.transform.parent = transform;
					
					// Same cell-to-position mapping as the rooms, so the tiles line up with the
					// room prefabs.
					mRealPos.x = h*mRoomSize+mRoomSize/2;
					mRealPos.z = w*mRoomSize+mRoomSize/2;
					mTile.transform.localPosition = mRealPos;
					if(bIsJoustTile){
						mTile.transform.localEulerAngles = new Vector3(0, m_EmptyTileRotate, 0);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns the player prefab from Resources in the first room of m_RoomList, the start cell of
	/// the main walk, and registers its cell with InitAbstract. In master-enchanting levels the
	/// player starts with segment 0's crystal count, and in that mode CreateDoor places no keys.
	/// </summary>
	private void CreatePlayer(){
		GameObject mPlayer = (GameObject)Instantiate(Resources.Load("Interactive/Player/PlayerCharacter"));
		oPlayer = mPlayer.GetComponent<PlayerController>();
		Room mRoom = m_RoomList[0];
		
		mPlayer.transform.parent = transform;
		
		PlaceMovingObjectInRoom(mRoom, mPlayer);
		
		oPlayer.InitAbstract(mRoom.m_Index, mPlayer.transform, mRoom.m_PositionX, mRoom.m_PositionY);

		if(Info.m_MasterEnchanting)
			oPlayer.KeyAtStart(Info.m_Segment[0].m_CrystalUse);
	}
	
	/// <summary>
	/// Puts an object on a random spawn point of the room, which must hold at least one point. The
	/// point is removed from oRandomPosList so later placements in the same room cannot reuse it.
	/// </summary>
	private void PlaceMovingObjectInRoom(Room _Room, GameObject oMovingObj){
		int rnd = UnityEngine.Random.Range(0,_Room._roomInfo.oRandomPosList.Count);
		Vector3 mPlayeRealPos = _Room._roomInfo.oRandomPosList[rnd].localPosition;
		Vector3 mPlayerPos = Vector3.zero;
		_Room._roomInfo.oRandomPosList.RemoveRange(rnd,1);

		Vector3 mRelativePos = Vector3.zero;
		
		// The stored point is in the unrotated frame of the room prefab, so it is turned by the
		// room's yaw: at 90 degrees a point (1, 2) becomes (2, -1). Angles other than the listed
		// ones leave the offset at zero, and the object lands at the room's centre.
		switch(Mathf.RoundToInt(_Room._transform.localEulerAngles.y))
			{
			case 0:
				mRelativePos.x = mPlayeRealPos.x;
				mRelativePos.z = mPlayeRealPos.z;
				break;
			case 90:
				mRelativePos.x = mPlayeRealPos.z;
				mRelativePos.z = -mPlayeRealPos.x;
				break;
			case 180:
				mRelativePos.x = -mPlayeRealPos.x;
				mRelativePos.z = -mPlayeRealPos.z;
				break;
			case -90:
			case 270:
				mRelativePos.x = -mPlayeRealPos.z;
				mRelativePos.z = mPlayeRealPos.x;
				break;
			}	
		// Cell centre plus the rotated offset; with mRoomSize 4, room (2, 3) and offset (1, -1)
		// give x 11, z 13.
		mPlayerPos.x = _Room.m_PositionX*mRoomSize+mRoomSize/2 + mRelativePos.x;
		mPlayerPos.z = _Room.m_PositionY*mRoomSize+mRoomSize/2 + mRelativePos.z;
		oMovingObj.transform.localPosition = mPlayerPos;
	}
	
	
	private void CreateBreakable(){
		foreach (Room _Room in m_RoomList) {
			// Random.Range with int bounds excludes the upper bound, so each room asks for 4 or 5
			// breakables.
			_Room.SpawnBreakable(UnityEngine.Random.Range(4,6));
		}
	}
	
	private void CreateTree(){
		foreach (Room _Room in m_RoomList) {
			// 2 or 3 trees per room, because of the same exclusive upper bound.
			_Room.SpawnTree(UnityEngine.Random.Range(2,4));
		}
	}
	
	public GameObject doInstanciate(string sObject){
		GameObject mObject = (GameObject)Instantiate(Resources.Load(sObject));
		return mObject;
	}

	/// <summary>
	/// Splits the main path into Info.m_Segment.Length segments. Each segment but the last ends at
	/// a door, and the last ends at the final room m_Room + 1. Within each segment it scatters the
	/// segment's keys (only without master enchanting) and picks rooms for enemies, copying the
	/// segment's sequence settings into them.
	/// </summary>
	private void CreateDoor(){
		float mLastIndex;
		List<Room> mListRoom;
		List<Room> mFullRoom;
		m_DoorRef = new List<Door>();
		m_Enchantable = new List<Enchantable> ();

		Room mRoomDoor, mRoomTemp, mEnemyRoom;
		Door mDoor;
		bool bDoorLeft = false;
		bool bDoorRight = false;
		bool bDoorUp = false;
		bool bDoorDown = false;
		Vector3 mRelativePos = Vector3.zero;
		Vector3 mRealDoorPos = Vector3.zero;

		// Index where the current segment starts; segment 0 starts at start room 1, and each later
		// segment starts at the previous segment's door room.
		mLastIndex = 1;
		for(int i = 0; i < Info.m_Segment.Length; i++){


			mListRoom = new List<Room>();
			mFullRoom = new List<Room>();


			bDoorLeft = false;
			bDoorRight = false;
			bDoorUp = false;
			bDoorDown = false;

			// Door spacing: with m_Room 10 and 3 segments, mStep is 3, so doors sit in rooms 4 and
			// 7 and the last segment runs up to room 11.
			int mStep = (int)Mathf.Floor((Info.m_Room) / Info.m_Segment.Length);
			int mDoorIndex = (i + 1) * mStep + 1;
			//Door
			if(i < (Info.m_Segment.Length - 1)){
				// The door's side is found by looking for the neighbour whose value is one less
				// than the door room, that is, the main room the walk came from.
				mRoomDoor = GetRoomAtIndex(mDoorIndex);
				mRoomDoor.bHaveDoor = true;
				if(mRoomDoor.m_PositionX + 1 < Info.m_MazeSize){
					if(mLevelMap[mRoomDoor.m_PositionX + 1][mRoomDoor.m_PositionY] + 1 == mRoomDoor.m_Index){
						bDoorRight = true;
					}
				}
				if(mRoomDoor.m_PositionX - 1 >= 0){
					if(mLevelMap[mRoomDoor.m_PositionX - 1][mRoomDoor.m_PositionY] + 1 == mRoomDoor.m_Index){
						bDoorLeft = true;
					}
				}
				if(mRoomDoor.m_PositionY + 1 < Info.m_MazeSize){
					if(mLevelMap[mRoomDoor.m_PositionX][mRoomDoor.m_PositionY + 1] + 1 == mRoomDoor.m_Index){
						bDoorUp = true;
					}
				}
				if(mRoomDoor.m_PositionY - 1 >= 0){
					if(mLevelMap[mRoomDoor.m_PositionX][mRoomDoor.m_PositionY - 1] + 1 == mRoomDoor.m_Index){
						bDoorDown = true;
					}
				}

				GameObject mDoorObj = (GameObject)Instantiate(Resources.Load("donjonBlock/Door/DoorBlockFairies"));
				mRealDoorPos = Vector3.zero;
				mDoor = mDoorObj.GetComponent<Door>();
				mDoorObj.transform.parent = transform;
				// The door starts at the room centre and shifts half a cell toward the previous
				// room, onto the shared wall. With mRoomSize 4 and the previous room at x - 1, a
				// door room at (2, 3) puts the door at x 8, z 14.
				mRealDoorPos.x = mRoomDoor.m_PositionX*mRoomSize + mRoomSize/2;
				mRealDoorPos.z = mRoomDoor.m_PositionY*mRoomSize + mRoomSize/2;
				if(bDoorLeft)
				{
					mRealDoorPos.x -= mRoomSize/2;
				}
				if(bDoorRight)
				{
					// bReverseDoor marks doors whose previous room lies on the positive x or
					// positive y side.
					mDoor.bReverseDoor = true;
					mRealDoorPos.x += mRoomSize/2;
				}
				if(bDoorUp)
				{
					mRealDoorPos.z += mRoomSize/2;
					mDoor.bReverseDoor = true;
				}
				if(bDoorDown)
				{
					mRealDoorPos.z -= mRoomSize/2;
				}
				mDoor.m_SegmentDoor = i;
				// Doors between x-neighbours keep rotation 0, and doors between y-neighbours are
				// turned -90 degrees.
				if(bDoorLeft || bDoorRight){
					mDoorObj.transform.localEulerAngles = new Vector3(0, 0, 0);
				}else{
					mDoorObj.transform.localEulerAngles = new Vector3(0, -90, 0);
				}

				mDoorObj.transform.localPosition = mRealDoorPos;
				mDoor.InitAbstract(mRoomDoor.m_Index, mDoorObj.transform, mRoomDoor.m_PositionX, mRoomDoor.m_PositionY);
				mDoor.mNeededCrystal = Info.m_Segment[i].m_CrystalUse;
				
				m_DoorRef.Add(mDoor);
				mDoor.oEnchantable = new List<Enchantable>();
				
			}else{
				// The last segment has no door; its end is the final room, and mDoor stays null,
				// so its enemy rooms get no section door.
				mRoomDoor = GetRoomAtIndex(Info.m_Room + 1);
				mDoor = null;
			}
		
			//List Room
			foreach (Room mRoom in m_RoomList) {
				// A segment's rooms run from mLastIndex up to but not including the door room, so
				// side cells join the segment of the main room they grow from. With doors at 4 and
				// 7, room 3.1 falls in segment 0, and door room 4 opens segment 1.
				if(mRoom.m_Index >= mLastIndex && mRoom.m_Index < mRoomDoor.m_Index){
					mFullRoom.Add(mRoom);
					Debug.Log("Segment : "+i+" / Index : "+mRoom.m_Index+" / mLastIndex : "+mLastIndex+" / mRoomDoor.m_Index"+mRoomDoor.m_Index);
				}
			}
			if(!Info.m_MasterEnchanting){
				for(int k = 0; k < Info.m_Segment[i].m_CrystalUse; k++){
					// Keys go to random rooms of the segment, at most 4 per room; a full room
					// undoes the step with k-- and draws again, so the loop runs until all
					// m_CrystalUse keys are placed.
					mRoomTemp = mFullRoom[UnityEngine.Random.Range(0,mFullRoom.Count)];

					if(mRoomTemp.mHaveKey < 4){
						Debug.Log("Key in : "+mRoomTemp.m_Index);
						mRoomTemp.mHaveKey++;
					}else{
						k--;
					}
				}
			}
			for(int k = 0; k < Info.m_Segment[i].m_EnchantingTree; k++){
				mEnemyRoom = mFullRoom[UnityEngine.Random.Range(0,mFullRoom.Count)];

				// An enemy room must have no enemy yet and an index above the segment's first
				// room, so the start room and each door room never get one; a rejected draw
				// retries through k--.
				if(mEnemyRoom.mEnemyCount < 1 && mEnemyRoom.m_Index > mLastIndex){
					mTotalEnemy++;
					mEnemyRoom.mEnemyCount++;
					// The enemy room keeps the door that closes its segment, along with the
					// segment's crystal and sequence settings.
					mEnemyRoom.mSectionDoor = mDoor;
					mEnemyRoom.mSectionCrystal = Info.m_Segment[i].m_CrystalUse;
					mEnemyRoom.mSectionLenght = Info.m_Segment[i].m_SequenceLenght;
					mEnemyRoom.mSectionTime = Info.m_Segment[i].m_SequenceTime;
					mEnemyRoom.mSectionRepeat = Info.m_Segment[i].m_SequenceRepeat;
					mEnemyRoom.mSectionRepeatAdd = Info.m_Segment[i].m_SequenceRepeatAdd;
					
				}else{
					k--;
				}
				
			}

			// The next segment starts at this door room.
			mLastIndex = mRoomDoor.m_Index;
		}
		
	}
	
	/// <summary>
	/// Places the boss door in the final room m_Room + 1, on the wall it shares with room m_Room.
	/// It uses the same side detection, offset and rotation as the segment doors, then flags the
	/// door as the boss door and stores it in mBossDoor.
	/// </summary>
	private void CreateBossDoor(){
		Room mRoomDoor;
		bool bDoorLeft = false;
		bool bDoorRight = false;
		bool bDoorUp = false;
		bool bDoorDown = false;
		Vector3 mRealDoorPos = Vector3.zero;



		mRoomDoor = GetRoomAtIndex(Info.m_Room + 1);
		mRoomDoor.bHaveDoor = true;
		if(mRoomDoor.m_PositionX + 1 < Info.m_MazeSize){
			if(mLevelMap[mRoomDoor.m_PositionX + 1][mRoomDoor.m_PositionY] + 1 == mRoomDoor.m_Index){
				bDoorRight = true;
			}
		}
		if(mRoomDoor.m_PositionX - 1 >= 0){
			if(mLevelMap[mRoomDoor.m_PositionX - 1][mRoomDoor.m_PositionY] + 1 == mRoomDoor.m_Index){
				bDoorLeft = true;
			}
		}
		if(mRoomDoor.m_PositionY + 1 < Info.m_MazeSize){
			if(mLevelMap[mRoomDoor.m_PositionX][mRoomDoor.m_PositionY + 1] + 1 == mRoomDoor.m_Index){
				bDoorUp = true;
			}
		}
		if(mRoomDoor.m_PositionY - 1 >= 0){
			if(mLevelMap[mRoomDoor.m_PositionX][mRoomDoor.m_PositionY - 1] + 1 == mRoomDoor.m_Index){
				bDoorDown = true;
			}
		}
		
		GameObject mDoorObj = (GameObject)Instantiate(Resources.Load("donjonBlock/Door/DoorBoss"));
		mRealDoorPos = Vector3.zero;
		Door mDoor = mDoorObj.GetComponent<Door>();
		mDoorObj.transform.parent = transform;
		mRealDoorPos.x = mRoomDoor.m_PositionX*mRoomSize + mRoomSize/2;
		mRealDoorPos.z = mRoomDoor.m_PositionY*mRoomSize + mRoomSize/2;
		if(bDoorLeft)
		{
			mRealDoorPos.x -= mRoomSize/2;
		}
		if(bDoorRight)
		{
			mDoor.bReverseDoor = true;
			mRealDoorPos.x += mRoomSize/2;
		}
		if(bDoorUp)
		{
			mDoor.bReverseDoor = true;
			mRealDoorPos.z += mRoomSize/2;
		}
		if(bDoorDown)
		{
			mRealDoorPos.z -= mRoomSize/2;
		}
		if(bDoorLeft || bDoorRight){
			mDoorObj.transform.localEulerAngles = new Vector3(0, 0, 0);
		}else{
			mDoorObj.transform.localEulerAngles = new Vector3(0, -90, 0);
		}

		mDoorObj.transform.localPosition = mRealDoorPos;
		mDoor.InitAbstract(mRoomDoor.m_Index, mDoorObj.transform, mRoomDoor.m_PositionX, mRoomDoor.m_PositionY);

		mDoor.bBossDoor = true;
		mBossDoor = mDoor;

		mDoor.MoveCollider();
		
	}
	
	/// <summary>
	/// Instantiates one prefab per room, chosen by how many of its four neighbours connect and on
	/// which sides, and places it at its cell centre.
	/// </summary>
	private void CreateRoom(){
		int mPosX = 0, mPosY = 0;
		bool bDoorLeft = false;
		bool bDoorRight = false;
		bool bDoorUp = false;
		bool bDoorDown = false;
		int mOpeningCount = 0;
		GameObject oRoom;
		Vector3 mRealPos = Vector3.zero;
		Vector3 mGroundPos = Vector3.zero;
		foreach (Room _room in m_RoomList) 
		{
			bDoorLeft = false;
			bDoorRight = false;
			bDoorUp = false;
			bDoorDown = false;
			mOpeningCount = 0;
			oRoom = null;
			mRealPos = Vector3.zero;
			mGroundPos = Vector3.zero;
			mPosX = _room.m_PositionX;
			mPosY = _room.m_PositionY;
			
			
			// Two cells connect when both are rooms, their values differ by at most 1, and either
			// both are whole numbers or both share the same whole part. So 3 and 4 connect along
			// the main path, and 3 beside 3.1 or 3.2 connects within a branch. 3.1 and 4
			// (different whole parts) or 3 and 5 (difference 2) stay walled off even when they are
			// adjacent.
			if(mPosY+1 < Info.m_MazeSize && mLevelMap[mPosX][mPosY+1] != 0){
				if(Mathf.Abs(_room.m_Index - mLevelMap[mPosX][mPosY+1]) <=1){
					if((Mathf.Floor(_room.m_Index) == _room.m_Index && Mathf.Floor(mLevelMap[mPosX][mPosY+1]) == mLevelMap[mPosX][mPosY+1]) || 
					   (Mathf.Floor(_room.m_Index) == Mathf.Floor(mLevelMap[mPosX][mPosY+1]))){
						// Flag names follow this method's own axis naming: y + 1 sets bDoorLeft, x
						// + 1 sets bDoorUp, y - 1 sets bDoorRight and x - 1 sets bDoorDown, and
						// the prefab tables below are picked from these flags.
						bDoorLeft = true;
						mOpeningCount++;
					}
					
				}
			}
			if(mPosX+1 < Info.m_MazeSize && mLevelMap[mPosX+1][mPosY] != 0){
				if(Mathf.Abs(_room.m_Index - mLevelMap[mPosX+1][mPosY]) <=1){
					if((Mathf.Floor(_room.m_Index) == _room.m_Index && Mathf.Floor(mLevelMap[mPosX+1][mPosY]) == mLevelMap[mPosX+1][mPosY]) || 
					   (Mathf.Floor(_room.m_Index) == Mathf.Floor(mLevelMap[mPosX+1][mPosY]))){
						bDoorUp = true;
						mOpeningCount++;
					}
				}
			}
			if(mPosY-1 >= 0 && mLevelMap[mPosX][mPosY-1] != 0){
				if(Mathf.Abs(_room.m_Index - mLevelMap[mPosX][mPosY-1]) <=1){
					if((Mathf.Floor(_room.m_Index) == _room.m_Index && Mathf.Floor(mLevelMap[mPosX][mPosY-1]) == mLevelMap[mPosX][mPosY-1]) || 
					   (Mathf.Floor(_room.m_Index) == Mathf.Floor(mLevelMap[mPosX][mPosY-1]))){
						bDoorRight = true;
						mOpeningCount++;
					}
				}
			}
			if(mPosX-1 >= 0 && mLevelMap[mPosX-1][mPosY] != 0){
				if(Mathf.Abs(_room.m_Index - mLevelMap[mPosX-1][mPosY]) <=1){
					if((Mathf.Floor(_room.m_Index) == _room.m_Index && Mathf.Floor(mLevelMap[mPosX-1][mPosY]) == mLevelMap[mPosX-1][mPosY]) || 
					   (Mathf.Floor(_room.m_Index) == Mathf.Floor(mLevelMap[mPosX-1][mPosY]))){
						bDoorDown = true;
						mOpeningCount++;
					}
				}
			}

			// A one-opening room uses the table named for the opposite flag (bDoorDown picks
			// Door1_Room_Up). A three-opening room is chosen by its single closed side, so exactly
			// one of the four tests in case 3 fires.
			switch(mOpeningCount){
				case 1:
					if(bDoorDown)
					{
						oRoom = (GameObject)Instantiate(Door1_Room_Up[UnityEngine.Random.Range(0,Door1_Room_Up.Length)]);
					}
					if(bDoorUp)
					{
						oRoom = (GameObject)Instantiate(Door1_Room_Down[UnityEngine.Random.Range(0,Door1_Room_Down.Length)]);
					}
					if(bDoorLeft)
					{
						oRoom = (GameObject)Instantiate(Door1_Room_Left[UnityEngine.Random.Range(0,Door1_Room_Left.Length)]);
					}
					if(bDoorRight)
					{
						oRoom = (GameObject)Instantiate(Door1_Room_Right[UnityEngine.Random.Range(0,Door1_Room_Right.Length)]);
					}
					break;
				case 2:
					if(bDoorRight && bDoorLeft)
					{
						oRoom = (GameObject)Instantiate(Door2_Room_Straith_LR[UnityEngine.Random.Range(0,Door2_Room_Straith_LR.Length)]);
					}else if(bDoorDown && bDoorUp){
						oRoom = (GameObject)Instantiate(Door2_Room_Straith_UD[UnityEngine.Random.Range(0,Door2_Room_Straith_UD.Length)]);
					}else if(bDoorUp && bDoorRight){
						oRoom = (GameObject)Instantiate(Door2_Room_Corner_DL[UnityEngine.Random.Range(0,Door2_Room_Corner_DL.Length)]);
					}else if(bDoorUp && bDoorLeft){
						oRoom = (GameObject)Instantiate(Door2_Room_Corner_DR[UnityEngine.Random.Range(0,Door2_Room_Corner_DR.Length)]);
					}else if(bDoorDown && bDoorRight){
						oRoom = (GameObject)Instantiate(Door2_Room_Corner_UL[UnityEngine.Random.Range(0,Door2_Room_Corner_UL.Length)]);
					}else{
						// The only remaining two-opening pair is bDoorDown with bDoorLeft.
						oRoom = (GameObject)Instantiate(Door2_Room_Corner_UR[UnityEngine.Random.Range(0,Door2_Room_Corner_UR.Length)]);
					}
					
					break;
				case 3:
					if(!bDoorDown)
					{
						oRoom = (GameObject)Instantiate(Door3_Room_T[UnityEngine.Random.Range(0,Door3_Room_T.Length)]);
					}
					
					if(!bDoorUp)
					{
						oRoom = (GameObject)Instantiate(Door3_Room_D[UnityEngine.Random.Range(0,Door3_Room_D.Length)]);
					}
					
					if(!bDoorRight)
					{
						oRoom = (GameObject)Instantiate(Door3_Room_L[UnityEngine.Random.Range(0,Door3_Room_L.Length)]);
					}
					if(!bDoorLeft)
					{
						oRoom = (GameObject)Instantiate(Door3_Room_R[UnityEngine.Random.Range(0,Door3_Room_R.Length)]);
					}
					break;
				case 4:
					oRoom = (GameObject)Instantiate(Door4_Room[UnityEngine.Random.Range(0,Door4_Room.Length)]);
					break;
			}
			
			_room.bHaveMasterEnchanting = Info.m_MasterEnchanting;
			_room.SetRoomTransform(oRoom.transform);
			_room._transform.parent = transform;
			
			mRealPos.x = mPosX*mRoomSize+mRoomSize/2;
			mRealPos.z = mPosY*mRoomSize+mRoomSize/2;
			_room._transform.localPosition = mRealPos;
		}
	}
	
	/// <summary>
	/// Allocates the size-by-size map and room grid with every cell empty; this must run before any
	/// step indexes them.
	/// </summary>
	private void CreateEmptyMaze(){
		mLevelMap = new float[Info.m_MazeSize][];
		m_RoomRef = new Room[Info.m_MazeSize][];
		for(int i = 0; i < Info.m_MazeSize; i++){
			mLevelMap[i] = new float[Info.m_MazeSize];
			m_RoomRef[i] = new Room[Info.m_MazeSize];
			for(int j = 0; j < Info.m_MazeSize; j++){
				mLevelMap[i][j] = 0;
				m_RoomRef[i][j] = null;
			}
		}	
	}

	/// <summary>
	/// Logs the map one x row per line; whole values below 10 get an extra space so the columns
	/// line up.
	/// </summary>
	private void ShowMazeInDebug(){
		string mMazeLayout = string.Empty;
		for(int i = 0; i < Info.m_MazeSize;i++) 
		{
			mMazeLayout = "[";
			for(int j = 0; j < Info.m_MazeSize;j++) 
			{
				mMazeLayout += mLevelMap[i][j].ToString();
				if(mLevelMap[i][j] == (int)mLevelMap[i][j] && mLevelMap[i][j] < 10) {
					mMazeLayout += " ";
				}
				mMazeLayout +=",";
			}
			mMazeLayout +="]";
			Debug.Log("Line "+(i)+" : "+mMazeLayout);
		}		
	}
	
	/// <summary>
	/// Starts the main walk on a random cell at least one away from every edge. Range with int
	/// bounds excludes its upper limit, so with m_MazeSize 8 each coordinate is 1 to 6. The cell
	/// gets index 1 and becomes entry 0 of m_RoomList.
	/// </summary>
	private void CreateStartPos(){
		mCurrentPosX = UnityEngine.Random.Range(1,Info.m_MazeSize-1);
		mCurrentPosY = UnityEngine.Random.Range(1,Info.m_MazeSize-1);
		mCurrentIndex = 1;
		mLevelMap[mCurrentPosX][mCurrentPosY] = mCurrentIndex;
		Room _room = new Room();
		_room.registerInfo(mCurrentIndex,mCurrentPosX,mCurrentPosY);
		m_RoomList.Add(_room);
		m_RoomRef[mCurrentPosX][mCurrentPosY] = _room;
	}
	
	/// <summary>
	/// Grows up to Info.m_SidePath side cells off existing rooms. Each attempt picks a random room
	/// that is not room 1, not room m_Room, not already a branch parent and not the final room,
	/// marks it, and steps into a random empty neighbour with an index 0.1 higher. Side cells join
	/// m_RoomList and can become parents too, so 3.1 can grow 3.2; a successful pick keeps
	/// m_IsAnnex set, so no room is a parent twice.
	/// </summary>
	private void CreateSecondaryPath() 
	{
		int i = 0;
		int mSuccessCount = 0;
		float mRoomIndex = 0;
		int mPosX = 0;
		int mPosY = 0;
		
		bool bDoorLeft;
		int mOpeningCount = 0;
		bool bDoorRight = false;
		bool bDoorUp = false;
		bool bDoorDown = false;
		int mRandomSens = 5;
		bool bRoomFind = false;
		
		List<int> mListDirectionSens = new List<int>();
		for(i = 0; i < mMaxLoopBeforeForfeit * Info.m_SidePath; i++) {
			
			bDoorRight = false;
			bDoorUp = false;
			bDoorDown = false;
			bDoorLeft = false;
			mOpeningCount = 0;
			mRandomSens = 5;
			bRoomFind = false;
			int mRoomRandomIndex = 0;
			
			// Draws until it finds an eligible room; m_IsAnnex is set at once, so the pick counts
			// as used while its neighbours are tested.
			while(!bRoomFind){
				mRoomRandomIndex = UnityEngine.Random.Range(0,m_RoomList.Count);
				mRoomIndex = m_RoomList [mRoomRandomIndex].m_Index;

				if(mRoomIndex != 1 && mRoomIndex != Info.m_Room && !m_RoomList [mRoomRandomIndex].m_IsAnnex && !m_RoomList [mRoomRandomIndex].bFinalRoom){
					m_RoomList [mRoomRandomIndex].m_IsAnnex = true;
					bRoomFind = true;
				}
			}
			mPosX = m_RoomList[mRoomRandomIndex].m_PositionX;
			mPosY = m_RoomList[mRoomRandomIndex].m_PositionY;
			if(mPosY + 1 < Info.m_MazeSize){
				if(mLevelMap[mPosX][mPosY + 1] == 0) {
					bDoorUp = true;
					mOpeningCount++;
				}
			}
			if(mPosX + 1 < Info.m_MazeSize){
				if(mLevelMap[mPosX + 1][mPosY] == 0) {
					// Direction names here are local: bDoorLeft means x + 1 and bDoorRight means x
					// - 1, matching the switch below, where 1 moves x up and 3 moves x down.
					bDoorLeft = true;
					mOpeningCount++;
				}
			}
			if(mPosY - 1 >= 0){
				if(mLevelMap[mPosX][mPosY - 1] == 0) {
					bDoorDown = true;
					mOpeningCount++;
				}
			}
			if(mPosX - 1 >= 0){
				if(mLevelMap[mPosX - 1][mPosY] == 0) {
					bDoorRight = true;
					mOpeningCount++;
				}
			}

			if(mOpeningCount > 0){
				mListDirectionSens = new List<int>();
				if(bDoorUp){
					mListDirectionSens.Add(0);
				}
				if(bDoorLeft){
					mListDirectionSens.Add(1);
				}
				if(bDoorDown){
					mListDirectionSens.Add(2);
				}
				if(bDoorRight){
					mListDirectionSens.Add(3);
				}
				// Only free directions are listed, so the draw always lands on an empty cell.
				mRandomSens = mListDirectionSens[UnityEngine.Random.Range(0,mOpeningCount)];			
				//0 : Up
				//1 : Left
				//2 : Down
				//3 : Right
				
				switch (mRandomSens) 
				{
				case 0:
					mPosY += 1;
					break;
				case 1:
					mPosX += 1;
					break;
				case 2:
					mPosY -= 1;
					break;
				case 3:
					mPosX -= 1;
					break;
				}
				// Adding 0.1 to the parent's value gives the branch the parent's whole part, which
				// CreateRoom and CreateDoor use to link it to that parent and its segment.
				mRoomIndex += 0.1f; 
				mLevelMap[mPosX][mPosY] = mRoomIndex;
				
				Room _room = new Room();
				_room.registerInfo(mRoomIndex,mPosX,mPosY);
				m_RoomList.Add(_room);
				m_RoomRef[mPosX][mPosY] = _room;
				mSuccessCount++;
				
				// Setting i to the bound ends the loop once enough branches exist.
				if(mSuccessCount >= Info.m_SidePath){
					i = mMaxLoopBeforeForfeit * Info.m_SidePath;
				}
			}else{
				// A parent with no free neighbour is released so a later attempt may pick it
				// again.
				m_RoomList [mRoomRandomIndex].m_IsAnnex = false;
			}

		}
		
	}
	
	/// <summary>
	/// Random walk for the main path: from the start cell it steps into a free neighbour until room
	/// m_Room + 1 is placed, numbering the rooms 1, 2, 3 and so on. Cells on the outer border are
	/// used only when no inner neighbour is free, which keeps most of the path off the edge.
	/// Returns false when the walk got stuck and generation restarted.
	/// </summary>
	private bool CreateExpeditionPath() {
		bool bNotAssignedYet = true;
		while (mCurrentIndex < Info.m_Room + 1) 
		{
			bool bDoorLeft = false;
			bool bDoorUp = false;
			bool bDoorRight = false;
			bool bDoorDown = false;

			bool bDoorEndLeft = false;
			bool bDoorEndUp = false;
			bool bDoorEndRight = false;
			bool bDoorEndDown = false;

			int mOpeningCount = 0;
			int mEndOpeningCount = 0;
			int mRandomSens = 5;

			//Level Up : bDoorUp 
			//Level Down : bDoorDown
			//Level Left : bDoorLeft
			//Level Right : bDoorRight

			if (mCurrentPosY + 1 < Info.m_MazeSize && mLevelMap[mCurrentPosX][mCurrentPosY + 1] == 0){
				// A target on the last row or column counts as an end direction, and inner cells
				// are preferred over it.
				if(mCurrentPosY + 1 < Info.m_MazeSize-1){
				//General Sens
					bDoorUp = true;
					mOpeningCount++;
				}else{
					//End room Sens
					bDoorEndUp = true;
					mEndOpeningCount++;
				}
			}
			if (mCurrentPosX + 1 < Info.m_MazeSize && mLevelMap[mCurrentPosX + 1][mCurrentPosY] == 0){
				if(mCurrentPosX + 1 < Info.m_MazeSize-1){
				//General Sens
					bDoorRight = true;
					mOpeningCount++;
				}else{
					bDoorEndRight = true;
					mEndOpeningCount++;
				}
			}
			if (mCurrentPosY - 1 >= 0 && mLevelMap[mCurrentPosX][mCurrentPosY - 1] == 0){
				if(mCurrentPosY - 1 >= 1){
				//General Sens
					bDoorDown = true;
					mOpeningCount++;
				}else{
					bDoorEndDown = true;
					mEndOpeningCount++;
				}
			}
			if (mCurrentPosX - 1 >= 0 &&  mLevelMap[mCurrentPosX - 1][mCurrentPosY] == 0){
				if(mCurrentPosX - 1 >= 1){
				//General Sens
					bDoorLeft = true;
					mOpeningCount++;
				}else{
					bDoorEndLeft = true;
					mEndOpeningCount++;
				}
			}

			// No free neighbour means the walk has trapped itself. DoMaze is called again to
			// rebuild from scratch, this walk is dropped, and false tells the caller not to go on.
			if(mOpeningCount == 0 && mEndOpeningCount == 0){
				Debug.Log("Can't finish this setup, start over... not a bug, shit happen!");
				bNotAssignedYet = false;
				DoMaze();
				break;
			}
			List<int> mListDirectionSens = new List<int>();
			//Normal
			if(mOpeningCount > 0){
				if(bDoorUp){
					mListDirectionSens.Add(0);
				}
				if(bDoorRight){
					mListDirectionSens.Add(1);
				}
				if(bDoorDown){
					mListDirectionSens.Add(2);
				}
				if(bDoorLeft){
					mListDirectionSens.Add(3);
				}
				// Random.Range(0, count) matches the list length, because each listed flag also
				// raised the count.
				mRandomSens = mListDirectionSens[UnityEngine.Random.Range(0,mOpeningCount)];
			//end
			}else if(mEndOpeningCount > 0){
				if(bDoorEndUp){
					mListDirectionSens.Add(0);
				}
				if(bDoorEndRight){
					mListDirectionSens.Add(1);
				}
				if(bDoorEndDown){
					mListDirectionSens.Add(2);
				}
				if(bDoorEndLeft){
					mListDirectionSens.Add(3);
				}
				mRandomSens = mListDirectionSens[UnityEngine.Random.Range(0,mEndOpeningCount)];
			}

			switch (mRandomSens) {
				case 0:
					mCurrentPosY += 1;
					break;
				case 1:
					mCurrentPosX += 1;
					break;
				case 2:
					mCurrentPosY -= 1;
					break;
				case 3:
					mCurrentPosX -= 1;
					break;
			}
			
			mCurrentIndex++;
			mLevelMap[mCurrentPosX][mCurrentPosY] = mCurrentIndex;
			Room _room = new Room();
			_room.registerInfo(mCurrentIndex,mCurrentPosX,mCurrentPosY);
			m_RoomList.Add(_room);
			m_RoomRef[mCurrentPosX][mCurrentPosY] = _room;
			// The last main room is flagged so that CreateSecondaryPath never grows branches from
			// it.
			if(mCurrentIndex == Info.m_Room+1){
				_room.bFinalRoom = true;
			}
		}
		return bNotAssignedYet;
	}
	
	/// <summary>
	/// Linear scan using exact float equality; the last match wins, and null comes back when
	/// nothing matches. The callers here pass whole-number main-path indices.
	/// </summary>
	public Room GetRoomAtIndex(float mIndex){
		Room mResult = null;
		foreach (Room _room in m_RoomList) {
			if(_room.m_Index == mIndex){
				mResult = _room;
			}
		}
		return mResult;
	}
	
	/// <summary>
	/// Forwards the tile and its map value to every entry of m_EnemyRef through ActivateNear.
	/// </summary>
	public void ActivateEnemyNearTile(int mTileX, int mTileY, float mTileIndex){
		foreach (MovingObject _EnemyRef in m_EnemyRef) {
			_EnemyRef.ActivateNear(mTileX, mTileY, mTileIndex);
		}
		
	}
	
	/// <summary>
	/// Removes the dead enemy from m_EnemyRef; once none remain, the level is cleared and the boss
	/// door opens with a completion sound.
	/// </summary>
	public void KillEnemy(MovingObject _DeadEnemy){
		for(int i = 0; i < m_EnemyRef.Count; i++){
			if(m_EnemyRef[i] == _DeadEnemy){
				m_EnemyRef.RemoveRange(i,1);
			}
		}
		if(m_EnemyRef.Count == 0){
			TutorialManager.Instance.ClearLevel();
			mBossDoor.OpenBossDoor();
			FabricManager.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.stng_pmk_complete);
		}
	}

	/// <summary>
	/// Removes the enchantable and refreshes the HUD. When the last one goes, a normal level opens
	/// the boss door after a 2 s wait and a camera pan (DoEndSequence). A master-enchanting level
	/// opens the door at once and plays the celebration, with the laugh at 3 s and the end game at
	/// 5 s.
	/// </summary>
	public void RemoveEnchantable(Enchantable _Enchantable){
		for(int i = 0; i < m_Enchantable.Count; i++){
			if(m_Enchantable[i] == _Enchantable){
				m_Enchantable.RemoveRange(i,1);
			}
		}

		GameplayManager.Instance.Hud.SetEnchanting ();

		if(m_Enchantable.Count == 0){
			if(!Info.m_MasterEnchanting){
				TutorialManager.Instance.ClearLevel();
				FabricManager.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.stng_pmk_complete);
				// Invoke finds the method by its name string, so renaming DoEndSequence,
				// DoOpenBossDoor, DoEndgame or playLaugh breaks these delayed calls without any
				// compile error.
				Invoke("DoEndSequence", 2.0f);
			}else{
				//Last level
				FabricManager.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.stng_pmk_complete);
				DoOpenBossDoor();
				oPlayer.SuccessCelebration();
				Invoke ("DoEndgame",5f);
				Invoke ("playLaugh",3);
				CameraController.Instance.CelebrationZoom(6);
			}
		}
	}

	/// <summary>
	/// Swaps the player's singing sound for a laugh during the celebration.
	/// </summary>
	private void playLaugh(){
		FabricManager.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pr_pmp_laugh, Singleton<LevelBuilder>.Instance.oPlayer.gameObject);
		FabricManager.Instance.StopSFX_3D(FabricManagerID.SoundEvent.pr_pmp_sing, Singleton<LevelBuilder>.Instance.oPlayer.gameObject);
	}

	private void DoEndgame(){
		GameplayManager.Instance.doEndGame(true);
	}
	
	private void DoEndSequence(){
		// Pans the camera to the boss door, which opens one second later.
		CameraController.Instance.ForcePan(3,mBossDoor._transform);
		Invoke("DoOpenBossDoor", 1.0f);
	}
	
	private void DoOpenBossDoor(){
		mBossDoor.OpenBossDoor();
	}
}
