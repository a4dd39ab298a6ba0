/*
 * Holds the game's current State and announces each change to subscribers. The other managers
 * react to these changes instead of calling one another.
 */
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    public enum State
    {
        Playing,
        Failed,
        ContinueAfterFail,
        MainScreen,
        RestartScreen,
        ContinueGameScreen
    }

    public GameConfigs gameConfigs;
    public event System.Action<State,State> gameStateChangedEvent;

    State gameState;
    public State GameState
    {
        set
        {
            // Assigning the current state again raises nothing; listeners get both the old and the
            // new state.
            if (gameState != value)
            {
                State previousState = gameState;
                gameState = value;
                if (gameStateChangedEvent != null)
                    gameStateChangedEvent(previousState, gameState);
            }
        }
        get
        {
            return gameState;
        }
    }


    private void Awake()
    {
        gameState = State.MainScreen;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}
