using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the scene that example/ builds, frame by frame, as the example does.</summary>
public class GameTests
{
    private Game game => MainScene.game;
    private Player player => MainScene.player;

    public GameTests()
    {
        Engine.registerScene("Main", MainScene.build);
        Engine.load("Main");
    }

    private int tiles() => game.inkplot.Sum(list => list.Count);

    [Fact]
    public void standingNextToASeedDoesNotFreezeTheSpawn()
    {
        Vector3 seed = game.inkplot[0][0].transform.position;
        player.rect.position = new Vector3(seed.x, seed.y - 50);

        Assert.True(Task.Run(() => MainScene.frames(3600)).Wait(TimeSpan.FromSeconds(20)));
        Assert.True(tiles() > 20);
    }

    [Fact]
    public void aRoundMakesOneToMaxPlotTiles()
    {
        List<int> made = new List<int>();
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
