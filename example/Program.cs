// An example that does the host's part that Unity would. It builds the level in code, as the scene file would,
// steps frames, delivers the contacts that the physics engine would, and prints what happens.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using static System.Console;

/// <summary>
/// Holds the objects Build makes, so that Main and the tests can reach them directly instead of
/// searching for them.
/// </summary>
public class Scene
{
    public GameObject player, enemy, ground, platform, coin, bigCoin, lastCoin;
    public Drowning drowning;
    public FinalScores scores;
}

public static class Program
{
    /// <summary>
    /// Seconds per frame. Run turns a duration into a whole number of these frames, so every time
    /// in the example and the tests is a multiple of 0.02 s.
    /// </summary>
    public const float Frame = 0.02f;

    /// <summary>
    /// Names of the private text fields on FinalScores, in pairs: this run, then the best.
    /// PrintScores and the tests' Texts read them in this order, so the best values sit at odd
    /// indices.
    /// </summary>
    public static readonly string[] ScoreTexts = { "_scoreText", "_bestScoreText", "_timeText", "_bestTimeText",
        "_percentText", "_bestPercentText", "_percentagesText", "_bestPercentagesText" };

    public static Scene Build()
    {
        var scene = new Scene();
        var session = new GameObject("GameSession");
        // The session starts inactive because AddComponent on an active object calls Awake at
        // once. This holds every Awake back until the serialized fields below are filled and
        // SetActive(true) runs it.
        session.SetActive(false);
        session.AddComponent<GameSession>();
        Engine.Set(session.AddComponent<SessionManager>(), "sfxVolume", 0.5f);
        var audio = session.AddComponent<AudioManager>();
        // Each key gets a blank clip of 44100 samples at 44100 Hz, so every clip is 1 s long, with
        // a volume of 0.8. With the sfx volume of 0.5, a played effect reports volume 0.4.
        foreach (var (field, key) in new[] { ("jumpSFX", "jump"), ("climbSFX", "climb"), ("runSFX", "run"),
            ("dieSFX", "die"), ("shootSFX", "shoot"), ("twangSFX", "twang"), ("gurgleSFX", "gurgle"),
            ("gaspSFX", "gasp"), ("drownSFX", "drown"), ("enemyHitSFX", "enemyHit"), ("enemyDieSFX", "enemyDie"),
            ("enemyScreamSFX", "enemyScream"), ("angryEnemyScreamSFX", "angryEnemyScream"),
            ("enemyMoveSFX", "enemyMove"), ("splashInSFX", "splashIn"), ("splashOutSFX", "splashOut"),
            ("bounceSFX", "bounce"), ("instaDeathSFX", "instaDeath"), ("impaledSFX", "impaled"),
            ("arrowTwangSFX", "arrowTwang"), ("successSFX", "success"), ("wompWompSFX", "wompwomp"),
            ("loserSFX", "loser"), ("victorySFX", "victory"), ("coinPickupSFX", "coin"),
            ("bigCoinPickupSFX", "bigcoin"), ("arrowPickupSFX", "arrow") })
            Engine.Set(audio, field, new SoundEffect { clip = AudioClip.Create(key, 44100, 1, 44100, false), volume = 0.8f });
        session.SetActive(true);

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        // The camera is built inactive for the same reason as the session. The MainCamera tag lets
        // Camera.main find it once it is active again.
        camera.SetActive(false);
        camera.AddComponent<Camera>();
        var panner = camera.AddComponent<CamPanner>();
        Engine.Set(panner, "_startPosition", new Vector3(0f, 0f, -10f));
        Engine.Set(panner, "_endPosition", new Vector3(8f, 2f, -10f));
        // The tests see the camera at x 4 after 1 s, at the end position by 2 s, and back at the
        // start 2 s later.
        Engine.Set(panner, "duration", 2f);
        var profile = camera.AddComponent<PostProcessVolume>().profile;
        // The tests read these two settings through Camera.main to follow the drowning effect.
        profile.AddSettings<Vignette>();
        profile.AddSettings<LensDistortion>();
        scene.drowning = camera.AddComponent<Drowning>();
        // With 3 s to drown, the 3.1 s dive in Main kills the player.
        Engine.Set(scene.drowning, "timeToDrown", 3f);
        Engine.Set(scene.drowning, "_gaspLimit", 0.3f);
        camera.SetActive(true);

        // The player stays active, so its components wake as they are added. Its BoxCollider2D is
        // what the coins receive as the touching collider.
        scene.player = new GameObject("Player") { tag = "Player" };
        scene.player.AddComponent<PlayerMovement>();
        scene.player.AddComponent<PlayerHealth>();
        scene.player.AddComponent<BoxCollider2D>();

        scene.enemy = new GameObject("Enemy") { tag = "Enemy" };
        scene.enemy.transform.position = new Vector3(6f, 0f);
        scene.enemy.AddComponent<Rigidbody2D>();
        scene.enemy.AddComponent<BoxCollider2D>();
        scene.enemy.AddComponent<CircleCollider2D>();
        scene.enemy.AddComponent<SpriteRenderer>();
        var blood = new GameObject("Blood");
        blood.AddComponent<Animator>();
        // Blood is the enemy's only child, so GetChild(0) finds its Animator in Main and in the
        // tests.
        blood.transform.SetParent(scene.enemy.transform);
        // EnemyMovement is added after the body, the renderer and the Blood child exist, since
        // AddComponent on an active object runs Awake at once. shotsToDie is set only afterwards.
        Engine.Set(scene.enemy.AddComponent<EnemyMovement>(), "shotsToDie", 2);

        scene.coin = Coin(10, new Vector3(2f, 0f));
        scene.bigCoin = Coin(50, new Vector3(3f, 0f));
        scene.lastCoin = Coin(10, new Vector3(4f, 0f));
        // ScenePersist counts the coins in its Start on the first frame, so all three must already
        // exist; taking one then leaves 2.
        new GameObject("ScenePersist").AddComponent<ScenePersist>();

        // The ground and wall tilemap.
        scene.ground = new GameObject("Ground");
        scene.ground.AddComponent<BoxCollider2D>();
        var platforms = new GameObject("Platforms");
        // The platform hangs under Platforms, so moving that parent carries the platform and
        // anything parented to it.
        scene.platform = new GameObject("Platform") { tag = "MovingPlatform" };
        scene.platform.AddComponent<BoxCollider2D>();
        scene.platform.transform.SetParent(platforms.transform);

        scene.scores = new GameObject("FinalScores").AddComponent<FinalScores>();
        // Each field gets its own text component on a new object.
        foreach (var field in ScoreTexts)
            Engine.Set(scene.scores, field, new GameObject(field).AddComponent<TextMeshProUGUI>());
        return scene;
    }

    static GameObject Coin(int value, Vector3 position)
    {
        var coin = new GameObject("Coin");
        coin.transform.position = position;
        coin.AddComponent<CircleCollider2D>();
        coin.AddComponent<Animator>();
        Engine.Set(coin.AddComponent<Coin>(), "value", value);
        return coin;
    }

    /// <summary>The player's bow: a new arrow at the player.</summary>
    public static GameObject Shoot(Scene scene)
    {
        var arrow = new GameObject("Arrow");
        arrow.transform.position = scene.player.transform.position;
        arrow.AddComponent<Rigidbody2D>();
        arrow.AddComponent<BoxCollider2D>();
        // The arrow starts at the player. After its first frame, the tests read a velocity of 10
        // along the player's x scale, so a scale of -1 gives -10.
        Engine.Set(arrow.AddComponent<Arrow>(), "speed", 10f);
        return arrow;
    }

    /// <summary>A contact that stops the arrow, as the physics engine would.</summary>
    public static void Hit(GameObject arrow, GameObject other)
    {
        // The contact is delivered as a message, then the arrow is stopped as a real collision
        // would stop it. The check skips an arrow that is already removed.
        arrow.SendMessage("OnCollisionEnter2D", new Collision2D(other));
        if (arrow) arrow.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
    }

    public static void Run(float seconds)
    {
        // The frame count is rounded, so 1.5 s is 75 frames and 0.98 s is 49; a duration under
        // half a frame runs nothing.
        for (int i = (int)System.Math.Round(seconds / Frame); i > 0; --i) Engine.Step(Frame);
    }

    static void Main(string[] args)
    {
        var scene = Build();
        // Clear resets the run. PlayerPrefs keeps its values in a file in the working directory,
        // so the bests printed next can come from an earlier run.
        scene.scores.Clear();
        WriteLine($"bests kept from earlier runs: score {Engine.Get<int>(scene.scores, "bestScore")}, " +
            $"percent {Engine.Get<float>(scene.scores, "bestPercent"):0.##}");
        // The first frame runs every Start; the tests see the enemy walking at 3 after it.
        Run(Frame);
        var enemyBody = scene.enemy.GetComponent<Rigidbody2D>();
        var blood = scene.enemy.transform.GetChild(0).GetComponent<Animator>();
        WriteLine($"enemy walks at {enemyBody.velocity}");
        // Delivers the exit from the ground collider by hand. The tests see the velocity and the x
        // scale flip sign on the next frame.
        scene.enemy.SendMessage("OnTriggerExit2D", scene.ground.GetComponent<BoxCollider2D>());
        Run(Frame);
        WriteLine($"enemy's bumper leaves the ground's edge: it turns, walking at {enemyBody.velocity}, x scale {scene.enemy.transform.localScale.x}");

        // With shotsToDie at 2, the first arrow hurts the enemy and speeds it up by 1.3. The
        // second kills it and turns off its CircleCollider2D.
        for (int shot = 1; shot <= 2; ++shot)
        {
            var arrow = Shoot(scene);
            Run(Frame);
            WriteLine($"arrow {shot} flies at {arrow.GetComponent<Rigidbody2D>().velocity} and hits the enemy");
            Hit(arrow, scene.enemy);
            Run(Frame);
            WriteLine($"  arrow removed: {!arrow}; enemy {blood.triggers.Last()}, walking at {enemyBody.velocity}, " +
                $"colour {scene.enemy.GetComponent<SpriteRenderer>().color}, body collider on: {scene.enemy.GetComponent<CircleCollider2D>().enabled}");
        }
        // The dead enemy is still present right after the fatal frame; the tests see it gone after
        // these 0.2 s.
        Run(0.2f);
        WriteLine($"  enemy removed: {!scene.enemy}");

        var wallArrow = Shoot(scene);
        Run(Frame);
        WriteLine("arrow 3 hits the wall");
        Hit(wallArrow, scene.ground);
        Run(Frame);
        // The layer number is read from the TagManager.asset file beside the build.
        WriteLine($"  it lies there as a pickup on layer {wallArrow.layer} (Interactables is {LayerMask.NameToLayer("Interactables")})");

        var platformArrow = Shoot(scene);
        Run(Frame);
        WriteLine("arrow 4 sticks in the moving platform");
        Hit(platformArrow, scene.platform);
        Run(Frame);
        var before = platformArrow.transform.position;
        // Moving the parent moves the platform and the stuck arrow with it, by the same 3 units.
        scene.platform.transform.parent.position += new Vector3(0f, 3f);
        WriteLine($"  the platform rises 3: the arrow goes from {before} to {platformArrow.transform.position}");

        var scenePersist = Object.FindObjectOfType<ScenePersist>();
        foreach (var coin in new[] { scene.coin, scene.bigCoin })
        {
            // The coins are worth 10 and 50, so the score goes to 10, then 60, and the count to 2,
            // then 1. Each coin is removed at the end of the next frame.
            coin.SendMessage("OnTriggerEnter2D", scene.player.GetComponent<BoxCollider2D>());
            Run(Frame);
            WriteLine($"player takes a coin: score {scene.scores.score}, collectibles left {Engine.Get<int>(scenePersist, "collectibleCount")}, coin removed: {!coin}");
        }

        var camera = Camera.main.transform;
        // The camera has been panning since the first frame, so these positions depend on all the
        // time run above.
        for (int i = 0; i < 4; ++i)
        {
            Run(1f);
            WriteLine($"camera pans: at {camera.position}");
        }

        var vignette = camera.GetComponent<PostProcessVolume>().profile.GetSetting<Vignette>();
        var distortion = camera.GetComponent<PostProcessVolume>().profile.GetSetting<LensDistortion>();
        var player = scene.player.GetComponent<PlayerMovement>();
        WriteLine("player goes under water");
        // Being under water for 1.5 of the 3 s gives a vignette near 0.5 in the tests.
        scene.drowning.On(player);
        Run(1.5f);
        WriteLine($"  after 1.5 s: vignette {vignette.intensity.value:0.00}, distortion {distortion.intensity.value:0.00}; player comes up");
        scene.drowning.Off();
        Run(1f);
        WriteLine($"  after 1 s: vignette {vignette.intensity.value:0.00}, distortion {distortion.intensity.value:0.00}; player goes under again");
        scene.drowning.On(player);
        // After the earlier surfacing, 3.1 s still passes timeToDrown, so the player drowns.
        Run(3.1f);
        WriteLine($"  after 3.1 s: player alive: {scene.player.GetComponent<PlayerHealth>().IsAlive()}");
        // A dead player collects nothing: the score stays the same and the coin remains.
        scene.lastCoin.SendMessage("OnTriggerEnter2D", scene.player.GetComponent<BoxCollider2D>());
        Run(Frame);
        WriteLine($"the drowned player touches the last coin: score {scene.scores.score}, coin still there: {(bool)scene.lastCoin}");

        // A run time of 125 s shows as 02:05. Without gameCompleted, the tests find the time texts
        // empty.
        scene.scores.SetPercentages(new List<float> { 100f, 66.7f });
        scene.scores.time = 125;
        scene.scores.gameCompleted = true;
        scene.scores.Render();
        PrintScores(scene.scores);
        if (args.Contains("reset"))
        {
            WriteLine("the reset button is pressed");
            scene.scores.ResetHighScores();
            PrintScores(scene.scores);
        }
    }

    static void PrintScores(FinalScores scores)
    {
        foreach (var field in ScoreTexts)
            WriteLine($"  {field.Trim('_'),-19} {Engine.Get<TextMeshProUGUI>(scores, field).text.Replace("\n", " ")}");
    }
}
