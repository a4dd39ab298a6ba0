/*
 * Tracks the obstacles and the diamond spawned on one level piece and detects when the piece has
 * scrolled past the scene object named ClearTrigger. At that point it asks LevelManager to recycle
 * it and load one more non-easy piece. RecyclePiece returns the children and the piece itself to
 * their pools and empties the lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelPieceController : MonoBehaviour
{
    [Header("Level Borders")]
    [ContextMenuItem("Reset","Awake")]
    public GameObject levelStartBorder;
    public GameObject levelEndBorder;
    public LevelManager levelManager;

    private GameObject clearTrigger;

    public LevelPieceModel levelPieceModel { get; set; }

    public List<PortalController> portals { get; set; }
    public List<HoleController> holes { get; set; }
    public List<SpikeController> spikes { get; set; }
    public List<DiamondController> diamonds { get; set; }

    public int levelPieceIndex
    {
        get { return levelPieceModel.LevelPieceIndex; }
        set { levelPieceModel.LevelPieceIndex = value; }
    }

    private void Awake()
    {
        portals = new List<PortalController>();
        holes = new List<HoleController>();
        spikes = new List<SpikeController>();
        diamonds = new List<DiamondController>();
        
        clearTrigger = GameObject.Find("ClearTrigger");
        levelManager = LevelManager.Instance;
    }

    public void Update()
    {
        // Compares world z: pieces move toward negative z, so this is true once the piece's end
        // border has passed behind the trigger.
        if (levelEndBorder.transform.position.z < clearTrigger.transform.position.z)
        {
            levelManager.RecycleLevelPiece(this);
            // Passing false asks for a hard piece; LoadNextLevelPiece places it after the last
            // loaded piece.
            levelManager.LoadNextLevelPiece(false);
        }
    }

    [ContextMenu("RecyclePiece")]
    public void RecyclePiece()
    {
        foreach (var portal in portals)
        {
            // Skips entries that are null, which for Unity objects includes destroyed ones.
            if (portal == null)
                continue;
            
            portal.Recycle();
        }

        foreach (var hole in holes)
        {
            if (hole == null)
                continue;

            hole.Recycle();
        }

        foreach (var spike in spikes)
        {
            if (spike == null)
                continue;
            spike.Recycle();
        }

        foreach (var diamond in diamonds)
        {
            if (diamond == null)
                continue;

            diamond.Recycle();
        }

        gameObject.Recycle();
        Reset();
    }

    public void Reset()
    {
        // The null-conditional makes a call before Awake has created the lists do nothing.
        portals?.Clear();
        holes?.Clear();
        spikes?.Clear();
        diamonds?.Clear();
    }  
}
