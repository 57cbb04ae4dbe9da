using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using EType = GridEntityScript.EType;

// The engine stand-in is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the game's scene as the start does, seeded, and tears it down after each test.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected GameScene scene;
    protected GridControllerScript Grid { get { return scene.gridController; } }

    /// <summary>A fresh scene; setup changes inspector values before the first frame.</summary>
    protected void Load(Action<GridControllerScript> setup = null)
    {
        Dispose();
        UnityEngine.Random.InitState(7);
        Input.SetMouse(Vector2.zero, false);
        scene = GameScene.Build();
        if (setup != null)
        {
            setup(Grid);
        }
    }

    /// <summary>As at the end of a run of the program: the scene is gone and no singleton is
    /// left for the next one.</summary>
    public void Dispose()
    {
        if (scene != null)
        {
            UnityEngine.Object.Destroy(scene.root);
            scene = null;
        }
        foreach (Type type in typeof(GameSceneScript).Assembly.GetTypes())
        {
            FieldInfo instance = type.GetField("<instance>k__BackingField", BindingFlags.Static | BindingFlags.NonPublic);
            if (instance != null)
            {
                instance.SetValue(null, null);
            }
        }
    }

    /// <summary>Every new row holds count entities of one type, unlocked from the first row.</summary>
    protected static void Only(GridControllerScript grid, EType type, int count)
    {
        int types = grid.entityPools.Length;
        grid.easyEntityTypeWeight = new float[types];
        grid.easyEntityTypeWeight[(int)type] = 1;
        grid.hardEntityTypeWeight = grid.easyEntityTypeWeight;
        grid.easyEntityTypePerRowMax = Enumerable.Repeat(7, types).ToArray();
        grid.hardEntityTypePerRowMax = grid.easyEntityTypePerRowMax;
        grid.entityTypeAvailableFrom[(int)type] = 1;
        grid.easyNumberOfEntitiesPerRowWeights = new float[8];
        grid.easyNumberOfEntitiesPerRowWeights[count] = 1;
        grid.hardNumberOfEntitiesPerRowWeights = grid.easyNumberOfEntitiesPerRowWeights;
    }

    /// <summary>From the title to the first aim.</summary>
    protected void StartGame()
    {
        scene.RunUntilWaiting();
        scene.Tap();
        scene.RunUntilWaiting();
    }

    protected List<GameObject> Active(EType type)
    {
        return Grid.entityPools[(int)type].GetAllActiveObjectsList();
    }

    /// <summary>Tiles, tokens and pickup balls on the board.</summary>
    protected List<GridEntityScript> OnBoard()
    {
        return Grid.entityPools.SelectMany(pool => pool.GetAllActiveObjectsList())
            .Where(item => !item.GetComponent<BallScript>() || item.GetComponent<BallScript>().state == BallScript.EState.Pickup)
            .Select(item => item.GetComponent<GridEntityScript>()).ToList();
    }

    protected GameObject At(int x, int y)
    {
        return OnBoard().First(entity => entity.gridCell.x == x && entity.gridCell.y == y).gameObject;
    }

    protected List<BallScript> Balls(BallScript.EState state)
    {
        return Active(EType.Ball).Select(item => item.GetComponent<BallScript>()).Where(ball => ball.state == state).ToList();
    }

    /// <summary>The drag, in viewport units, that launches the waiting ball at a world point.</summary>
    protected Vector2 DragToward(Vector3 target)
    {
        Vector3 direction = target - Balls(BallScript.EState.Static)[0].transform.position;
        float size = Camera.main.orthographicSize * 2, aspect = (float)Screen.width / Screen.height;
        Vector2 drag = new Vector2(-direction.x / (size * aspect), -direction.z / size);
        return new Vector2(drag.x * 0.2f / drag.magnitude, drag.y * 0.2f / drag.magnitude);
    }

    /// <summary>Aims at a world point and plays the turn out.</summary>
    protected void PlayTurnAt(Vector3 target)
    {
        Vector2 drag = DragToward(target);
        scene.Aim(drag.x, drag.y);
        scene.RunUntilWaiting();
    }

    protected void Frames(int count)
    {
        scene.Mouse(0, 0, false, count);
    }

    /// <summary>What the action writes to the console.</summary>
    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter written = new StringWriter();
        Console.SetOut(written);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return written.ToString();
    }
}
