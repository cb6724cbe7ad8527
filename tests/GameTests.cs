/*
 * Drives the scene that MainScene builds through the engine loop and checks the game's rules from
 * the outside. The constructor registers and loads "Main" again for each test, so every test
 * begins from a fresh board. Time moves only through MainScene.frames, at 1/60 s a frame. Between
 * frames, tests set Game fields or call its methods directly. Parallel runs are turned off because
 * the engine, Input and MainScene keep static state that all tests share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the scene that example/ builds, frame by frame, as the example does.</summary>
public class GameTests
{
    /// <summary>
    /// These read MainScene's fields on every use, so after a scene reload they point at the newly
    /// built objects.
    /// </summary>
    private Game game => MainScene.game;
    private Player player => MainScene.player;

    public GameTests()
    {
        Engine.registerScene("Main", MainScene.build);
        Engine.load("Main");
    }

    /// <summary>
    /// Seeds are counted too, so a fresh board gives 4.
    /// </summary>
    private int tiles() => game.inkplot.Sum(list => list.Count);

    private int hearts() => MainScene.objects("heart").Count;

    private void assertAt(float x, float y)
    {
        Assert.Equal(x, player.rect.position.x, 0.01f);
        Assert.Equal(y, player.rect.position.y, 0.01f);
    }

    [Fact]
    public void startShowsThreeHeartsASeedOnEachEdgeAndAFullMeter()
    {
        Assert.Equal(3, hearts());
        Assert.Equal("0", game.cointext.text);
        Assert.False(game.loseText.enabled);
        Vector3[] seeds = game.inkplot.Select(list => Assert.Single(list).transform.position).ToArray();
        // Seed lists run top edge, right, bottom, left; the InRange checks below take maxY as the
        // lower bound, so maxY is never above minY.
        Assert.Equal(new[] { player.minY, player.maxX, player.maxY, player.minX }, new[] { seeds[0].y, seeds[1].x, seeds[2].y, seeds[3].x });
        Assert.All(game.inkplot, list => Assert.Same(game.startTileMaterial, list[0].GetComponent<Image>().material));
        Assert.Equal(1, game.inkProgress.percentage);
        // A full meter is expected to be 400 pixels wide.
        Assert.Equal(400, game.inkProgress.GetComponent<RectTransform>().sizeDelta.x);

        // Game.Start before Player.Start still scales the clean radius from the board.
        Engine.registerScene("Main", () => { MainScene.build(); Engine.components.Remove(game); Engine.components.Insert(0, game); });
        Engine.load("Main");
        game.createInkPlot(500, 270, 1, false);
        game.clean();
        Assert.Equal("1", game.cleantext.text);
    }

    [Fact]
    public void inkGrowsFromItsListFasterEachFiveRoundsUntilMaxInkLoses()
    {
        game.goldProb = 1;
        // 660 frames are 11 seconds of game time.
        MainScene.frames(660);

        Assert.Equal(2f * 0.9f, game.creationTime, 0.0001f);
        foreach (List<GameObject> list in game.inkplot)
        {
            foreach (Vector3 tile in list.Skip(1).Select(t => t.transform.position))
            {
                // Every grown tile must lie 68 × 2 / 3 ≈ 45.33 pixels from some tile of its own
                // list.
                Assert.Contains(list, parent => Mathf.Abs(Vector3.Distance(parent.transform.position, tile) - 68 * 2f / 3) < 0.01f);
                Assert.InRange(tile.x, player.minX, player.maxX);
                Assert.InRange(tile.y, player.maxY, player.minY);
            }
            Assert.All(list.Skip(1), tile => Assert.Equal("gold", tile.tag));
        }

        // One more tile reaches maxInk, so growth within the next 2 seconds must end the game.
        game.maxInk = tiles() + 1;
        MainScene.frames(120);
        Assert.True(game.losed);
    }

    [Fact]
    public void keysAndThePointerBelowTheBoardTopMoveThePlayer()
    {
        // At moveSpeed 200 px/s, 60 frames move the player 200 pixels: x goes from 400 to 600.
        MainScene.frames(60, KeyCode.D);
        assertAt(600, 270);
        // Half a second with the pointer at y 490 leaves the player still; at (100, 100) each
        // coordinate moves 100 pixels.
        MainScene.frames(30, null, new Vector3(100, 490));
        assertAt(600, 270);
        MainScene.frames(30, null, new Vector3(100, 100));
        assertAt(500, 170);
    }

    [Fact]
    public void playerIsClampedAtTheBoardEdges()
    {
        player.invincibleTime = 1000;
        // Each 300-frame run is 5 seconds, about 1000 pixels at 200 px/s, more than the board is
        // wide, so the player ends against the edge; the long invincibleTime keeps ink from
        // costing hearts or sending the player back.
        MainScene.frames(300, KeyCode.RightArrow);
        MainScene.frames(300, KeyCode.UpArrow);
        // 740 = 760 − 20 and 480 = 500 − 20: the corner objects inset by half the player's 40
        // pixels.
        assertAt(740, 480);
        MainScene.frames(300, KeyCode.LeftArrow);
        MainScene.frames(300, KeyCode.DownArrow);
        assertAt(60, 60);
    }

    [Fact]
    public void goldGivesTwoCoinsAndGoesWhileInkCostsAHeartAndSendsThePlayerBack()
    {
        game.goldProb = 1;
        // A gold tile 30 pixels from the player's centre overlaps it, since 30 < (40 + 30) / 2, so
        // the next frame sends the trigger.
        game.createInkPlot(430, 270, 0, false);
        GameObject gold = game.inkplot[0][1];
        MainScene.frames(1);
        Assert.Equal("2", game.cointext.text);
        Assert.DoesNotContain(game.inkplot, list => list.Contains(gold));
        Assert.Empty(MainScene.objects("gold"));

        game.goldProb = 0;
        // Half a second of D moves the player to x 500, so ink at 530 overlaps it (30 < 40).
        MainScene.frames(30, KeyCode.D);
        game.createInkPlot(530, 270, 0, false);
        MainScene.frames(20);
        Assert.Equal(2, hearts());
        assertAt(400, 270);
        Assert.InRange(player.GetComponent<Image>().color.a, player.minOpacity, 0.9f);
    }

    [Fact]
    public void aTouchWhileImmuneCostsNothing()
    {
        game.goldProb = 0;
        game.createInkPlot(430, 270, 0, false);
        MainScene.frames(1);
        // One frame after the first hit the player is immune, so this overlap at 370 costs no
        // heart.
        game.createInkPlot(370, 270, 0, false);
        MainScene.frames(1);
        Assert.Equal(2, hearts());
    }

    [Fact]
    public void cleanOnSpaceOrTheButtonTakesTheInkAroundThePlayer()
    {
        game.goldProb = 0;
        // The tiles lie 80, 200 and 100 pixels from the player; the expected result clears the two
        // within 100 and keeps the one at 200, and only the one at 100 is gold, giving 1 coin.
        game.createInkPlot(480, 270, 1, false);
        game.createInkPlot(600, 270, 3, false);
        game.goldProb = 1;
        game.createInkPlot(400, 370, 2, false);
        MainScene.frames(1, KeyCode.Space);
        Assert.Equal("2", game.cleantext.text);
        Assert.Equal("1", game.cointext.text);
        Assert.Equal(0, game.inkProgress.percentage);
        Assert.Equal(new[] { 1, 1, 1, 2 }, game.inkplot.Select(list => list.Count));

        // One second refills the emptied meter; the click lands on the centre of the 120 × 40
        // Clean button at (700, 560).
        MainScene.frames(60);
        game.createInkPlot(400, 170, 1, false);
        MainScene.frames(1, null, new Vector3(700, 560));
        Assert.Equal("3", game.cleantext.text);
    }

    [Fact]
    public void cleanIsRefusedUnderNineTenthsAndAfterTheLoss()
    {
        game.goldProb = 0;
        game.createInkPlot(480, 270, 1, false);
        // 0.89 is just under the 0.9 needed, and after lose even a full meter is refused, so
        // neither call may remove the tile.
        game.inkProgress.percentage = 0.89f;
        game.clean();
        game.inkProgress.percentage = 1;
        game.lose();
        game.clean();
        Assert.Equal(2, game.inkplot[1].Count);
        Assert.Equal("0", game.cleantext.text);
    }

    [Fact]
    public void seedsAreKeptByACleanAndNeverGold()
    {
        Vector3 seed = game.inkplot[0][0].transform.position;
        // The player stands 60 pixels below the seed, within reach of a clean, and the seed must
        // survive it.
        player.rect.position = new Vector3(seed.x, seed.y - 60);
        game.clean();
        MainScene.frames(1);
        Assert.Contains(game.inkplot[0][0], MainScene.objects("ink"));

        game.goldProb = 1;
        // With true as the last argument, the tile stays ink even though goldProb is 1.
        game.createInkPlot(400, 200, 1, true);
        Assert.Equal("ink", game.inkplot[1][1].tag);
    }

    [Fact]
    public void theMeterRefillsInReplenishTime()
    {
        game.inkProgress.percentage = 0;
        MainScene.frames(30);
        // 30 frames are half the refill, and 200 pixels is half the full 400-pixel width.
        Assert.Equal(0.5f, game.inkProgress.percentage, 0.01f);
        Assert.Equal(200, game.inkProgress.GetComponent<RectTransform>().sizeDelta.x, 1f);
        // 40 more frames go past the remaining half second, and the meter stops at 1.
        MainScene.frames(40);
        Assert.Equal(1, game.inkProgress.percentage);
        Assert.Equal(400, game.inkProgress.GetComponent<RectTransform>().sizeDelta.x);
    }

    [Fact]
    public void bubblesDriftAboutHalfTheCleanRadiusThenGo()
    {
        game.clean();
        List<GameObject> bubbles = MainScene.objects("bubble");
        Assert.Equal(10, bubbles.Count);
        MainScene.frames(59);
        // After 59 frames every bubble is still 20 to 68 pixels from the player; two frames later,
        // past one second, they and their group are gone.
        Assert.All(bubbles, bubble => Assert.InRange(Vector3.Distance(bubble.transform.position, player.rect.position), 20, 68));
        MainScene.frames(2);
        Assert.Empty(MainScene.objects("bubble"));
        Assert.Empty(MainScene.objects("bubbles"));
    }

    [Fact]
    public void theLastHeartEndsTheGameAndSpaceStartsAFreshOne()
    {
        game.goldProb = 0;
        game.addCoin(2);
        for (int i = 0; i < 3; i++)
        {
            game.createInkPlot(430, 270, 0, false);
            // 200 frames between the three hits let immunity run out, so each hit costs one of the
            // three hearts.
            MainScene.frames(200);
        }
        Assert.Equal("Game Over\nGold: 2  Ink: 0\n Space to restart", game.loseText.text);
        Assert.True(game.loseText.enabled);
        Assert.False(game.GetComponent<AudioSource>().isPlaying);
        int ink = tiles();
        // After the loss, 5 more seconds must grow no ink and keep the coins.
        MainScene.frames(300);
        Assert.Equal(ink, tiles());
        Assert.Equal("2", game.cointext.text);

        // Space after the loss must give a fresh board, with 3 hearts and the 4 seeds.
        MainScene.frames(1, KeyCode.Space);
        Assert.False(game.losed);
        Assert.Equal(3, hearts());
        Assert.Equal(4, tiles());
    }

    [Fact]
    public void aCompleteRandomPlotLandsOnTheBoardInSomeList()
    {
        game.createCompleteRandomPlot();
        // Exactly one list gains the random tile, and the tile must lie inside the board.
        Vector3 tile = Assert.Single(game.inkplot, list => list.Count == 2)[1].transform.position;
        Assert.InRange(tile.x, player.minX, player.maxX);
        Assert.InRange(tile.y, player.maxY, player.minY);
    }

    [Fact]
    public void nonUniformGivesMinForEmptyAndReversedRanges()
    {
        Assert.Equal(5, game.nonUniform(5, 5));
        Assert.Equal(5, game.nonUniform(5, 2));
    }

    [Fact]
    public void standingNextToASeedNeitherFreezesTheSpawnNorGetsInkedOn()
    {
        Vector3 seed = game.inkplot[0][0].transform.position;
        player.rect.position = new Vector3(seed.x, seed.y - 50);
        player.invincibleTime = 1000;

        // The 20-second wait makes a spawn that never returns fail this test instead of blocking
        // the run; 60 seconds of play must still grow more than 20 tiles, none within 72 pixels of
        // the player.
        Assert.True(Task.Run(() => MainScene.frames(3600)).Wait(TimeSpan.FromSeconds(20)));
        Assert.True(tiles() > 20);
        Assert.All(game.inkplot.SelectMany(list => list.Skip(1)), tile => Assert.True(Vector3.Distance(tile.transform.position, player.rect.position) >= 72));
    }

    [Fact]
    public void aRoundMakesOneToMaxPlotTiles()
    {
        List<int> made = new List<int>();
        // Records how many tiles each growing frame adds over 40 seconds. Every round must add
        // between 1 and maxPlot, and maxPlot must come up at least once.
        for (int frame = 0, before = tiles(); frame < 2400; frame++, before = tiles())
        {
            MainScene.frames(1);
            if (tiles() > before)
            {
                made.Add(tiles() - before);
            }
        }

        Assert.All(made, n => Assert.InRange(n, 1, game.maxPlot));
        Assert.Contains(game.maxPlot, made);
    }
}
