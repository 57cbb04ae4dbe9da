using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Needs a GridScript for cell layout and a SwipeDetectionScript for aiming on the same object, so
/// Awake can fetch both with GetComponent.
/// </summary>
[RequireComponent(typeof(GridScript))]
[RequireComponent(typeof(SwipeDetectionScript))]
public class GridControllerScript : MonoBehaviour {

	#region Data

	[Header("Object Pools")]
	[Tooltip("Array needs to match TileScript EType enum")]
	public ObjectPoolScript[] entityPools;
	public ObjectPoolScript destructionEffectPool;


	[Header("Progression")]
	public int[] entityTypeAvailableFrom;						//Block type progression
		//Array length must match number of types

	[Header("Difficulty Easy")]
	public int[] easyEntityTypePerRowMax;						//Max tiles used in a row
	[Range(0,1)]
	public float[] easyEntityTypeWeight;						//Chance of block occuring
	[Range(0,1)]
	public float[] easyNumberOfEntitiesPerRowWeights;			//Chance there is X number of blocks per row

	[Header("Difficulty Hard")]
	public int[] hardEntityTypePerRowMax;						//Max tiles used in a row
	[Range(0,1)]
	public float[] hardEntityTypeWeight;						//Chance of block occuring
	[Range(0,1)]
	public float[] hardNumberOfEntitiesPerRowWeights;			//Chance there is X number of blocks per row

	[Header("Audio")]
	public AudioClip break100Sound;
	[Header("Game Settings")]
	public float arrowLengthMultiplier = 20;
	public float arrowMinLength = 5;
	public LaunchArrowScript launchArrow;
	public PaddleScript paddle;
	public float launchInterval = 0.1f;							//Time between each ball launch
	public float dropTime = 0.5f;								//Time it takes to drop blocks down
	public float valueChangeDuration = 1 / 30f;					//How long between number changes
	public int startNumBalls = 1;								//What spawns initially
	public int startTileHealth = 1;
	public int maxActiveBalls = 100;							//Playable balls
	public int rowsToClearOnContinue = 3;
	public AudioClip fireBallSound;

	[Header("Presentation")]
	public GameObject introBallRoot;							//Parent object
	public float introBallSpeed = 2;							//How long to animate
	private BallScript introBallScript;

	#endregion

	#region Properties

	public int newTileHealth { get; private set; }
	public GridScript grid { get; private set; }				//Game space reference
	public int[] maxHealthPerType { get;  private set; }
	public int[] minHealthPerType { get;  private set; }

	#endregion
	
	#region Private

	private enum EState {
		Idle,
		Launch,
		Play,
		DropTiles,
		CreateTiles,
		Death,
		ClearBoard,
		IntroIdle,
	}

	private int maxHealth;
	private int minHealth;
	private SwipeDetectionScript swipe;							//Launch direction input component
	private EState state = EState.Idle;							//Current state
	private bool fingerPressed = false;							//Is touch held?
	private int numBalls = 1;
	private int ballsLaunched = 0;								//How many balls have been launched
	private Vector3 launchPosition;								//Fixed launch position for balls
	private Vector3 launchDir;									//Which direction they launch
	private float launchTime = 0;								//Time counter clock for launch interval
	private float dropTimer = 0;								//Time to check for tile animation
	private bool firstImpactWithBottom = true;					//Has ball hit bottom wall?
	private Vector3 firstImpactPosition = Vector3.zero;			//Control paddle at that position
	private BallScript launchBall = null;
	private int paddleValue = 0;								//Number value displayed on paddle
	private int paddleDestValue = 0;							//Value to move to
	private float valueChangeTimer = 0;									//Internal timer for increment the value
	private int impactCounter = 0;								//Only play one impact sound effect per frame

	private Vector3 introBallOnscreenPos;
	private Vector3 introBallOffscreenPos;
	private float introT;

	#endregion

	//Setup properties
	private void Awake () {
		// Sized from the pool count so each type gets one slot, with the same indexing as
		// entityPools.
		maxHealthPerType = new int[entityPools.Length];
		minHealthPerType = new int[entityPools.Length];
		grid = GetComponent<GridScript>();
		swipe = GetComponent<SwipeDetectionScript>();
		firstImpactPosition = Vector3.zero;

		launchArrow.SetArrow(Vector3.forward, 0, true);
		launchArrow.gameObject.SetActive(false);

		introBallOnscreenPos = introBallRoot.transform.position;
		// Parked 10 units behind its placed position; UpdateIntroBall slides between these two
		// points.
		introBallOffscreenPos = introBallOnscreenPos + Vector3.back * 10;
		introBallScript = introBallRoot.GetComponentInChildren<BallScript>();
	}

	private void Start() {
		introBallScript.SetState(BallScript.EState.Intro);
	}

	///Update - handles launching and state switching
	private void Update () {
		UpdateState();
		UpdateIntroBall();
	}

	///FixedUpdate - handles game physics
	private void FixedUpdate () {
		if (state == EState.Play) {
			ProcessGravitySources();
		}
	}

	#region States

	///State switching
	private void SetState(EState newState) {
		// The old state is torn down before the new one is set up, so Launch turns off the arrow
		// before Play begins.
		ExitState(newState);
		switch (newState) {
			case EState.Idle:
				// Going back to Idle returns every pooled entity, balls and tiles, so a new run
				// starts with an empty board.
				foreach (ObjectPoolScript pool in entityPools) {
					pool.ReleaseAllObjects();
				}
				paddle.ResetPosition(GetTouchLineStartPosition());
				break;

			case EState.CreateTiles:
				CreateNewTiles();
				// This runs after the new row spawns so the new tiles count toward the stored min
				// and max, and before the colour refresh that may read them.
				GetHighestTileHealths(minHealthPerType, maxHealthPerType, out minHealth, out maxHealth);
				UpdateTileColours();
				// Health goes up by one per row, so it also works as a row counter. Unlocks and
				// the every-100th-row token bonus both key off it.
				newTileHealth++;
				break;

			case EState.DropTiles:
				dropTimer = 0;
				break;

			case EState.Launch:
				paddle.SetState(PaddleScript.EState.Appear);
				swipe.cursorMode = SwipeDetectionScript.ECursor.StartPos;
				launchPosition = paddle.transform.localPosition;
				launchDir = Vector3.forward;
				launchArrow.gameObject.SetActive(true);
				// The first ball is placed now so the player can see it while aiming. Play later
				// fires this same ball before creating any more.
				launchBall = CreateAndPositionBall();
				launchArrow.SetPosition(launchBall.transform.localPosition);
				launchArrow.SetArrow(Vector3.forward, 1, true);
				break;

			case EState.Play:
				ballsLaunched = 0;
				launchTime = 0;
				impactCounter = 0;
				firstImpactWithBottom = true;
				break;

			case EState.Death:
				paddle.SetState(PaddleScript.EState.Idle);
				GameSceneScript.instance.SetGameOver();
				break;

			case EState.ClearBoard:
				break;
		}
		state = newState;
	}

	///Current state function
	private void UpdateState() {
		switch (state) {
			case EState.Idle:
				UpdatePaddleText();
				SetState(EState.CreateTiles);
				break;

			case EState.DropTiles:
				// Drop progress from 0 to 1. At 1, every entity commits its move one cell down,
				// exactly once.
				float t = Mathf.Clamp01(dropTimer / dropTime);
				foreach (ObjectPoolScript pool in entityPools) {
					List<GameObject> activeList = pool.GetAllActiveObjectsList();
					activeList.ForEach(item => item.GetComponent<GridEntityScript>().Dropping(t));
				}
				// Tiles only reach their new row once t hits 1, so the game-over check has to wait
				// until then.
				if (t >= 1) {
					CullPickups();
					if (CheckForGameOver()) {
						SetState(EState.Death);
					} else {
						SetState(EState.Launch);
					}
				}
				// The timer is capped at dropTime, so t reaches 1 exactly and the drop finishes on
				// the next frame.
				dropTimer = Mathf.Min(dropTimer + Time.deltaTime, dropTime);
				break;

			case EState.CreateTiles:
				// Outside normal play, the new row waits in IntroIdle until the scene switches to
				// Normal.
				if (GameSceneScript.instance.GetState() == GameSceneScript.EState.Normal) {
					SetState(EState.DropTiles);
				} else {
					SetState(EState.IntroIdle);
				}
				break;

			case EState.IntroIdle:
				if (GameSceneScript.instance.GetState() == GameSceneScript.EState.Normal) {
					SetState(EState.DropTiles);
				}
				break;

			case EState.Launch:
				UpdatePaddleText();
				HandleControls();
				break;

			case EState.Play:
				int numMovingBalls = GetNumberOfBalls(BallScript.EState.Moving);
				if (ballsLaunched < numBalls) {
					// A new ball goes out only every launchInterval seconds, and only while fewer
					// than maxActiveBalls are moving. If the cap is reached, the rest wait in the
					// queue.
					if (launchTime <= 0) {
						if (numMovingBalls < maxActiveBalls) {
							//Catch up launching the first ball - which is already launched at that position
							BallScript ball = launchBall;
							if (ball) {
								launchBall = null;
							} else {
								//Normal launching the rest
								ball = CreateAndPositionBall();
							}
							if (ball) {
								ball.Launch(launchDir);
								SFXControllerScript.instance.PlaySound(fireBallSound, 0.1f);
								ballsLaunched++;
								// The local count goes up too, so the end-of-turn check below does
								// not see zero moving balls on the frame of the last launch.
								numMovingBalls++;
								paddle.SetState(PaddleScript.EState.Fire);
								launchTime = launchInterval;
							}
						}
					} else {
						launchTime -= Time.deltaTime;
					}
				} else {
					if (paddle.GetState() != PaddleScript.EState.Moving) {
						paddle.SetState(PaddleScript.EState.Moving);
					}
				}

				//After the first ball, move the paddle to the ball's X position
				if (firstImpactWithBottom == false) {
					paddle.SetPosition(new Vector3(firstImpactPosition.x, paddle.transform.localPosition.y, paddle.transform.localPosition.z));

					Vector3 arrowPos = launchArrow.GetPosition();
					arrowPos.x = firstImpactPosition.x;
					launchArrow.SetPosition(arrowPos);
				}

				UpdatePaddleText();
				// The turn ends only when every ball has been fired, none are still moving, and
				// the paddle has settled.
				if (ballsLaunched >= numBalls && numMovingBalls == 0 && paddle.IsMoving() == false) {
					SetState(EState.CreateTiles);
				}
				break;

			case EState.Death:
				// The board clears only once the scene has ended with no continue offered.
				// Otherwise the tiles stay so ContinueGame can remove the lowest rows.
				if (GameSceneScript.instance.GetState() == GameSceneScript.EState.End && GameControllerScript.instance.IsContinueAllowed() == false) {
					SetState(EState.ClearBoard);
				}
				break;

			case EState.ClearBoard:
				// One entity goes per frame, so the board empties gradually. Idle follows only
				// once the board is empty and the scene has left End.
				if (ClearBoardEntity() == false) {
					if (GameSceneScript.instance.GetState() != GameSceneScript.EState.End) {
						SetState(EState.Idle);
					}
				}
				break;
		}
	}

	///Per-frame reset stuff
	private void LateUpdate() {
		// Reset after all Updates have run, so each frame can play at most one impact sound.
		impactCounter = 0;
	}

	///Handles Object deactivation
	private void ExitState(EState nextState) {
		
		switch (state) {
			case EState.Idle:
				break;
			case EState.Launch:
				swipe.cursorMode = SwipeDetectionScript.ECursor.Off;
				launchArrow.gameObject.SetActive(false);
				break;
			case EState.Play:
				// The paddle jumps to its final count, so a slow countdown cannot carry over past
				// the end of the turn.
				paddleValue = paddleDestValue;
				UpdatePaddleText();
				break;
				
			case EState.Death:
				break;
		}
	}

	private void UpdateIntroBall() {
		if (state == EState.IntroIdle) {
			introBallRoot.SetActive(true);
			// introT moves toward 1 while in IntroIdle and toward 0 otherwise, at introBallSpeed
			// per second. SmoothStep eases the slide in both directions.
			introT = Mathf.Clamp01(introT + Time.deltaTime * introBallSpeed);
			introBallRoot.transform.position = Vector3.Lerp(introBallOffscreenPos, introBallOnscreenPos, Mathf.SmoothStep(0, 1, introT)); 
		} else {
			introT = Mathf.Clamp01(introT - Time.deltaTime * introBallSpeed);
			introBallRoot.transform.position = Vector3.Lerp(introBallOffscreenPos, introBallOnscreenPos, Mathf.SmoothStep(0, 1, introT)); 
			if (introT == 0) {
				introBallRoot.SetActive(false);
			}
		}
		// Keeps the intro ball sitting on the floor: grid height plus the ball's scaled radius.
		introBallOnscreenPos.y = transform.position.y + introBallScript.sphere.radius * introBallScript.transform.lossyScale.x;
		introBallOffscreenPos.y = transform.position.y + introBallScript.sphere.radius * introBallScript.transform.lossyScale.x;
	}


	#endregion

	#region Intersecting

	///Went through each ball, magnet and fan, processing the gravity affects between them
	private void ProcessGravitySources() {
		// Every active ball is checked against every magnet and fan, so the cost grows with balls
		// times sources.
		List<GameObject> ballList = entityPools[(int)GridEntityScript.EType.Ball].GetAllActiveObjectsList();
		ObjectPoolScript[] gravitySourceTypes = {
			entityPools[(int)GridEntityScript.EType.MagnetTile],
			entityPools[(int)GridEntityScript.EType.FanTile],
		};
		foreach (ObjectPoolScript pool in gravitySourceTypes) {
			List<GameObject> gravityList = pool.GetAllActiveObjectsList();
			foreach (GameObject gravitySource in gravityList) {
				foreach (GameObject ball in ballList) {
					BallScript ballScript = ball.GetComponent<BallScript>();
					GravitySourceScript sourceScript = gravitySource.GetComponent<GravitySourceScript>();
					if (ballScript && ballScript.enableGravityEffect && sourceScript) {
						bool forceApplied = sourceScript.ApplyForce(ballScript.rBody);
						if (forceApplied) {
							ballScript.AffectedByGravity();
						}
					}
				}
			}
		}
	}

	#endregion

	#region Paddle

	///Updates the paddle displayed number
	private void UpdatePaddleText() {
		
		if (state == EState.Play) {
			if (ballsLaunched < numBalls) {
				//Count down as balls are launched
				int ballsLeftToLaunch = numBalls - ballsLaunched;
				paddleDestValue = ballsLeftToLaunch;
			} else {
				//Count down as balls hit the bottom wall
				int movingBalls = GetNumberOfBalls(BallScript.EState.Moving);
				// After launching ends, the count goes up as balls leave the Moving state. With 10
				// balls and 3 still moving, it shows 7.
				int ballsReturned = numBalls - movingBalls;
				paddleDestValue = ballsReturned;
			}
		}	else {
			paddleDestValue = numBalls;
			paddleValue = numBalls;
		}

		//Serpate the target value from the displayed value for some kind of punch control pop, rather than instantly changing
		valueChangeTimer -= Time.deltaTime;
		if (valueChangeTimer <= 0) {
			paddleValue += Mathf.Clamp(paddleDestValue - paddleValue, -1, 1);
			valueChangeTimer = valueChangeDuration;
		}
		// When the value is zero or less the paddle shows no text.
		paddle.SetText(paddleValue > 0 ? paddleValue.ToString() : string.Empty);
	}

	#endregion

	#region Tile Spawning

	///Will tell any tiles in play to update their colour based on the new colour theme
	private void UpdateTileColours() {
		foreach (ObjectPoolScript pool in entityPools) {
			List<GameObject> activeList = pool.GetAllActiveObjectsList();
			foreach (GameObject item in activeList) {
				TileScript tileScript = item.GetComponent<TileScript>();
				if (tileScript) {
					tileScript.UpdateColour();
				}
			}
		}
	}

	///Useful for setting next row
	private int GetHighestTileHealth() {
		int highest = 1;
		//Iterate through tiles to find the highest health
		foreach (ObjectPoolScript pool in entityPools) {
			List<GameObject> activeList = pool.GetAllActiveObjectsList();
			foreach (GameObject item in activeList) {
				TileScript tileScript = item.GetComponent<TileScript>();
				if (tileScript) {
					if (tileScript.health > highest) {
						highest = tileScript.health;
					}
				}
			}
		}
		return highest;
	}

	/// <summary>
	/// Per pool, max starts at 1 and min above any health; both are stored in maxHealthPerType and
	/// minHealthPerType by pool order.
	/// </summary>
	private void GetHighestTileHealths(int[] minHealthPerType, int[] maxHealthPerType, out int minHealth, out int maxHealth, bool ignoreMultipliers = true) {
		int i = 0;
		minHealth = int.MaxValue;
		maxHealth = 1;
		//Iterate through tiles to find the highest health
		foreach (ObjectPoolScript pool in entityPools) {
			int min = int.MaxValue;
			int max = 1;
			List<GameObject> activeList = pool.GetAllActiveObjectsList();
			foreach (GameObject item in activeList) {
				TileScript tileScript = item.GetComponent<TileScript>();
				if (tileScript) {
					int health = tileScript.health;
					//Ignore multipliers so it can display the most useful
					if (ignoreMultipliers) {
						// Integer division: a health of 7 with a multiplier of 2 counts as 3.
						health /= tileScript.healthMultiplier;
					}

					max = Mathf.Max(max, health);
					min = Mathf.Min(min, health);

					maxHealth = Mathf.Max(maxHealth, health);
					minHealth = Mathf.Min(minHealth, health);
				}
			}
			minHealthPerType[i] = min;
			maxHealthPerType[i++] = max;
		}
	}

	private void GenerateTokensInFreeCells() {
		// Marks each cell that already holds an entity, including balls, so tokens only go into
		// empty cells.
		bool[,] occupiedCells = new bool[grid.numCells.x, grid.numCells.y];
		foreach (ObjectPoolScript pool in entityPools) {
			List<GameObject> activeList = pool.GetAllActiveObjectsList();
			foreach (GameObject item in activeList) {
				GridEntityScript entity = item.GetComponent<GridEntityScript>();
				occupiedCells[entity.gridCell.x, entity.gridCell.y] = true;
			}
		}
		for (int i = 0; i < grid.numCells.x; i++) {
			// Rows 0 and 1 are skipped, so these tokens never spawn next to the bottom.
			for (int j = 2; j < grid.numCells.y; j++) {	//Token can't spawn next to wall
				if (occupiedCells[i,j] == false) {
					CreateEntity(new IntVector2(i,j), 1, GridEntityScript.EType.Token);
				}
			}
		}
		SFXControllerScript.instance.PlaySound(break100Sound, 1);
	}

	///How many active balls there are
	private int GetNumberOfBalls(BallScript.EState state) {
		int numBalls = 0;
		List<GameObject> ballList = entityPools[(int)GridEntityScript.EType.Ball].GetAllActiveObjectsList();
		foreach (GameObject ball in ballList) {
			if (ball.GetComponent<BallScript>().state == state) {
				numBalls++;
			}
		}
		return numBalls;
	}

	///Loops through all entities are sees if any tile has reach the bottom of the grid
	private bool CheckForGameOver() {
		foreach (ObjectPoolScript pool in entityPools) {
			List<GameObject> activeList = pool.GetAllActiveObjectsList();
			foreach (GameObject item in activeList) {
				GridEntityScript entity = item.GetComponent<GridEntityScript>();
				if (entity.type != GridEntityScript.EType.Ball) {
					IntVector2 gridCell = entity.gridCell;
					// Any non-ball entity that reaches row 0 ends the game. Tokens count too;
					// CullPickups has already removed those in row 0.
					if (gridCell.y <= 0) {	//1 above bottom wall
						return true;
					}
				}
			}
		}

		return false;
	}

	///Animates tiles going off the score when the game is over
	private bool ClearBoardEntity() {
		// Removes only the first entity of the first non-empty pool. Returns false once every pool
		// is empty.
		foreach (ObjectPoolScript pool in entityPools) {
			List<GameObject> activeList = pool.GetAllActiveObjectsList();
			if (activeList.Count > 0) {
				GameObject item = activeList[0];
				GridEntityScript entity = item.GetComponent<GridEntityScript>();
				TileScript tileScript = item.GetComponent<TileScript>();
				if (tileScript) {
					tileScript.Eliminate();
				} else {
					entity.Release();
				}
				return true;
			}
		}
		return false;
	}

	///Iterate through all tiles and pick ups, deleting any that have reached the bottom
	private void CullPickups() {
		foreach (ObjectPoolScript pool in entityPools) {
			List<GameObject> activeList = pool.GetAllActiveObjectsList();
			// Walks the list backwards so the current index stays valid if a release changes the
			// list.
			for (int i = activeList.Count-1; i >= 0; i--) {
				GameObject item = activeList[i];
				GridEntityScript entity = item.GetComponent<GridEntityScript>();
				if (entity.type == GridEntityScript.EType.Ball || entity.type == GridEntityScript.EType.Token) {
					if (entity.gridCell.y <= 0) {
						entity.Release();
					}
				}
			}
		}
	}

	#endregion

	#region Input

	///Handling what happens when the player touches the screen
	private void HandleControls() {
		//Calculating arrow guid length based on swipe information and styles
		if (swipe.lastSwipeVector.magnitude > 0 && swipe.lastSwipeDirection == SwipeDetectionScript.ESwipe.Vector) {
			// The swipe is negated, so the ball fires opposite to the drag, like pulling back a
			// slingshot.
			Vector3 viewportSwipeDir = GetWorldPlaneDirFromViewport(-swipe.lastSwipeVector);
			launchArrow.SetArrow(viewportSwipeDir, arrowMinLength + swipe.lastSwipeVector.magnitude * arrowLengthMultiplier, false);
			launchDir = launchArrow.GetArrowDirection();
			// Releasing the touch after a swipe commits the aim and starts the launch.
			if (Input.GetMouseButton(0) == false) {
				SetState(EState.Play);
			}
		} else {
			launchArrow.SetArrow(launchDir, 1, false);
		}
	}


	///Transform mouse movement into world space
	private Vector3 GetWorldPlaneDirFromViewport(Vector2 viewport) {
		// Takes the difference of two viewport points to get a direction without position,
		// flattens it onto the play plane, then normalises it.
		Vector3 viewportSwipeDir = Camera.main.ViewportToWorldPoint(viewport) - Camera.main.ViewportToWorldPoint(Vector3.zero);
		viewportSwipeDir.y = 0;
		return viewportSwipeDir.normalized;
	}

	#endregion
	
	#region Processing Events

	///Ball has hit bottom wall
	public void BallHitBottomWall(BallScript ball) {
		if (ball.state != BallScript.EState.Pickup) {
			// Only the first non-pickup ball to land in a turn sets where the paddle will move.
			if (firstImpactWithBottom == true) {
				firstImpactPosition = ball.transform.localPosition;
				firstImpactWithBottom = false;
			}
		}
	}

	///Limits the loudness of many impacts in one frame
	public bool CanPlayImpact() {
		// Only the first call each frame returns true. LateUpdate resets the counter.
		if (impactCounter++ == 0) {
			return true;
		}
		return false;
	}

	#endregion

	#region Factory Stuff

	///Constructing the ball object - returns null if can't create object
	private BallScript CreateBall() {
		ObjectPoolScript pool = entityPools[(int)GridEntityScript.EType.Ball];
		GameObject entity = pool.GetFreeObject(false);
		if (entity == null) {
			return null;
		}
		BallScript ball = entity.GetComponent<BallScript>();
		ball.Reset(this, pool);
		ball.transform.SetParent(grid.transform);
		return ball;
	}

	///Shorthand for moving ball to launch position
	private BallScript CreateAndPositionBall() {
		BallScript ball = CreateBall();
		if (!ball) {
			return null;
		}
		Vector3 pos = launchPosition;
		// Lifts the ball by its scaled radius and moves it forward by the same amount, so it
		// starts clear of the floor and the launch line.
		pos += Vector3.up * (ball.sphere.radius * ball.transform.localScale.y);
		pos += Vector3.forward * (ball.sphere.radius * ball.transform.localScale.z);
		ball.SetLocalPosition(pos);
		return ball;
	}

	///Calculates where to position the start line
	private Vector3 GetTouchLineStartPosition() {
		return new Vector3(0, 0, grid.GetCellPosition(new IntVector2(0, 0)).z - grid.cellSize.y * 0.5f);
	}

	///For each type, determine if and how much to spawn
	private void CreateNewTiles() {
		float[] maxEntityPerRow = MathfExt.ArrayLerp(easyEntityTypePerRowMax, hardEntityTypePerRowMax, GameSceneScript.instance.Difficulty());
		float[] entityWeights = MathfExt.ArrayLerp(easyEntityTypeWeight, hardEntityTypeWeight, GameSceneScript.instance.Difficulty());
		float[] weightsCreatedPerRow = MathfExt.ArrayLerp(easyNumberOfEntitiesPerRowWeights, hardNumberOfEntitiesPerRowWeights, GameSceneScript.instance.Difficulty());

		// One count per type. Once a type reaches its per-row maximum, its weight is set to zero.
		int[] typeCounter = new int[easyEntityTypeWeight.Length];
		Array.Clear(typeCounter, 0, typeCounter.Length);
		int numberOfEntitiesToCreate = RandomExt.WeightedRange(weightsCreatedPerRow);
		List<int> freeCells = new List<int>(grid.numCells.x);
		// Each spawn uses a different shuffled column, so no two entities in a row share a cell.
		// The spawn count must not be more than numCells.x.
		for (int i = 0; i < grid.numCells.x; i++) {
			freeCells.Add(i);
		}
		freeCells.Shuffle();
		
		//Disable types that haven't unlocked yet
		for (int i = 0; i < entityWeights.Length; i++) {
			// Unlocks are compared against the health of the current row, not the row number.
			if (entityTypeAvailableFrom[i] > newTileHealth) {
				entityWeights[i] = 0;
			}
		}

		//Pick entity from weighted list and create it
		for (int i = 0; i < numberOfEntitiesToCreate; i++) {
			int type = RandomExt.WeightedRange(entityWeights);
			typeCounter[type]++;
			if (typeCounter[type] >= Mathf.RoundToInt(maxEntityPerRow[type])) {
				entityWeights[type] = 0;
			}
			// New entities always spawn in the top row.
			CreateEntity(new IntVector2(freeCells[i], grid.numCells.y - 1), newTileHealth, (GridEntityScript.EType)type);
		}

		//Every 100th row, generate a token in every free cell
		if (newTileHealth % 100 == 0) {
			GenerateTokensInFreeCells();
			GameSceneScript.instance.ResetContinue();
		}
	}

	///Constructing tiles
	private void CreateEntity(IntVector2 position, int health, GridEntityScript.EType type) {
		// Balls come from CreateBall and become collectible pickups. Every other type comes from
		// its own pool.
		if (type == GridEntityScript.EType.Ball) {
			BallScript ball = CreateBall();
			if (!ball) {
				return;
			}
			ball.MakePickup();
			ball.entity.SetGridCell(position);
		} else {
			//Determine which pool of objects to use
			ObjectPoolScript pool = entityPools[(int)type];

			GameObject entity = pool.GetFreeObject(false);
			if (!entity) {
				return;
			}
			TileScript entityScript = entity.GetComponent<TileScript>();

			//Determine which kind of object
			if (entityScript) {
				entityScript.Reset(grid, pool, health);
				entityScript.entity.SetGridCell(position);
			} else {
				GridEntityScript tokenScript = entity.GetComponent<GridEntityScript>();
				tokenScript.Reset(grid, pool);
				tokenScript.SetGridCell(position);
			}
		}
	}

	public void CollectedToken() {
		GameSceneScript.instance.GenerateToken(Vector3.zero, "BONUS");
	}

	public void CollectedBall() {
		numBalls++;
		// The ball counter goes up as well, so a collected ball is not launched again this turn.
		ballsLaunched++;
	}

	public void ContinueGame() {
		//Release all tiles near by game-over line
		foreach (ObjectPoolScript pool in entityPools) {
			List<GameObject> activeList = pool.GetAllActiveObjectsList();
			for (int i = activeList.Count-1; i >= 0; i--) {
				GameObject item = activeList[i];
				GridEntityScript entity = item.GetComponent<GridEntityScript>();
				// Releases everything in the lowest rowsToClearOnContinue rows, balls included,
				// and then aiming starts again.
				if (entity.gridCell.y < rowsToClearOnContinue) {	
					entity.Release();
				}
			}
		}
		SetState(EState.Launch);
	}

	#endregion

	#region External

	public void SetShopItem(GameSceneScript.EShopItem shopItem) {
		// Every pooled ball is updated, inactive ones too, so balls taken from the pool later also
		// show the chosen item.
		GameObject[] balls = entityPools[(int)GridEntityScript.EType.Ball].GetAllObjects();
		foreach (GameObject item in balls) {
			item.GetComponent<BallScript>().SetBall((int)shopItem);
		}
		introBallScript.SetBall((int)shopItem);
	}

	///Handle state to start playing
	public void Reset() {
		numBalls = startNumBalls;
		paddleDestValue = numBalls;
		paddleValue = numBalls;
		newTileHealth = startTileHealth;
		for (int i = 0; i < maxHealthPerType.Length; i++) {
			maxHealthPerType[i] = newTileHealth;
		}
		for (int i = 0; i < minHealthPerType.Length; i++) {
			minHealthPerType[i] = newTileHealth;
		}
		valueChangeTimer = 0;
		firstImpactPosition.x = 0;
		// Starts in ClearBoard, so any old entities are removed one per frame before Idle begins a
		// new run.
		SetState(EState.ClearBoard);
	}

	public int GetMinHealth() {
		return minHealth;
	}

	public int GetMaxHealth() {
		return maxHealth;
	}
	#endregion
}
