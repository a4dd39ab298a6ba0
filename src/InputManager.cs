/*
 * Turns a held mouse button or touch into a per-frame horizontal drag amount, DeltaTouchX, in
 * screen pixels, and only while the game is in the Playing state. A NaN last position marks that
 * no drag is under way, and a change into a menu or continue state clears both values.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : Singleton<InputManager>
{
    private GameManager gameManager;

    float deltaTouchX;
    /// <summary>
    /// NaN means there is no previous sample, so the first frame of a drag yields 0 instead of a
    /// jump from an old position.
    /// </summary>
    float lastTouchX = float.NaN;

    public float DeltaTouchX
    {
        get
        {
            return deltaTouchX;
        }
    }

    private void Awake()
    {
        gameManager = GameManager.Instance;
        GameManager.Instance.gameStateChangedEvent +=
            (prevState, newState) =>
            {
                if (newState == GameManager.State.MainScreen ||
                    newState == GameManager.State.RestartScreen ||
                    newState == GameManager.State.ContinueGameScreen ||
                    newState == GameManager.State.ContinueAfterFail) 
                {
                    lastTouchX = float.NaN;
                    deltaTouchX = 0.0f;
                }
            };

    }

    void Update()
    {
        if (gameManager.GameState != GameManager.State.Playing)
            return;

        float tx = 0.0f;

        if (Input.GetMouseButton(0))
        {
            tx = Input.mousePosition.x;
        }

        else if (Input.GetMouseButtonUp(0))
        {
            lastTouchX = float.NaN;
            deltaTouchX = 0.0f;
            return;
        }

        else
        {
            return;
        }

        if (!float.IsNaN(lastTouchX))
        {
            // Example: x was 100 last frame and is 112 now, giving 12 for this frame.
            deltaTouchX = tx - lastTouchX;
        }

        else
        {
            deltaTouchX = 0.0f;
        }

        lastTouchX = tx;
    }

    /// <summary>
    /// Detected a touch like the old "Input.GetMouseButtonDown"
    /// </summary>
    public bool TouchDown
    {
        get { if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()) return true; return false; }
    }
}
