/*
 * Builds the game scene in code and then plays it as a player would, printing what the board
 * shows. Build creates each object and component and fills the fields the game scripts read. It
 * activates the root last, so the scripts' Awake and Start run with those values. The command
 * helpers write a mouse position to Input and step Engine.RunFrame by FrameTime. RunUntilWaiting
 * then keeps stepping until WaitsForPlayer sees the dialog, the intro ball or the launch arrow.
 * Board walks each entity pool's active objects and lays them out as rows of text.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using EType = GridEntityScript.EType;

/// <summary>
/// The game's scene as the engine would load it, built in code with the values an inspector would
/// hold, under a root that stays inactive until every field is set. It also turns the player's
/// commands into mouse input and frames, and reads the board off the scene's objects.
/// </summary>
public class GameScene
{
    public const float FrameTime = 1 / 60f;

    public GameObject root;
    public GameSceneScript sceneScript;
    public GridControllerScript gridController;
    public PaddleScript paddle;
    public LaunchArrowScript launchArrow;
    public GameObject introBallRoot;
    public AlertPanelScript alertPanel;

    public static GameScene Build()
    {
        GameScene scene = new GameScene();
        GameObject root = scene.root = new GameObject("Scene");
        // Inactive so that no Awake or Start runs while fields are unset; ObjectPoolScript.Awake,
        // for one, creates its copies from prefab and size, which are assigned further down.
        root.SetActive(false);
        // Objects on the Ball layer pass through one another; collisions with other layers are
        // untouched.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ball"), LayerMask.NameToLayer("Ball"));
        GameObject prefabs = Child(root, "Prefabs");
        // The pool templates sit under this inactive object, so the templates themselves never
        // update or collide in the scene.
        prefabs.SetActive(false);

        // Looks straight down on the board, the screen's up along the board's rows.
        GameObject cameraObject = Child(root, "Camera");
        cameraObject.transform.localPosition = new Vector3(0, 20, 0);
        // A 90° turn about x points the camera down the y axis from 20 units up, with the screen's
        // up along +z.
        cameraObject.transform.localRotation = Quaternion.AngleAxis(90, Vector3.right);
        cameraObject.AddComponent<Camera>().orthographicSize = 8;
        cameraObject.AddComponent<EnableCameraDepthInForward>();
        CameraScript cameraScript = cameraObject.AddComponent<CameraScript>();

        GameObject gridObject = Child(root, "Grid");
        cameraScript.objectToTrack = gridObject;
        GridScript grid = gridObject.AddComponent<GridScript>();
        grid.cellSize = new Vector2(1, 1);
        // Seven columns by nine rows of 1 by 1 cells; Board sizes its text grid from the same
        // numCells.
        grid.numCells = new IntVector2(7, 9);
        grid.floor = Box(gridObject, "Floor");
        grid.ceiling = Box(gridObject, "Ceiling");
        grid.leftWall = Box(gridObject, "LeftWall");
        grid.rightWall = Box(gridObject, "RightWall");
        grid.topWall = Box(gridObject, "TopWall");
        grid.bottomWall = Box(gridObject, "BottomWall");
        // As a trigger it reports what enters it instead of bouncing it back like the other five
        // walls.
        grid.bottomWall.GetComponent<BoxCollider>().isTrigger = true;
        grid.bottomWall.AddComponent<BottomWallScript>();
        grid.floorModel = Child(gridObject, "FloorModel");
        GridControllerScript controller = scene.gridController = gridObject.AddComponent<GridControllerScript>();
        gridObject.AddComponent<SwipeDetectionScript>();

        AudioClip impact = Clip("impact"), explode = Clip("explode");
        // One value per EType: Ball, Token, NormalTile, SpinnerTile, PyramidTile, CylinderTile,
        // MagnetTile, FanTile.
        int[] poolSizes = { 50, 50, 63, 20, 20, 20, 10, 10 };
        // These arrays, like poolSizes, hold eight entries indexed by (int)EType, so a new EType
        // needs an entry in each; NormalTile at index 2 gets a pool of 63, the grid's 7 × 9 cells.
        controller.entityTypeAvailableFrom = new[] { 2, 3, 1, 4, 6, 8, 10, 12 };
        controller.easyEntityTypePerRowMax = new[] { 1, 1, 4, 1, 1, 1, 1, 1 };
        controller.easyEntityTypeWeight = new[] { 0.3f, 0.2f, 1, 0.2f, 0.2f, 0.2f, 0.1f, 0.1f };
        controller.hardEntityTypePerRowMax = new[] { 1, 1, 6, 2, 2, 2, 1, 1 };
        controller.hardEntityTypeWeight = new[] { 0.3f, 0.2f, 1, 0.4f, 0.4f, 0.4f, 0.2f, 0.2f };
        // Chance of 0 to 7 entities in a new row.
        controller.easyNumberOfEntitiesPerRowWeights = new[] { 0, 0.3f, 0.4f, 0.3f, 0, 0, 0, 0 };
        // Read by index as an entity count, the easy weights allow only rows of 1 to 3 entities
        // and these hard ones 2 to 6, since a zero entry carries no chance.
        controller.hardNumberOfEntitiesPerRowWeights = new[] { 0, 0, 0.1f, 0.2f, 0.3f, 0.3f, 0.1f, 0 };
        // Enum.GetValues lists the types in value order, so the loop fills entityPools[0] to [7]
        // and reads poolSizes by the same index.
        EType[] types = (EType[])Enum.GetValues(typeof(EType));
        controller.entityPools = new ObjectPoolScript[types.Length];
        foreach (EType type in types)
        {
            // Ball and Token have their own builders; every other type is built as a tile.
            GameObject prefab = type == EType.Ball ? Ball(prefabs) : type == EType.Token ? Token(prefabs) : Tile(prefabs, type, impact, explode);
            controller.entityPools[(int)type] = Pool(gridObject, prefab, poolSizes[(int)type]);
        }
        GameObject effect = Child(prefabs, "Effect");
        effect.AddComponent<OneShotEffectScript>();
        // The burst's MeshRenderer sits on a child, where
        // OneShotEffectScript.GetControlledMaterial finds it with GetComponentInChildren.
        Child(effect, "Burst").AddComponent<MeshRenderer>();
        controller.destructionEffectPool = Pool(gridObject, effect, 20);
        controller.break100Sound = Clip("break100");
        controller.fireBallSound = Clip("fire");
        controller.maxActiveBalls = 50;

        GameObject arrow = Child(gridObject, "LaunchArrow");
        // Stored on both the scene and the controller, so the command helpers read the very object
        // the controller drives; the paddle and intro ball are shared the same way.
        LaunchArrowScript launchArrow = scene.launchArrow = controller.launchArrow = arrow.AddComponent<LaunchArrowScript>();
        launchArrow.arrow = Child(arrow, "Arrow");
        launchArrow.trajectory = Child(arrow, "Trajectory");

        GameObject paddleObject = Child(gridObject, "Paddle");
        PaddleScript paddle = scene.paddle = controller.paddle = paddleObject.AddComponent<PaddleScript>();
        paddleObject.AddComponent<Animator>();
        paddleObject.AddComponent<AnimatorAudioController>();
        paddle.textDisplay = Child(paddleObject, "Count").AddComponent<Text>();
        paddle.moveSpeed = 2;

        GameObject introBallRoot = scene.introBallRoot = controller.introBallRoot = Child(gridObject, "IntroBall");
        introBallRoot.transform.localPosition = new Vector3(0, 0, -2);
        Ball(introBallRoot);

        Child(root, "Config").AddComponent<ConfigCommonScript>().gameObject.AddComponent<DramemexConfigControllerScript>();
        Child(root, "SaveData").AddComponent<SaveDataScript>();
        Child(root, "Analytics").AddComponent<FlurryControllerScript>();
        Child(root, "GameController").AddComponent<GameControllerScript>();
        GameObject sound = Child(root, "SFX");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<AudioSourceController>();
        sound.AddComponent<SFXControllerScript>();
        Child(root, "Ads").AddComponent<AdControllerScript>();
        scene.sceneScript = Child(root, "GameScene").AddComponent<GameSceneScript>();
        // GameSceneScript.Start calls NewGame, which resets this controller, and Difficulty reads
        // it, so it has to be set before the root turns active.
        scene.sceneScript.gridController = controller;

        GameObject panel = Child(root, "AlertPanel");
        panel.AddComponent<UIPanel>();
        AlertPanelScript alert = scene.alertPanel = panel.AddComponent<AlertPanelScript>();
        alert.fadeSpeed = 4;
        alert.title = Child(panel, "Title").AddComponent<UILabel>();
        alert.description = Child(panel, "Description").AddComponent<UILabel>();
        GameObject buttons = Child(panel, "Buttons");
        buttons.AddComponent<AutoLayoutScript>().spaceMultiplier = 0.5f;
        alert.tickButton = Child(buttons, "Tick");
        alert.tickButton.transform.localPosition = new Vector3(-1, 0, 0);
        alert.crossButton = Child(buttons, "Cross");
        alert.crossButton.transform.localPosition = new Vector3(1, 0, 0);

        // Now each component's Awake runs, and Start before its first frame, with everything above
        // in place.
        root.SetActive(true);
        return scene;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static GameObject Box(GameObject parent, string name)
    {
        GameObject box = Child(parent, name);
        box.AddComponent<BoxCollider>();
        return box;
    }

    private static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    private static ObjectPoolScript Pool(GameObject parent, GameObject prefab, int size)
    {
        // Named after the template, for example SpinnerTilePool; the pool creates its size copies
        // in Awake once the root is active.
        ObjectPoolScript pool = Child(parent, prefab.name + "Pool").AddComponent<ObjectPoolScript>();
        pool.prefab = prefab;
        pool.size = size;
        return pool;
    }

    private static GameObject Ball(GameObject parent)
    {
        GameObject ball = Child(parent, "Ball");
        ball.layer = LayerMask.NameToLayer("Ball");
        ball.AddComponent<GridEntityScript>().type = EType.Ball;
        ball.AddComponent<SphereCollider>().radius = 0.25f;
        // Kinematic, so physics forces do not move the ball; its motion comes from script.
        ball.AddComponent<Rigidbody>().isKinematic = true;
        Child(ball, "Trail").AddComponent<TrailRenderer>();
        BallScript script = ball.AddComponent<BallScript>();
        script.speed = script.speedInAir = 12;
        script.ballPickupSound = Clip("pickup");
        // Scale 1 pairs with PlainModel and 1.2 with StripedModel, by index, in the order
        // GameSceneScript.EShopItem follows.
        script.models = new[] { Child(ball, "PlainModel"), Child(ball, "StripedModel") };
        script.scales = new[] { 1, 1.2f };
        return ball;
    }

    private static GameObject Token(GameObject parent)
    {
        GameObject token = Child(parent, "Token");
        GridEntityScript entity = token.AddComponent<GridEntityScript>();
        entity.type = EType.Token;
        entity.gridCellPositionOffset = Vector3.up * 0.3f;
        SphereCollider sphere = token.AddComponent<SphereCollider>();
        sphere.radius = 0.3f;
        // A trigger, so balls pass through a token and only report the contact.
        sphere.isTrigger = true;
        token.AddComponent<CollectibleTokenScript>().collectSound = Clip("token");
        return token;
    }

    private static GameObject Tile(GameObject parent, EType type, AudioClip impact, AudioClip explode)
    {
        GameObject tile = Child(parent, type.ToString());
        tile.layer = LayerMask.NameToLayer("Tile");
        GridEntityScript entity = tile.AddComponent<GridEntityScript>();
        entity.type = type;
        entity.gridCellPositionOffset = Vector3.up * 0.5f;
        // A width of 0.9 in a 1-unit cell leaves a 0.1 gap between neighbouring tiles.
        tile.AddComponent<BoxCollider>().size = new Vector3(0.9f, 1, 0.9f);
        if (type == EType.SpinnerTile)
        {
            // Only the spinner gets a Rigidbody, and unlike the ball's it is not kinematic.
            tile.AddComponent<Rigidbody>();
        }
        if (type == EType.MagnetTile || type == EType.FanTile)
        {
            // The fan pushes and the magnet pulls; GravitySourceScript flips the sign of its
            // strength when push is set.
            tile.AddComponent<GravitySourceScript>().push = type == EType.FanTile;
        }
        GameObject model = Child(tile, "Model");
        model.AddComponent<MeshRenderer>();
        model.AddComponent<ScaleAnimatorScript>();
        model.AddComponent<ColourAnimatorScript>();
        Child(tile, "Count").AddComponent<Text>();
        TileScript script = tile.AddComponent<TileScript>();
        script.objectToFade = model;
        script.impactSound = new[] { impact };
        script.explodeSound = new[] { explode };
        script.randomAxis = type == EType.PyramidTile;
        script.healthMultiplier = type == EType.CylinderTile ? 2 : 1;
        script.colourHard = new Color(1, 0.2f, 0.2f);
        script.colourEasy = new Color(0.2f, 0.6f, 1);
        return tile;
    }

    /// <summary>The game waits for the player: aiming, the dialog, or the title.</summary>
    public bool WaitsForPlayer()
    {
        // The dialog is checked first, so it holds play whatever the scene state; on the title an
        // active intro ball means the game waits, and in play an active launch arrow does.
        if (alertPanel.state == AlertPanelScript.EState.On)
        {
            return true;
        }
        if (sceneScript.GetState() == GameSceneScript.EState.Title)
        {
            return introBallRoot.activeSelf;
        }
        return launchArrow.gameObject.activeSelf;
    }

    /// <summary>Runs at least one frame, then frames until the game waits for the player; how
    /// many ran.</summary>
    public int RunUntilWaiting(int maxFrames = 7200)
    {
        int frames = 0;
        do
        {
            // A do-while, so a command's input gets at least one frame even if the game was
            // already waiting; 7200 frames at 1/60 s cap a run at two minutes.
            Engine.RunFrame(FrameTime);
            frames++;
        } while (!WaitsForPlayer() && frames < maxFrames);
        return frames;
    }

    /// <summary>Puts the mouse at x, y viewport units from the screen's middle and runs frames.</summary>
    public void Mouse(float x, float y, bool held, int frames)
    {
        // Viewport offsets become pixels around the middle: on an 800 by 600 screen, x 0.25 and y
        // -0.1 give (600, 240); SwipeDetectionScript divides by the same sizes, so drags come back
        // in these units.
        Input.SetMouse(new Vector2((0.5f + x) * Screen.width, (0.5f + y) * Screen.height), held);
        for (int i = 0; i < frames; i++)
        {
            Engine.RunFrame(FrameTime);
        }
    }

    /// <summary>Press and release.</summary>
    public void Tap()
    {
        // One frame pressed, then one released, both at the middle, so no drag builds up.
        Mouse(0, 0, true, 1);
        Mouse(0, 0, false, 1);
    }

    /// <summary>Drags from the middle by x, y, holds while the arrow turns, then releases: the
    /// balls fly opposite the drag.</summary>
    public void Aim(float x, float y)
    {
        // The first frame presses at the middle, where SwipeDetectionScript records its start; 60
        // held frames, one second, at x, y make "aim 0 -0.2" a drag of (0, -0.2), past the 0.02
        // dead zone, and the release frame keeps that vector.
        Mouse(0, 0, true, 1);
        Mouse(x, y, true, 60);
        Mouse(x, y, false, 1);
    }

    /// <summary>A dialog button can be pressed only while the dialog shows it.</summary>
    public bool ButtonShown(GameObject button)
    {
        // The panel must be On and the button itself active; this is the check the tick and cross
        // commands go through.
        return alertPanel.state == AlertPanelScript.EState.On && button.activeSelf;
    }

    /// <summary>Each cell's tile and count, pickups and tokens, the paddle's number, the token
    /// total, and the dialog when it shows.</summary>
    public string Board()
    {
        GridScript grid = gridController.grid;
        string[,] cells = new string[grid.numCells.x, grid.numCells.y];
        foreach (ObjectPoolScript pool in gridController.entityPools)
        {
            // Pools are walked in EType order, so where two objects share a cell the later pool's
            // entry wins.
            foreach (GameObject item in pool.GetAllActiveObjectsList())
            {
                GridEntityScript entity = item.GetComponent<GridEntityScript>();
                TileScript tile = item.GetComponent<TileScript>();
                BallScript ball = item.GetComponent<BallScript>();
                IntVector2 cell = entity.gridCell;
                if (tile)
                {
                    // The letter is the type's offset from NormalTile in NSPCMF, followed by the
                    // tile's count: a SpinnerTile showing 12 prints S12.
                    cells[cell.x, cell.y] = "NSPCMF"[(int)entity.type - (int)EType.NormalTile] + item.GetComponentInChildren<Text>().text;
                }
                else if (!ball || ball.state == BallScript.EState.Pickup)
                {
                    // Tokens print $, and a ball appears, as +b, only in its Pickup state; balls
                    // in any other state are left out.
                    cells[cell.x, cell.y] = ball ? "+b" : "$";
                }
            }
        }
        StringBuilder text = new StringBuilder();
        // Rows print from the top, y 8 down to 0, so row 0 by the bottom wall comes last; each
        // cell is padded to four characters, so a three-digit count fills it.
        for (int y = grid.numCells.y - 1; y >= 0; y--)
        {
            text.Append(y.ToString().PadLeft(2)).Append(" |");
            for (int x = 0; x < grid.numCells.x; x++)
            {
                text.Append((cells[x, y] ?? ".").PadRight(4));
            }
            text.AppendLine("|");
        }
        text.Append("   paddle: ").Append(paddle.gameObject.activeSelf ? paddle.textDisplay.text : "-");
        text.Append("   tokens: ").Append(GameControllerScript.instance.tokens).AppendLine();
        if (sceneScript.GetState() == GameSceneScript.EState.Title)
        {
            text.AppendLine("   [title] tap to play");
        }
        if (alertPanel.state == AlertPanelScript.EState.On)
        {
            text.Append("   [dialog] ").Append(alertPanel.title.text).Append(": ").Append(alertPanel.description.text);
            text.Append(ButtonShown(alertPanel.tickButton) ? "   (tick)" : "").AppendLine(ButtonShown(alertPanel.crossButton) ? " (cross)" : "");
        }
        return text.ToString();
    }
}
