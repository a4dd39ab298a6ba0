/*
 * Data for one level piece. The tests compare it with the spawned piece: the border z values,
 * element points taken as local x and z, and a single diamond placed at one of
 * DiamondAvailablePoints.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelPieceModel
{
    public int LevelPieceIndex { get; set; }
    public bool IsEasy { get; set; }
    public float LevelStartZ { get; set; }
    public float LevelEndZ { get; set; }
    public bool IsCurrentlyLoaded { get; set; }

    public List<Vector2> Portals { get; } = new List<Vector2>();
    public List<Vector2> Spikes { get; } = new List<Vector2>();
    public List<HoleModel> Holes { get; } = new List<HoleModel>();
    public List<Vector2> DiamondAvailablePoints { get; } = new List<Vector2>();
}
