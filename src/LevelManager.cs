/*
 * Builds and runs the scrolling track. Level piece models loaded from JSON are spawned from object
 * pools one after another along z, and every frame the active pieces are moved toward the ball,
 * which stays in place. GameManager state changes pause or run time, start a fresh level, schedule
 * or cancel clearing after a fail, and remove obstacles near the ball when play continues.
 * LevelPieceController calls RecycleLevelPiece and then LoadNextLevelPiece as a piece passes the
 * clear trigger, so the count stays at the two pieces InitializeLevel loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager : Singleton<LevelManager>
{
    [Header("Level Piece Skeleton")]
    public LevelPieceController levelPieceContainer;

    [Header("Game Elements Prefabs")]
    public SpikeController spikePrefab;
    public HoleController holePrefab;
    public PortalController portalPrefab;
    public DiamondController diamondPrefab;
    public TextMessageController textMessagePrefab;

    private List<LevelPieceController> loadedLevelPieces = new List<LevelPieceController>();

    private GameManager gameManager;
    private BallController ball;

    private Transform spikesParent;
    private Transform holesParent;
    private Transform portalsParent;
    private Transform diamondsParent;

    [HideInInspector] public bool alreadyUsedResque;

    /// <summary>
    /// The order changes with each RandomizeLevel, and NextNotLoadedLevelPieceIndex scans this list
    /// front to back, so the order decides which piece comes next.
    /// </summary>
    private List<LevelPieceModel> levelPieceModels;

    private void Start()
    {
        gameManager = GameManager.Instance;
        ball = BallController.Instance;

        InitPrefabsPool();

        levelPieceModels = LevelJsonLoader.loadLevelJson();

        // Time stays stopped until the state changes to Playing or Failed.
        PauseGame();

        GameManager.Instance.gameStateChangedEvent +=
            (prevState, newState) =>
            {
                // Only Playing and Failed run time. Failed keeps it running so the 1.5 second
                // ClearLevel below, which counts scaled time, can fire.
                if (newState == GameManager.State.Playing || newState == GameManager.State.Failed) ResumeGame();
                else PauseGame();

                switch (newState)
                {
                    case GameManager.State.Playing:
                        ResumeGame();
                        // Coming back from ContinueAfterFail keeps the current track; any other
                        // way into Playing builds a new one.
                        if (prevState != GameManager.State.ContinueAfterFail) InitializeLevel();
                        break;
                    case GameManager.State.ContinueAfterFail:
                        // Stops the clear scheduled on Failed and removes only the obstacles
                        // around the ball so the player can go on.
                        CancelInvoke("ClearLevel");
                        ClearNearObjects();
                        break;
                    case GameManager.State.Failed:
                        Invoke("ClearLevel", 1.5f);
                        break;
                    case GameManager.State.ContinueGameScreen:
                        PauseGame();
                        break;
                }
            };
    }

    void Update()
    {
        if (gameManager.GameState == GameManager.State.Playing)
        {
            // The world moves, not the ball: for example, forwardSpeed 10 and a 0.02 s frame move
            // each active piece 0.2 toward negative z.
            var deltaZ = ball.forwardSpeed * Time.deltaTime;
            var deltaPosition = new Vector3(0, 0, deltaZ);
            for (int i = 0; i < loadedLevelPieces.Count; i++)
            {
                LevelPieceController levelPieceController = loadedLevelPieces[i];
                if (!levelPieceController.gameObject.activeSelf) continue;

                //Move for level pieces coming at ball
                levelPieceController.transform.position -= deltaPosition;
            }
        }
    }

    /// <summary>
    /// Recycles holes, spikes and portals in every loaded piece whose world z lies strictly between
    /// -5 and 3 (z 2.9 goes, z 3 stays); diamonds are left. Matches are gathered first and removed
    /// afterwards, because removing from a list while a foreach walks it throws.
    /// </summary>
    public void ClearNearObjects()
    {
        List<HoleController> holesToRemove = new List<HoleController>();
        List<SpikeController> spikesToRemove = new List<SpikeController>();
        List<PortalController> portalsToRemove = new List<PortalController>();

        foreach (var levelPieceController in loadedLevelPieces)
        {
            holesToRemove.Clear();
            spikesToRemove.Clear();
            portalsToRemove.Clear();

            foreach (var hole in levelPieceController.holes)
                if (hole.transform.position.z < 3 && hole.transform.position.z > -5)
                    holesToRemove.Add(hole);

            foreach (var spike in levelPieceController.spikes)
                if (spike.transform.position.z < 3 && spike.transform.position.z > -5)
                    spikesToRemove.Add(spike);

            foreach (var portal in levelPieceController.portals)
                if (portal.transform.position.z < 3 && portal.transform.position.z > -5)
                    portalsToRemove.Add(portal);

            foreach (var hole in holesToRemove)
            {
                hole.Recycle();
                levelPieceController.holes.Remove(hole);
            }

            foreach (var spike in spikesToRemove)
            {
                spike.Recycle();
                levelPieceController.spikes.Remove(spike);
            }

            foreach (var portal in portalsToRemove)
            {
                portal.Recycle();
                levelPieceController.portals.Remove(portal);
            }
        }
    }

    private void InitPrefabsPool()
    {
        levelPieceContainer.CreatePool(5);
        spikePrefab.CreatePool(60);
        holePrefab.CreatePool(30);
        portalPrefab.CreatePool(30);
        diamondPrefab.CreatePool(20);

        textMessagePrefab.CreatePool(5);
    }

    public void InitializeLevel()
    {
        alreadyUsedResque = false;
        CancelInvoke("ClearLevel");
        // ClearLevel returns pooled objects but leaves loadedLevelPieces and the loaded flags
        // unchanged, so both are reset here before two easy pieces start the track.
        ClearLevel();
        loadedLevelPieces.Clear();
        ClearLoadedLevelModels();
        RandomizeLevel();
        LoadNextLevelPiece(true);
        LoadNextLevelPiece(true);
    }

    public void ClearLoadedLevelModels()
    {
        foreach (var levelPieceModel in levelPieceModels)
            levelPieceModel.IsCurrentlyLoaded = false;
    }

    public void CreateLevelPieces(List<int> levelPieceIndices)
    {
        for (int i = 0; i < levelPieceIndices.Count; i++)
        {
            int index = levelPieceIndices[i];
            var levelPieceModel = levelPieceModels[index];

            // Marked as loaded so NextNotLoadedLevelPieceIndex skips it until RecycleLevelPiece
            // frees it.
            levelPieceModel.IsCurrentlyLoaded = true;

            var levelPieceController = levelPieceContainer.Spawn(transform, Vector3.zero, Quaternion.identity);
            levelPieceController.Reset();
            levelPieceController.levelPieceModel = levelPieceModel;

            spikesParent = levelPieceController.transform.Find("Spikes");
            holesParent = levelPieceController.transform.Find("Holes");
            portalsParent = levelPieceController.transform.Find("Portals");
            diamondsParent = levelPieceController.transform.Find("Diamonds");

            levelPieceController.levelStartBorder.transform.localPosition = new Vector3(0, 0, levelPieceModel.LevelStartZ);
            levelPieceController.levelEndBorder.transform.localPosition = new Vector3(0, 0, levelPieceModel.LevelEndZ);

            //Position pieces one after another
            var levelPiece = levelPieceController.gameObject.transform;
            if (loadedLevelPieces.Count != 0)
            {
                LevelPieceController lastLevel = loadedLevelPieces[loadedLevelPieces.Count - 1];
                // Chains pieces end to start: if the previous piece's end border sits at world z
                // 40, the new piece is placed at z 40.
                levelPiece.transform.position = new Vector3(0, 0, lastLevel.levelEndBorder.transform.position.z);
            }
            else
            {
                levelPiece.Translate(new Vector3(0, 0, 0));
            }

            loadedLevelPieces.Add(levelPieceController);

            foreach (var p in levelPieceModel.Portals)
            {
                // The model's Vector2 y is the track z, so (x, y) becomes (x, 0, y).
                var newPortal = portalPrefab.Spawn(portalsParent, new Vector3(p.x, 0, p.y));
                newPortal.Reset();
                levelPieceController.portals.Add(newPortal);
            }

            foreach (var s in levelPieceModel.Spikes)
            {
                var newSpike = spikePrefab.Spawn(spikesParent, new Vector3(s.x, 0, s.y));
                newSpike.Reset();
                levelPieceController.spikes.Add(newSpike);
            }

            foreach (var h in levelPieceModel.Holes)
            {
                var newHole = holePrefab.Spawn(holesParent, new Vector3(h.position.x, 0, h.position.y));
                // The hole's y scale stays 1, and the model's x and z scale set its footprint.
                newHole.transform.localScale = new Vector3(h.scale.x, 1, h.scale.y);
                newHole.Reset();
                levelPieceController.holes.Add(newHole);
            }

            //Diamond
            List<Vector2> availablePoints = levelPieceModel.DiamondAvailablePoints;
            if (availablePoints.Count > 0)
            {
                // Integer Random.Range excludes the upper bound, so with 4 points the index is 0
                // to 3. Each piece gets one diamond, or none if no points were exported.
                int location = Random.Range(0, availablePoints.Count);
                var newDiamond = diamondPrefab.Spawn(diamondsParent,
                    new Vector3(availablePoints[location].x, 0, availablePoints[location].y));
                newDiamond.Reset();

                levelPieceController.diamonds.Add(newDiamond);
            }

        }
    }

    public void LoadNextLevelPiece(bool? isEasy)
    {
        RandomizeLevel();
        int levelIndex = NextNotLoadedLevelPieceIndex(isEasy);
        List<int> list = new List<int>();
        list.Add(levelIndex);
        CreateLevelPieces(list);
    }

    /// <summary>
    /// Returns a position in the current shuffled list. With isEasy null any free piece qualifies.
    /// Otherwise a piece is skipped when its IsEasy differs: isEasy true and a hard piece give true
    /// == true, so it is skipped. If nothing qualifies, 0 is returned.
    /// </summary>
    public int NextNotLoadedLevelPieceIndex(bool? isEasy)
    {
        for (int i = 0; i < levelPieceModels.Count; i++)
        {
            if (!levelPieceModels[i].IsCurrentlyLoaded)
            {
                if (isEasy != null && isEasy == !levelPieceModels[i].IsEasy)
                    continue;

                return i;
            }
        }

        return 0;
    }

    public void RecycleLevelPiece(LevelPieceController levelPiece)
    {
        foreach (var levelPieceModel in levelPieceModels)
        {
            // Matched by the stored LevelPieceIndex, because shuffling moves models to other list
            // positions.
            if (levelPieceModel.LevelPieceIndex == levelPiece.levelPieceIndex)
            {
                levelPieceModel.IsCurrentlyLoaded = false;
                break;
            }
        }

        // Removes the front entry: pieces are expected to leave in the order they were added, with
        // the oldest passing the clear trigger first.
        loadedLevelPieces.RemoveAt(0);
        levelPiece.RecyclePiece();
    }

    public void RandomizeLevel()
    {
        levelPieceModels.Shuffle();
    }

    public void ClearLevel()
    {
        levelPieceContainer.RecycleAll();
        spikePrefab.RecycleAll();
        portalPrefab.RecycleAll();
        holePrefab.RecycleAll();
        diamondPrefab.RecycleAll();
        textMessagePrefab.RecycleAll();
    }

    public void PauseGame()
    {
        Time.timeScale = 0.0f;
    }

    public void ResumeGame()
    {
        Time.timeScale = 1.0f;
    }

}
