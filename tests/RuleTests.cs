/*
 * Tests the rules under the game's jobs: weighted random picks and the row where a type unlocks,
 * the bonus on each hundredth row, tile colours by health, the ball's kill and axis-nudge rules,
 * the paddle's limits and the object pool. Most load a scene with a changed grid, then set fields
 * on pooled objects or move a ball directly, and step frames to watch the rule act.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using EType = GridEntityScript.EType;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests : SceneTest
{
    [Fact]
    public void WeightedPicksFollowTheWeightsAndLockedTypesWaitForTheirRow()
    {
        // A fixed seed, so the 8000 draws and the ratio checked below repeat from run to run.
        UnityEngine.Random.InitState(3);
        int[] picks = new int[4];
        for (int i = 0; i < 8000; i++)
        {
            picks[RandomExt.WeightedRange(new float[] { 0, 1, 3, 0 })]++;
        }
        // Zero weights are never picked; weights 1 and 3 should split the draws near 2000 to 6000,
        // a ratio close to 3.
        Assert.Equal(0, picks[0] + picks[3]);
        Assert.InRange(picks[2] / (float)picks[1], 2.7f, 3.3f);

        // Spinners outweigh normal tiles, but unlock only from the row of health 3.
        foreach (int row in new[] { 2, 3 })
        {
            Load(grid =>
            {
                Only(grid, EType.NormalTile, 7);
                grid.easyEntityTypeWeight[(int)EType.SpinnerTile] = 100;
                grid.entityTypeAvailableFrom[(int)EType.SpinnerTile] = 3;
                // startTileHealth sets the row's health: at 2 no spinner may appear, at 3 its
                // weight of 100 must bring at least one.
                grid.startTileHealth = row;
            });
            scene.RunUntilWaiting();
            Assert.Equal(row == 3, Active(EType.SpinnerTile).Count > 0);
        }
    }

    [Fact]
    public void EveryHundredthRowFillsFreeCellsWithTokensAndAllowsAContinueAgain()
    {
        Load(grid => { Only(grid, EType.NormalTile, 2); grid.startTileHealth = 100; });
        // Marked used so the test can see the hundredth row clear the flag.
        GameControllerScript.instance.continueUsed = true;
        string output = Output(() => scene.RunUntilWaiting());
        List<GridEntityScript> tokens = OnBoard().Where(entity => entity.type == EType.Token).ToList();
        // Seven columns over rows 2 to 8 make 49 cells; the two tiles leave 47 for tokens.
        Assert.Equal(7 * 7 - 2, tokens.Count);
        Assert.All(tokens, token => Assert.InRange(token.gridCell.y, 2, 8));
        Assert.False(GameControllerScript.instance.continueUsed);
        Assert.Contains("sound: break100", output);
    }

    [Fact]
    public void TileColoursRunFromTheWeakestTileOnTheBoardToTheStrongest()
    {
        Load(grid => { Only(grid, EType.NormalTile, 1); grid.startTileHealth = 50; });
        StartGame();
        // One tile raised to 90, so the board spans health from the new row's 51 up toward 90.
        OnBoard()[0].GetComponent<TileScript>().Reset(Grid.grid, Grid.entityPools[(int)EType.NormalTile], 90);
        PlayTurnAt(new Vector3(0, 0, 5));
        List<TileScript> tiles = OnBoard().Select(entity => entity.GetComponent<TileScript>()).OrderBy(tile => tile.health).ToList();
        // The new row's tile is weakest at 51; the raised tile, after the turn's hits, stays
        // between 61 and 90.
        Assert.Equal(51, tiles[0].health);
        Assert.InRange(tiles[1].health, 61, 90);
        // Colour gap as the sum of the absolute red, green and blue differences, read back from
        // the material's _Colour.
        System.Func<TileScript, Color, float> distance = (tile, expected) =>
        {
            Color colour = tile.objectToFade.GetComponent<MeshRenderer>().material.GetColor("_Colour");
            return Mathf.Abs(colour.r - expected.r) + Mathf.Abs(colour.g - expected.g) + Mathf.Abs(colour.b - expected.b);
        };
        // The weakest takes colourEasy and the strongest colourHard, each within 0.05.
        Assert.InRange(distance(tiles[0], tiles[0].colourEasy), 0, 0.05f);
        Assert.InRange(distance(tiles[1], tiles[1].colourHard), 0, 0.05f);
    }

    [Fact]
    public void ABallIsKilledOutOfBoundsOrWhenItTouchesNoTileForTooLong()
    {
        Load();
        StartGame();
        scene.Aim(0, -0.2f);
        Frames(1);
        BallScript ball = Balls(BallScript.EState.Moving)[0];
        // Far outside the grid: one frame later the ball is switched off, and the turn still ends
        // with the arrow back.
        ball.transform.position = new Vector3(100, 0.25f, 0);
        Frames(1);
        Assert.False(ball.gameObject.activeSelf);
        scene.RunUntilWaiting();
        Assert.True(scene.launchArrow.gameObject.activeSelf);

        foreach (GameObject item in Grid.entityPools[(int)EType.Ball].GetAllObjects())
        {
            // A short kill time: the ball is alive 11 frames after launch and gone by 16.
            item.GetComponent<BallScript>().timeBeforeKillBall = 0.2f;
        }
        scene.Aim(0, -0.2f);
        Frames(1);
        ball = Balls(BallScript.EState.Moving)[0];
        Frames(10);
        Assert.True(ball.gameObject.activeSelf);
        Frames(5);
        Assert.False(ball.gameObject.activeSelf);
    }

    [Fact]
    public void ABallBouncingAlongAnAxisIsNudgedOffItAfterTooManyHits()
    {
        // An empty board, so only the walls meet the ball.
        Load(grid => Only(grid, EType.NormalTile, 0));
        StartGame();
        foreach (GameObject item in Grid.entityPools[(int)EType.Ball].GetAllObjects())
        {
            item.GetComponent<BallScript>().maxAxisCollisions = 2;
        }
        scene.Aim(0, -0.2f);
        Frames(1);
        BallScript ball = Balls(BallScript.EState.Moving)[0];
        // A pure x path at speed 12: after 60 frames it is still on the axis, and 120 frames later
        // it has picked up z speed above 0.5.
        ball.transform.position = new Vector3(0, 0.25f, 0);
        ball.rBody.velocity = new Vector3(12, 0, 0);
        Frames(60);
        Assert.Equal(0, ball.rBody.velocity.z);
        Frames(120);
        Assert.True(Mathf.Abs(ball.rBody.velocity.z) > 0.5f);
    }

    [Fact]
    public void ThePaddleStopsAtTheEdgesOfTheGrid()
    {
        Load();
        StartGame();
        // Targets far past either side stop at x = 3.5 and -3.5, and the paddle then reports it is
        // not moving.
        scene.paddle.SetPosition(new Vector3(100, 0, 0));
        Frames(60);
        Assert.Equal(3.5f, scene.paddle.transform.localPosition.x, 3);
        Assert.False(scene.paddle.IsMoving());
        scene.paddle.SetPosition(new Vector3(-100, 0, 0));
        Frames(60);
        Assert.Equal(-3.5f, scene.paddle.transform.localPosition.x, 3);
    }

    [Fact]
    public void AUsedUpPoolHandsOutNothingAndATileThenBreaksWithoutAnEffect()
    {
        Load();
        GameObject poolObject = new GameObject("Pool");
        // Kept inactive while prefab and size are set, then switched on.
        poolObject.SetActive(false);
        poolObject.transform.SetParent(scene.root.transform);
        ObjectPoolScript pool = poolObject.AddComponent<ObjectPoolScript>();
        pool.prefab = new GameObject("Item");
        pool.size = 2;
        poolObject.SetActive(true);
        GameObject first = pool.GetFreeObject(false);
        Assert.NotNull(pool.GetFreeObject(false));
        // With size 2 a third plain request gets null, while passing true still hands one out.
        Assert.Null(pool.GetFreeObject(false));
        Assert.NotNull(pool.GetFreeObject(true));
        pool.ReleaseObject(first);
        // A released object is the next one handed out.
        Assert.Same(first, pool.GetFreeObject(false));
        Object.Destroy(pool.prefab);

        StartGame();
        // Drain the effect pool so none is free when the tile breaks.
        while (Grid.destructionEffectPool.GetFreeObject(false) != null)
        {
        }
        TileScript tile = OnBoard()[0].GetComponent<TileScript>();
        // The tile still goes inactive even though no effect could be taken.
        tile.Eliminate();
        Assert.False(tile.gameObject.activeSelf);
    }
}
