/*
 * Keeps the current run's score, announcing each change, and a best score stored in PlayerPrefs. A
 * GameManager listener zeroes the score when a new run starts and stores it as the best when a run
 * fails with a higher score.
 */
using UnityEngine;
using System;

public class ScoreManager : Singleton<ScoreManager>
{
    private const string BestScoreKey = "BestScore";

    public int BestScore
    {
        // Defaults to 0 when nothing is stored, including after ClearScorePrefs.
        get { return PlayerPrefs.GetInt(BestScoreKey, 0); }
        set
        {
            PlayerPrefs.SetInt(BestScoreKey, value);
        }
    }

    private int currentScore;

    public int CurrentScore
    {
        get
        {
            return currentScore;
        }
        set
        {
            if (value != currentScore)
            {
                currentScore = value;
                if (scoreChanged != null)
                    scoreChanged(currentScore);
            }

        }
    }

    public event Action<int> scoreChanged;

    void Start()
    {
        //not sure about performance issue here, but i think it should remain here - updates the score when the game starts.
        GameManager.Instance.gameStateChangedEvent +=
                (prevState, newState) =>
                {
                    switch (newState)
                    {
                        case GameManager.State.Playing:
                            // Continuing after a fail keeps the running score. Setting 0 when the
                            // score is already 0 raises no scoreChanged.
                            if (prevState != GameManager.State.ContinueAfterFail)
                                CurrentScore = 0;
                            break;
                        case GameManager.State.Failed:
                            if (currentScore > BestScore)
                                BestScore = currentScore;
                            break;
                    }
                };
    }

    [ContextMenu("ClearScorePrefs")]
    public void ClearScorePrefs()
    {
        PlayerPrefs.DeleteKey(BestScoreKey);
    }

}
