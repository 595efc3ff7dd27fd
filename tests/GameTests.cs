/*
 * Runs the example scene under xUnit. Each test clears the engine's static lists and the stored
 * preferences, sends console output into a log, builds the scene afresh, then steps frames with
 * Program.Run and delivers contacts as messages. Sounds are counted from the lines the AudioSource
 * writes, and private fields are read with Engine.Get. The engine's state and the PlayerPrefs file
 * are shared, so the assembly turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene through the stand-in's frames and contacts.
public class GameTests
{
    const float Frame = Program.Frame;
    readonly StringWriter log = new StringWriter();
    readonly Scene scene;

    public GameTests()
    {
        // Clearing first drops the previous test's objects, coroutines and pending destroys from
        // the static lists. Deleting the preferences starts each test with no stored bests.
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        Console.SetOut(log);
        scene = Program.Build();
    }

    /// <summary>
    /// Counts lines such as "sound: coin at ..."; the space after the key keeps it from matching a
    /// longer key that starts with it.
    /// </summary>
    int Played(string key) => Regex.Matches(log.ToString(), $"sound: {key} ").Count;
    static Vector2 Velocity(GameObject body) => body.GetComponent<Rigidbody2D>().velocity;
    AudioManager Audio => UnityEngine.Object.FindObjectOfType<AudioManager>();
    PlayerMovement Player => scene.player.GetComponent<PlayerMovement>();
    Vignette Vignette => Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<Vignette>();
    Animator Blood => scene.enemy.transform.GetChild(0).GetComponent<Animator>();
    int CollectibleCount => Engine.Get<int>(UnityEngine.Object.FindObjectOfType<ScenePersist>(), "collectibleCount");
    /// <summary>
    /// Returns the texts in ScoreTexts order, so even indices hold this run and odd ones the bests.
    /// </summary>
    string[] Texts => Program.ScoreTexts.Select(name => Engine.Get<TextMeshProUGUI>(scene.scores, name).text).ToArray();
    void Touch(GameObject coin) => coin.SendMessage("OnTriggerEnter2D", scene.player.GetComponent<BoxCollider2D>());
    /// <summary>
    /// Allows a 0.1 margin, since values sampled on frame boundaries land near a target rather than
    /// on it.
    /// </summary>
    static void Near(float expected, float actual) => Assert.InRange(actual, expected - 0.1f, expected + 0.1f);

    [Fact]
    public void ArrowFliesAlongThePlayersFacingAndShootsTheEnemy()
    {
        var arrow = Program.Shoot(scene);
        // After one frame, the arrow flies at its speed of 10.
        Program.Run(Frame);
        Assert.Equal(10f, Velocity(arrow).x);
        Program.Hit(arrow, scene.enemy);
        Program.Run(Frame);
        Assert.False(arrow);
        Assert.Equal(1, Played("enemyHit"));
    }

    [Fact]
    public void ArrowFromALeftFacingPlayerFliesLeftAndBecomesAPickupOnceWhenItMovesVertically()
    {
        scene.player.transform.localScale = new Vector3(-1f, 1f, 1f);
        var arrow = Program.Shoot(scene);
        // While flying level, the arrow stays on layer 0 and mirrors the player's x scale.
        Program.Run(2 * Frame);
        Assert.Equal(-10f, Velocity(arrow).x);
        Assert.Equal(-1f, arrow.transform.localScale.x);
        Assert.Equal(0, arrow.layer);
        // Any vertical motion turns the arrow into a pickup; putting the layer back shows this
        // happens only once.
        arrow.GetComponent<Rigidbody2D>().velocity = new Vector2(-10f, -1f);
        Program.Run(Frame);
        Assert.Equal(LayerMask.NameToLayer("Interactables"), arrow.layer);
        arrow.layer = 0;
        Program.Run(Frame);
        Assert.Equal(0, arrow.layer);
    }

    [Fact]
    public void ArrowTwangsOnAllButThePlayerAndRidesAlongWithTheMovingPlatform()
    {
        var arrow = Program.Shoot(scene);
        Program.Run(Frame);
        arrow.SendMessage("OnCollisionEnter2D", new Collision2D(scene.player));
        Program.Run(Frame);
        Assert.Equal(0, Played("arrowTwang"));
        Program.Hit(arrow, scene.platform);
        Program.Run(Frame);
        Assert.Equal(1, Played("arrowTwang"));
        Assert.Equal(8, arrow.layer);
        var before = arrow.transform.position;
        scene.platform.transform.parent.position += new Vector3(0f, 3f);
        Assert.Equal(before + new Vector3(0f, 3f), arrow.transform.position);
    }

    [Fact]
    public void AudioManagerPlaysTheEffectAfterTheDelayAtEffectTimesSfxVolume()
    {
        // With a delay of 0.5 s, 24 frames (0.48 s) are not enough and the 25th plays the sound at
        // 0.8 times 0.5, which gives 0.4.
        Audio.Play("coin", new Vector2(3f, 4f), 0.5f);
        Program.Run(0.48f);
        Assert.Equal(0, Played("coin"));
        Program.Run(Frame);
        Assert.Contains("sound: coin at volume 0.4 from (3.00, 4.00, 0.00)", log.ToString());
        Assert.Equal("coin", Audio.GetEffect("coin").clip.name);
    }

    [Fact]
    public void ASoundsObjectGoesAfterTheClipsLengthAndAnUnknownKeyLeavesNone()
    {
        // jump has a 1 s clip; the unknown key only logs a warning, so exactly one AudioSource
        // exists.
        Audio.Play("jump", new Vector2(0f, 0f));
        Audio.Play("nope", new Vector2(0f, 0f));
        Program.Run(Frame);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioSource>());
        Assert.Contains("Warning: No audioclip found for 'nope'", log.ToString());
        Assert.Null(Audio.GetEffect("nope"));
        // After 50 frames, 1 s, the source is still there; the next frame removes it.
        Program.Run(0.98f);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioSource>());
        Program.Run(Frame);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<AudioSource>());
    }

    [Fact]
    public void CamPannerPansToTheEndAndBack()
    {
        // Pans over 2 s from x 0 to 8: halfway at 1 s, at the end by 2.02 s, and back at the start
        // 2 s later.
        var camera = Camera.main.transform;
        Program.Run(1f);
        Near(4f, camera.position.x);
        Program.Run(1.02f);
        Near(8f, camera.position.x);
        Near(2f, camera.position.y);
        Program.Run(2f);
        Near(0f, camera.position.x);
    }

    [Fact]
    public void CoinPlaysCountsScoresAndIsRemoved()
    {
        // The first frame lets ScenePersist count all three coins, so taking one leaves 2.
        Program.Run(Frame);
        Touch(scene.coin);
        Program.Run(Frame);
        Assert.Equal(1, Played("coin"));
        Assert.Equal(2, CollectibleCount);
        Assert.Equal(10, scene.scores.score);
        Assert.False(scene.coin);
    }

    [Fact]
    public void ABigCoinPlaysBigcoinAndCountsOnceAndADeadPlayerCollectsNothing()
    {
        Program.Run(Frame);
        Touch(scene.bigCoin);
        // The coin is removed only at the end of the frame, so the second touch reaches it again;
        // it still counts once.
        Touch(scene.bigCoin);
        Program.Run(Frame);
        Assert.Equal(1, Played("bigcoin"));
        Assert.Equal(2, CollectibleCount);
        Assert.Equal(50, scene.scores.score);
        // Once the player has drowned, touching a coin leaves the score and the coin unchanged.
        Player.Drown();
        Touch(scene.coin);
        Program.Run(Frame);
        Assert.Equal(50, scene.scores.score);
        Assert.True(scene.coin);
    }

    [Fact]
    public void DrowningDrownsThePlayerAfterTimeToDrown()
    {
        Program.Run(Frame);
        scene.drowning.On(Player);
        Program.Run(1.5f);
        Near(0.5f, Vignette.intensity.value);
        Assert.True(Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<LensDistortion>().intensity.value > 1f);
        Assert.True(scene.player.GetComponent<PlayerHealth>().IsAlive());
        // 3.1 s in all passes timeToDrown; the drown and gurgle sounds play once each.
        Program.Run(1.6f);
        Assert.False(scene.player.GetComponent<PlayerHealth>().IsAlive());
        Assert.Equal(1, Played("drown"));
        Assert.Equal(1, Played("gurgle"));
    }

    [Fact]
    public void DrowningGaspsOnlyAboveTheLimitIgnoresOnWhileDrowningAndTheVignetteFallsBack()
    {
        Program.Run(Frame);
        scene.drowning.On(Player);
        // 0.6 s under water is too short for a gasp on surfacing, and 0.3 s later the vignette is
        // back at 0.
        Program.Run(0.6f);
        scene.drowning.Off();
        Program.Run(0.3f);
        Assert.Equal(0, Played("gasp"));
        Assert.Equal(0f, Vignette.intensity.value);
        scene.drowning.On(Player);
        Program.Run(1.2f);
        // A second On while already under water is ignored: the vignette keeps growing from the
        // first dive and is near 0.4 after about 1.2 s.
        scene.drowning.On(Player);
        Program.Run(Frame);
        Near(0.4f, Vignette.intensity.value);
        scene.drowning.Off();
        Program.Run(0.5f);
        Assert.Equal(1, Played("gasp"));
        Assert.Equal(0f, Vignette.intensity.value);
    }

    [Fact]
    public void EnemyWalksAndALethalShotKillsAndRemovesIt()
    {
        var enemy = scene.enemy.GetComponent<EnemyMovement>();
        Program.Run(Frame);
        Assert.Equal(3f, Velocity(scene.enemy).x);
        // Two shots reach shotsToDie, so the enemy dies with the angry scream. A third shot
        // changes nothing, the first shot's speed-up to 3.9 remains, and the body goes after 0.2
        // s.
        enemy.ProcessShot();
        enemy.ProcessShot();
        Program.Run(Frame);
        Assert.Equal("isDead", Blood.triggers.Last());
        Assert.Equal(1, Played("enemyDie"));
        Assert.Equal(1, Played("angryEnemyScream"));
        Assert.False(scene.enemy.GetComponent<CircleCollider2D>().enabled);
        enemy.ProcessShot();
        Program.Run(Frame);
        Assert.Equal("isDead", Blood.triggers.Last());
        Assert.Equal(3f * 1.3f, Velocity(scene.enemy).x);
        Assert.True(scene.enemy);
        Program.Run(0.2f);
        Assert.False(scene.enemy);
    }

    [Fact]
    public void ANonLethalShotSpeedsTheEnemyUpAndLeavingATriggerTurnsIt()
    {
        Program.Run(Frame);
        // A first shot speeds the enemy from 3 to 3.9; leaving a trigger reverses it and flips its
        // x scale.
        scene.enemy.GetComponent<EnemyMovement>().ProcessShot();
        Program.Run(Frame);
        Assert.Equal("isHurt", Blood.triggers.Last());
        Assert.Equal(3f * 1.3f, Velocity(scene.enemy).x);
        scene.enemy.SendMessage("OnTriggerExit2D", scene.ground.GetComponent<BoxCollider2D>());
        Program.Run(Frame);
        Assert.Equal(-3f * 1.3f, Velocity(scene.enemy).x);
        Assert.Equal(-1f, scene.enemy.transform.localScale.x);
    }

    [Fact]
    public void AnEnemyThatTakesOneShotScreamsPlainly()
    {
        Engine.Set(scene.enemy.GetComponent<EnemyMovement>(), "shotsToDie", 1);
        Program.Run(Frame);
        scene.enemy.GetComponent<EnemyMovement>().ProcessShot();
        Program.Run(Frame);
        Assert.Equal(1, Played("enemyScream"));
        Assert.Equal(0, Played("angryEnemyScream"));
    }

    [Fact]
    public void FinalScoresRendersTheRunAndTheBests()
    {
        // 125 s shows as 02:05, and 100 and 50 average to 75%. On a first run the bests equal the
        // run, and BestScore is stored.
        scene.scores.Clear();
        scene.scores.score = 60;
        scene.scores.SetPercentages(new List<float> { 100f, 50f });
        scene.scores.time = 125;
        scene.scores.gameCompleted = true;
        scene.scores.Render();
        Assert.Equal(new[] { "60", "60", "02:05", "02:05", "75%", "75%", "100%\n50%", "100%\n50%" }, Texts);
        Assert.Equal(60, PlayerPrefs.GetInt("BestScore"));
    }

    [Fact]
    public void FinalScoresFloorsCapsAndKeepsBestsAndATimeOnlyForACompletedGame()
    {
        scene.scores.Clear();
        scene.scores.score = 40;
        scene.scores.time = 100;
        scene.scores.SetPercentages(new List<float> { 99.9f, 150f });
        // The game is not completed, so no time is shown or kept. 99.9 shows floored as 99% and
        // the average 124.95 as 124%, while 150 shows in the run but is capped at 100 among the
        // bests.
        scene.scores.Render();
        Assert.Equal(new[] { "40", "40", "", "", "124%", "124%", "99%\n150%", "99%\n100%" }, Texts);
        scene.scores.Clear();
        scene.scores.score = 10;
        scene.scores.time = 125;
        scene.scores.gameCompleted = true;
        scene.scores.SetPercentages(new List<float> { 50f });
        // A worse second run keeps the best score of 40 and the best percentages, while its
        // completed time becomes the best time.
        scene.scores.Render();
        Assert.Equal(new[] { "10", "40", "02:05", "02:05", "50%", "100%", "50%", "99%\n100%" }, Texts);
    }

    [Fact]
    public void FinalScoresResetEmptiesTheBestsAndASecondInstanceIsDestroyed()
    {
        scene.scores.Clear();
        scene.scores.score = 60;
        scene.scores.Render();
        scene.scores.ResetHighScores();
        // Odd indices are the bests: after a reset they read 0, no time, 0% and 0%, and the stored
        // BestScore is gone.
        Assert.Equal(new[] { "0", "", "0%", "0%" }, Texts.Where((text, i) => i % 2 == 1));
        Assert.False(PlayerPrefs.HasKey("BestScore"));
        // A second FinalScores is destroyed within a frame, and the first survives.
        var second = new GameObject("FinalScores").AddComponent<FinalScores>();
        Program.Run(Frame);
        Assert.False(second);
        Assert.True(scene.scores);
    }
}
