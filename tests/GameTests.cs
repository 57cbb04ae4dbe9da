/*
 * Plays whole games through the scene that Load builds and reads back what changed: game states,
 * grid rows of each entity, pooled balls, the launch arrow and the paddle's text. Load takes an
 * optional change to the grid's settings before the scene runs, and can be called again inside one
 * test to start over with a different setup. StartGame, Tap, Aim, Mouse, PlayTurnAt and
 * RunUntilWaiting drive play forward, while OnBoard, Balls and Active pick out entities by place,
 * ball state or type for the assertions.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using EType = GridEntityScript.EType;

/// <summary>
/// One test a job of the game, played through the scene as the start builds it.
/// </summary>
public class GameTests : SceneTest
{
    [Fact]
    public void TitleWaitsForAPressThatDropsTheFirstRow()
    {
        Load();
        scene.RunUntilWaiting();
        Assert.Equal(GameSceneScript.EState.Title, scene.sceneScript.GetState());
        Assert.True(scene.introBallRoot.activeSelf);
        // Without a press the title holds: 120 frames later the state is unchanged and every
        // entity still sits on row 8.
        Frames(120);
        Assert.Equal(GameSceneScript.EState.Title, scene.sceneScript.GetState());
        Assert.NotEmpty(OnBoard());
        Assert.All(OnBoard(), entity => Assert.Equal(8, entity.gridCell.y));

        // One tap starts play and drops the row one cell, from 8 to 7, with the arrow out and the
        // paddle showing 1.
        scene.Tap();
        scene.RunUntilWaiting();
        Assert.Equal(GameSceneScript.EState.Normal, scene.sceneScript.GetState());
        Assert.All(OnBoard(), entity => Assert.Equal(7, entity.gridCell.y));
        Assert.True(scene.launchArrow.gameObject.activeSelf);
        Assert.Equal("1", scene.paddle.textDisplay.text);
    }

    [Fact]
    public void ArrowPointsOppositeTheDragWithinTheLaunchAngleAndBallsFireOneByOne()
    {
        // Three balls, so the test can watch them leave one after another.
        Load(grid => grid.startNumBalls = 3);
        StartGame();
        foreach (GameObject item in Grid.entityPools[(int)EType.Ball].GetAllObjects())
        {
            item.GetComponent<BallScript>().SetState(BallScript.EState.Intro);
        }
        // Press at the origin for one frame, then hold a drag of 0.05 across and 0.2 down for 60
        // frames.
        scene.Mouse(0, 0, true, 1);
        scene.Mouse(0.05f, -0.2f, true, 60);
        // The arrow should point against the drag, with x scaled by Screen.width / Screen.height =
        // 720 / 1280 = 0.5625, so the drag (0.05, -0.2) expects (-0.028125, 0, 0.2).
        Vector3 opposite = new Vector3(-0.05f * Screen.width / Screen.height, 0, 0.2f);
        Assert.InRange(Vector3.Angle(opposite, scene.launchArrow.GetArrowDirection()), 0, 0.5f);

        // Left unbounded, this near-sideways drag would aim about 88° from forward (atan(0.28125 /
        // 0.01)); the assertion holds it at about 70°, still pointing left against the rightward
        // drag.
        scene.Mouse(0.5f, -0.01f, true, 60);
        Vector3 aim = scene.launchArrow.GetArrowDirection();
        Assert.InRange(Vector3.Angle(Vector3.forward, aim), 69.5f, 70.5f);
        Assert.True(aim.x < 0);

        // Letting go for two frames fires the first ball along the aim.
        scene.Mouse(0.5f, -0.01f, false, 2);
        Assert.Single(Balls(BallScript.EState.Moving));
        Assert.InRange(Vector3.Angle(aim, Balls(BallScript.EState.Moving)[0].rBody.velocity), 0, 0.5f);
        // Five frames after release only one ball is out, and by twenty all three are, so the
        // shots leave one at a time.
        Frames(3);
        Assert.Single(Balls(BallScript.EState.Moving));
        Frames(15);
        Assert.Equal(3, Balls(BallScript.EState.Moving).Count);
        // Each launched ball collides as a solid, enabled sphere on the Ball layer.
        Assert.All(Balls(BallScript.EState.Moving), ball => Assert.True(ball.sphere.enabled && !ball.sphere.isTrigger && ball.gameObject.layer == LayerMask.NameToLayer("Ball")));
    }

    [Fact]
    public void ATurnTakesAPointAHitBreaksTilesAtZeroAndDropsTheRows()
    {
        // Normal tiles at health 2, so one hit on the target leaves it alive and a second breaks
        // it.
        Load(grid => { Only(grid, EType.NormalTile, 7); grid.startTileHealth = 2; });
        StartGame();
        // The tile in column 4 of row 7 is the one aimed at.
        GameObject target = At(4, 7);
        PlayTurnAt(target.transform.position);
        TileScript tile = target.GetComponent<TileScript>();
        // One hit takes health 2 to 1 and the label follows; the end of the turn drops the tile to
        // row 6.
        Assert.Equal(1, tile.health);
        Assert.Equal("1", target.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(6, tile.entity.gridCell.y);
        // Untouched tiles keep health 2, while the seven tiles of the new row 7 start one higher,
        // at 3.
        Assert.All(OnBoard().Where(entity => entity.gridCell.y == 6 && entity.gameObject != target), entity => Assert.Equal(2, entity.GetComponent<TileScript>().health));
        Assert.Equal(7, OnBoard().Count(entity => entity.gridCell.y == 7 && entity.GetComponent<TileScript>().health == 3));
        // The paddle went to where the ball came back, right of the middle.
        Assert.InRange(scene.paddle.transform.localPosition.x, 1, 3.5f);
        Assert.Empty(Balls(BallScript.EState.Moving));

        // A second shot at the target brings its health to 0.
        Vector2 drag = DragToward(target.transform.position);
        scene.Aim(drag.x, drag.y);
        bool burst = false, broken = false;
        // Polled every frame until the player is asked again, because both the break and the burst
        // effect are over by then.
        while (!scene.WaitsForPlayer())
        {
            Frames(1);
            // The pool hands the broken tile's object out again for the new row.
            broken |= !target.activeSelf;
            burst |= Grid.destructionEffectPool.GetAllActiveObjectsList().Count > 0;
        }
        Assert.True(broken);
        Assert.True(burst);
        // Sixty frames later every destruction effect is back in its pool.
        Frames(60);
        Assert.Empty(Grid.destructionEffectPool.GetAllActiveObjectsList());
        // A new aim does not fire from the old swipe.
        Assert.True(scene.WaitsForPlayer());
    }

    [Fact]
    public void APickupBallAddsABallAndATokenAddsToTheTotal()
    {
        // A row of pickup balls: the one caught adds a ball, so the paddle shows 2, and the six
        // left drop to row 6.
        Load(grid => Only(grid, EType.Ball, 7));
        StartGame();
        scene.Aim(0, -0.2f);
        scene.RunUntilWaiting();
        Assert.Equal("2", scene.paddle.textDisplay.text);
        Assert.Equal(6, Balls(BallScript.EState.Pickup).Count(ball => ball.entity.gridCell.y == 6));

        // A fresh game with a row of tokens: the one taken adds 1 to the controller's total, the
        // other six drop, and the ball count stays 1.
        Load(grid => Only(grid, EType.Token, 7));
        StartGame();
        scene.Aim(0, -0.2f);
        scene.RunUntilWaiting();
        Assert.Equal(1, GameControllerScript.instance.tokens);
        Assert.Equal(6, OnBoard().Count(entity => entity.gridCell.y == 6));
        Assert.Equal("1", scene.paddle.textDisplay.text);
    }

    /// <summary>How near the ball comes to the one magnet or fan when aimed a cell beside it.</summary>
    private float NearestPass(EType type)
    {
        // A board with a single source of that type.
        Load(grid => Only(grid, type, 1));
        StartGame();
        Vector3 source = Active(type)[0].transform.position;
        // The aim point is one cell toward the middle: left of a source on the right, otherwise
        // right.
        Vector3 beside = source + (source.x > 0 ? Vector3.left : Vector3.right);
        Vector2 drag = DragToward(beside);
        scene.Aim(drag.x, drag.y);
        Frames(1);
        BallScript ball = Balls(BallScript.EState.Moving)[0];
        // Only the upward flight counts: the loop ends once the ball turns back (z velocity not
        // above 0) or leaves the Moving state.
        float nearest = float.MaxValue;
        while (ball.state == BallScript.EState.Moving && ball.rBody.velocity.z > 0)
        {
            Vector3 offset = ball.transform.position - source;
            // Measured flat, in x and z, so a difference in height does not count.
            nearest = Mathf.Min(nearest, new Vector3(offset.x, 0, offset.z).magnitude);
            Frames(1);
        }
        return nearest;
    }

    [Fact]
    public void MagnetsPullAndFansPushABallOffItsPath()
    {
        // Unbent, the ball would pass 0.96 to 1 from the source.
        Assert.InRange(NearestPass(EType.MagnetTile), 0, 0.9f);
        // A fan must keep the ball farther off than the straight pass would.
        Assert.InRange(NearestPass(EType.FanTile), 1.05f, 3);
    }

    private void PlayUntilDialog()
    {
        // Straight-up shots, at most 12 turns, until the dialog is fully on; the assertion fails
        // the test if it never comes.
        for (int turn = 0; turn < 12 && scene.alertPanel.state != AlertPanelScript.EState.On; turn++)
        {
            scene.Aim(0, -0.2f);
            scene.RunUntilWaiting();
        }
        Assert.Equal(AlertPanelScript.EState.On, scene.alertPanel.state);
    }

    [Fact]
    public void GameOverOffersAVideoContinueThatClearsTheLowestRows()
    {
        // Tiles of health 50 that the shots cannot clear, so the rows march down to the bottom.
        Load(grid => { Only(grid, EType.NormalTile, 3); grid.startTileHealth = 50; });
        StartGame();
        PlayUntilDialog();
        Assert.Equal("CONTINUE?", scene.alertPanel.title.text);
        // The dialog came once a tile reached row 0.
        Assert.Contains(OnBoard(), entity => entity.gridCell.y == 0);

        // Accepting the continue resumes play with rows 0 to 2 cleared; the token total stays 0,
        // so this reward pays no tokens.
        scene.alertPanel.OnTick();
        scene.RunUntilWaiting();
        Assert.Equal(GameSceneScript.EState.Normal, scene.sceneScript.GetState());
        Assert.True(scene.launchArrow.gameObject.activeSelf);
        Assert.DoesNotContain(OnBoard(), entity => entity.gridCell.y < 3);
        Assert.Equal(0, GameControllerScript.instance.tokens);

        // The continue is used up: the next game over only offers a new game.
        PlayUntilDialog();
        // The second time the title reads GAME OVER with no cross, and the tick goes back to the
        // title with a fresh row 8 at health 50.
        Assert.Equal("GAME OVER", scene.alertPanel.title.text);
        Assert.False(scene.alertPanel.crossButton.activeSelf);
        scene.alertPanel.OnTick();
        scene.RunUntilWaiting();
        Assert.Equal(GameSceneScript.EState.Title, scene.sceneScript.GetState());
        Assert.All(OnBoard(), entity => Assert.Equal(8, entity.gridCell.y));
        Assert.All(OnBoard(), entity => Assert.Equal(50, entity.GetComponent<TileScript>().health));
    }

    [Fact]
    public void DecliningTheContinueLeadsToANewGame()
    {
        Load(grid => { Only(grid, EType.NormalTile, 3); grid.startTileHealth = 50; });
        StartGame();
        PlayUntilDialog();
        // Declining brings the GAME OVER dialog with the board already emptied.
        scene.alertPanel.OnCross();
        scene.RunUntilWaiting();
        Assert.Equal("GAME OVER", scene.alertPanel.title.text);
        Assert.Equal(AlertPanelScript.EState.On, scene.alertPanel.state);
        Assert.Empty(OnBoard());

        // The tick goes to the title, and a tap there starts a new game with one ball and the row
        // at 7.
        scene.alertPanel.OnTick();
        scene.RunUntilWaiting();
        scene.Tap();
        scene.RunUntilWaiting();
        Assert.Equal(GameSceneScript.EState.Normal, scene.sceneScript.GetState());
        Assert.Equal("1", scene.paddle.textDisplay.text);
        Assert.All(OnBoard(), entity => Assert.Equal(7, entity.gridCell.y));
    }

    [Fact]
    public void ShopItemSwitchesTheModelOfEveryPooledBallAndTheIntroBall()
    {
        Load();
        scene.RunUntilWaiting();
        // Switched while the title is showing, so the check covers the balls already in the pool
        // plus the intro ball.
        Grid.SetShopItem(GameSceneScript.EShopItem.Striped);
        BallScript intro = scene.introBallRoot.GetComponentInChildren<BallScript>();
        foreach (BallScript ball in Grid.entityPools[(int)EType.Ball].GetAllObjects().Select(item => item.GetComponent<BallScript>()).Append(intro))
        {
            Assert.False(ball.models[0].activeSelf);
            Assert.True(ball.models[1].activeSelf);
            // The striped model is the second one, shown at scale 1.2.
            Assert.Equal(1.2f, ball.transform.localScale.x, 3);
        }
    }
}
