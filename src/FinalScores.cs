/*
 * Keeps one score holder that survives scene loads. It collects the current run's score, time,
 * completion flag and per-level percentages, merges them into best values stored in PlayerPrefs,
 * and writes both sets to TextMeshPro fields. Clear starts a new run by resetting the run values
 * and reloading the stored bests. SetPercentages and Render both merge and save; Render then also
 * displays. int.MaxValue marks an unset time and shows as blank.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class FinalScores : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _scoreText;
    [SerializeField] private TextMeshProUGUI _bestScoreText;
    [SerializeField] private TextMeshProUGUI _timeText;
    [SerializeField] private TextMeshProUGUI _bestTimeText;
    [SerializeField] private TextMeshProUGUI _percentText;
    [SerializeField] private TextMeshProUGUI _bestPercentText;
    [SerializeField] private TextMeshProUGUI _percentagesText;
    [SerializeField] private TextMeshProUGUI _bestPercentagesText;
    [SerializeField] private List<float> percentages = new List<float>();
    [SerializeField] private int bestTime = int.MaxValue;
    [SerializeField] private List<float> bestPercentages = new List<float>();
    [SerializeField] private int _score;
    public int score { get { return _score; } set { _score = value; } }
    [SerializeField] private int _time;
    public int time { get { return _time; } set { _time = value; } }
    [SerializeField] private float _percent;
    private float percent { get { return _percent; } set { _percent = value; } }
    [SerializeField] private bool _gameCompleted;
    public bool gameCompleted { get { return _gameCompleted; } set { _gameCompleted = value; } }
    [SerializeField] private int bestScore = 0;
    [SerializeField] private float bestPercent = 0.0f;
    private static FinalScores _instance;

    void Awake()
    {
        // if there is more than one FinalScores object then destroy it to preserve singleton property
        if (_instance != null && _instance != this)
        {
            // A duplicate, created when a scene with its own FinalScores loads, destroys its whole
            // GameObject and leaves the first instance in place.
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Current scores are shown before merging and bests after, so the best row already includes
    /// this run.
    /// </summary>
    public void Render()
    {
        // display current run scores
        DisplayScores();

        // update high scores
        UpdateHighScores();

        // display high scores
        DisplayHighScores();
    }

    public void Clear()
    {
        score = bestScore = 0;
        // GetHighScores below reloads bestTime; the run time stays at int.MaxValue until it is
        // set.
        time = bestTime = int.MaxValue;
        percent = bestPercent = 0f;
        _gameCompleted = false;
        percentages.Clear();
        GetHighScores();
    }

    private void GetHighScores()
    {
        // Missing keys fall back to values any real result beats: 0 for score and percent,
        // int.MaxValue for time. Stored percents are capped at 100.
        bestScore = PlayerPrefs.HasKey("BestScore") ? PlayerPrefs.GetInt("BestScore") : 0;
        bestTime = PlayerPrefs.HasKey("BestTime") ? PlayerPrefs.GetInt("BestTime") : int.MaxValue;
        bestPercent = PlayerPrefs.HasKey("BestPercent") ? PlayerPrefs.GetFloat("BestPercent") : 0f;
        bestPercent = Mathf.Min(bestPercent, 100f);
        bestPercentages.Clear();
        
        // retrieve the stored percentages
        int p = 0;
        // Per-level bests are stored under BestPercentages0, BestPercentages1 and so on, and
        // reading stops at the first missing index.
        while (PlayerPrefs.HasKey("BestPercentages" + p.ToString()))
        {
            bestPercentages.Add(PlayerPrefs.GetFloat("BestPercentages" + p.ToString()));
            bestPercentages[p] = Mathf.Min(bestPercentages[p], 100f);
            ++p;
        }
    }

    private void UpdateHighScores()
    {
        bestScore = Mathf.Max(score, bestScore);
        PlayerPrefs.SetInt("BestScore", bestScore);

        // Best time counts only for completed runs.
        if (gameCompleted)
        {
            bestTime = Mathf.Min(time, bestTime);
            PlayerPrefs.SetInt("BestTime", bestTime);
        }

        bestPercent = Mathf.Max(percent, bestPercent);
        PlayerPrefs.SetFloat("BestPercent", bestPercent);

        // Pads the best list with zeros, so a run with more levels than are stored can be compared
        // index by index.
        while (bestPercentages.Count < percentages.Count)
        {
            bestPercentages.Add(0f);
        }

        for (int i = 0; i < percentages.Count; ++i)
        {
            bestPercentages[i] = Mathf.Max(percentages[i], bestPercentages[i]);
            bestPercentages[i] = Mathf.Min(bestPercentages[i], 100f);
            PlayerPrefs.SetFloat("BestPercentages" + i.ToString(), bestPercentages[i]);
        }
        // save the scores to disk
        PlayerPrefs.Save();
    }

    private void DisplayScores()
    {
        _scoreText.text = score.ToString();
        // An incomplete run shows a blank time.
        _timeText.text = gameCompleted ? TimeToString(time) : "";
        // Flooring makes 99.9 show as 99%.
        _percentText.text = Mathf.FloorToInt(percent).ToString() + "%";
        _percentagesText.text = string.Join("\n",
            percentages.Select(f => Mathf.FloorToInt(f).ToString() + "%").ToArray());
    }

    private void DisplayHighScores()
    {
        _bestScoreText.text = bestScore.ToString();
        _bestTimeText.text = bestTime == int.MaxValue ? "" : TimeToString(bestTime);
        _bestPercentText.text = Mathf.FloorToInt(bestPercent).ToString() + "%";

        List<string> bestPercentString = new List<string>();
        if(bestPercentages.Count > 0) {
            for(int i=0; i < bestPercentages.Count; ++i) {
                bestPercentString.Add(Mathf.FloorToInt(bestPercentages[i]).ToString() + "%");
            }
            _bestPercentagesText.text = string.Join("\n", bestPercentString.ToArray());
        } else {
            // With no stored per-level bests, a single 0% is shown.
            _bestPercentagesText.text = "0%";
        }
    }

    public void ResetHighScores()
    {
        // DeleteAll removes every PlayerPrefs key, not only the score keys. The current run's
        // values are untouched, and only the best row is redrawn.
        PlayerPrefs.DeleteAll();
        GetHighScores();
        DisplayHighScores();
    }

    private string TimeToString(int t)
    {
        // 125 seconds gives "02:05"; more than 99 minutes shows with extra digits.
        int minutes = t / 60;
        int seconds = t % 60;
        return minutes.ToString("D2") + ":" + seconds.ToString("D2");
    }

    public void SetPercentages(List<float> _percentages)
    {
        percentages.Clear();
        // The field now refers to the caller's list, so later changes the caller makes to that
        // list show up here.
        percentages = _percentages;
        // Percent is the mean over all levels: 100, 50 and 75 give 75, and an empty list gives 0.
        percent = _percentages.Count > 0 ? _percentages.Average() : 0f;
        // Bests are merged and saved here as well as in Render.
        UpdateHighScores();
    }
}
