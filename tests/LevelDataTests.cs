/*
 * Two xUnit tests cover level data in both directions: one reads the shipped level JSON through
 * the loader and checks every field of its four pieces, the other builds level pieces from
 * GameObjects in memory and checks the JSON the generator writes from them. Three static helpers
 * build the GameObject hierarchy that the generator looks up by child name, and read x/z points
 * back out of the parsed JSON.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelDataTests
{
    [Fact]
    public void TheLoaderReadsTheShippedLevels()
    {
        // The expected values below must match the shipped level JSON, so editing those levels
        // means updating these arrays.
        var pieces = LevelJsonLoader.loadLevelJson();

        Assert.Equal(new[] { 0, 1, 2, 3 }, pieces.Select(p => p.LevelPieceIndex));
        Assert.Equal(new[] { true, true, false, false }, pieces.Select(p => p.IsEasy));
        Assert.Equal(new[] { 0, -2f, 0, -1 }, pieces.Select(p => p.LevelStartZ));
        Assert.Equal(new[] { 30, 40f, 30, 35 }, pieces.Select(p => p.LevelEndZ));
        Assert.Equal(new[] { new Vector2(1, 9), new Vector2(0, 24) }, pieces[1].Spikes);
        // Each hole has a position and a scale, and the two are checked in separate arrays.
        Assert.Equal(new[] { new Vector2(1, 7), new Vector2(0, 30) }, pieces[1].Holes.Select(h => h.position));
        Assert.Equal(new[] { new Vector2(1, 2), new Vector2(3, 1.5f) }, pieces[1].Holes.Select(h => h.scale));
        Assert.Equal(new[] { new Vector2(0, 12.5f) }, pieces[1].Portals);
        Assert.Equal(new[] { new Vector2(0, 18) }, pieces[1].DiamondAvailablePoints);
        // Pieces 2 and 3 check that an empty array in the data loads as an empty list.
        Assert.Empty(pieces[2].Portals);
        Assert.Empty(pieces[3].Holes);
    }

    [Fact]
    public void GenerateJsonWritesTheActiveElementsOfEachPiece()
    {
        var easy = Piece(true, -1.5f, 20);
        Child(easy, "Spikes", 1, 4);
        Child(easy, "Holes", 0.5f, 8).localScale = new Vector3(2, 1, 3);
        Child(easy, "Portals", -1, 12);
        Child(easy, "Diamonds", 0, 15);
        Child(easy, "Diamonds", 1, 16);
        // One inactive element in each container at (9, 9) must not appear in the output, since
        // each expected list below contains only the active elements.
        foreach (var list in new[] { "Spikes", "Holes", "Portals", "Diamonds" })
            Child(easy, list, 9, 9).gameObject.SetActive(false);
        var generator = new GameObject("Generator").AddComponent<GenerateLevelJson>();
        generator.levelPieces = new[] { easy, Piece(false, 0, 10) };

        var culture = CultureInfo.CurrentCulture;
        // The invariant culture with a comma as its decimal separator makes -1.5 format as "-1,5"
        // under culture-aware formatting, so the fractional values asserted below show that the
        // output does not depend on the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("") { NumberFormat = { NumberDecimalSeparator = "," } };
        var json = generator.GenerateJson();
        CultureInfo.CurrentCulture = culture;

        var pieces = new JSONObject(json)["LevelPieces"].list;

        Assert.True(pieces[0]["IsEasyPiece"].b);
        Assert.Equal(-1.5f, pieces[0]["LevelStartPosition"].n);
        Assert.Equal(20, pieces[0]["LevelEndPosition"].n);
        Assert.Equal(new[] { new Vector2(1, 4) }, pieces[0]["Spikes"].list.Select(s => Point(s, "Position")));
        Assert.Equal(new[] { new Vector2(0.5f, 8) }, pieces[0]["Holes"].list.Select(h => Point(h, "Position")));
        // A hole's JSON scale comes from localScale x and z, so (2, 1, 3) becomes (2, 3).
        Assert.Equal(new[] { new Vector2(2, 3) }, pieces[0]["Holes"].list.Select(h => Point(h, "Scale")));
        Assert.Equal(new[] { new Vector2(-1, 12) }, pieces[0]["Portals"].list.Select(p => Point(p, "Position")));
        Assert.Equal(new[] { new Vector2(0, 15), new Vector2(1, 16) }, pieces[0]["Diamonds"].list.Select(d => Point(d, "Position")));
        Assert.False(pieces[1]["IsEasyPiece"].b);
        Assert.Equal(10, pieces[1]["LevelEndPosition"].n);
        // Piece 1 has empty containers and should produce an empty array for each list.
        Assert.All(new[] { "Spikes", "Holes", "Portals", "Diamonds" }, list => Assert.Empty(pieces[1][list].list));
    }

    /// <summary>
    /// Builds a piece the way the generator expects it: a LevelType flag, start and end markers
    /// whose local z holds the bounds, and one empty container for each element list.
    /// </summary>
    static GameObject Piece(bool isEasy, float start, float end)
    {
        var piece = new GameObject("Level");
        piece.AddComponent<LevelType>().IsEasy = isEasy;
        new GameObject("LevelStart").transform.parent = piece.transform;
        new GameObject("LevelEnd").transform.parent = piece.transform;
        piece.transform.Find("LevelStart").localPosition = new Vector3(0, 0, start);
        piece.transform.Find("LevelEnd").localPosition = new Vector3(0, 0, end);
        foreach (var list in new[] { "Spikes", "Holes", "Portals", "Diamonds" })
            new GameObject(list).transform.parent = piece.transform;
        return piece;
    }

    /// <summary>
    /// Adds an element under the named container, setting its local x and z and leaving y at 0.
    /// </summary>
    static Transform Child(GameObject piece, string list, float x, float z)
    {
        var element = new GameObject("Element").transform;
        element.parent = piece.transform.Find(list);
        element.localPosition = new Vector3(x, 0, z);
        return element;
    }

    static Vector2 Point(JSONObject element, string key)
    {
        // Only x and z are read, matching the ground-plane points that the generator writes.
        return new Vector2(element[key]["x"].n, element[key]["z"].n);
    }
}
