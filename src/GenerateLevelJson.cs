/*
 * Exports the layout of the listed level piece objects as one JSON text, in the shape
 * LevelJsonLoader reads back. For each piece it records the easy flag, the z of its start and end
 * markers, and the local x and z of every active child under Spikes, Holes, Portals and Diamonds,
 * plus the x and z scale of holes. The text is built by string concatenation: each element ends
 * with a comma, and that comma is trimmed after its array closes.
 */
using System.Globalization;
using UnityEngine;

public class GenerateLevelJson : MonoBehaviour
{
    //Copy all objects from your scene with this exact names in the same order to this array, for example: Level4
    public GameObject[] levelPieces;
    public TextAsset levelJsonFile;

    //Call this when you are all set with creating levels and want to generate an integreted json file
    public string GenerateJson()
    {
        string jsonString = "{\n\t\"LevelPieces\":\n\t[";

        foreach (GameObject levelPiece in levelPieces)
        {
            Transform levelPieceObject = levelPiece.transform;
            
            jsonString += "\n\t\t{";

            // Find returns null for a missing child, so each piece needs children named
            // LevelStart, LevelEnd, Spikes, Holes, Portals and Diamonds, and a LevelType component
            // on its root whose IsEasy becomes the literal true or false.
            var levelStart = levelPieceObject.Find("LevelStart");
            var levelEnd = levelPieceObject.Find("LevelEnd");
            var spikes = levelPieceObject.Find("Spikes");
            var holes = levelPieceObject.Find("Holes");
            var portals = levelPieceObject.Find("Portals");
            var diamonds = levelPieceObject.Find("Diamonds");
            jsonString += "\n\t\t\t\"IsEasyPiece\" : " + (levelPiece.GetComponent<LevelType>().IsEasy ? "true" : "false") + ", \n";
            // Only the z of the start and end markers is kept. InvariantCulture keeps the decimal
            // point a period on every system locale, so 2.5 is never written as 2,5, which would
            // not be valid JSON.
            jsonString += "\n\t\t\t\"LevelStartPosition\" : " + levelStart.localPosition.z.ToString(CultureInfo.InvariantCulture) + ", \n";
            jsonString += "\n\t\t\t\"LevelEndPosition\" : " + levelEnd.localPosition.z.ToString(CultureInfo.InvariantCulture) + ", \n";
            jsonString += "\n\t\t\t\"Spikes\":\n\t\t\t[";
            // Enumerating a Transform visits only its direct children, and inactive ones are
            // skipped so hidden objects stay out of the export.
            foreach (Transform spike in spikes)
            {
                if (!spike.gameObject.activeSelf)
                    continue;

                jsonString += "\n\t\t\t\t{";
                jsonString += "\n\t\t\t\t\t\"Position\":";
                jsonString += "\n\t\t\t\t\t\t{";
                jsonString += "\n\t\t\t\t\t\t\t \"x\": " + spike.transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + ", ";
                jsonString += "\n\t\t\t\t\t\t\t \"z\": " + spike.transform.localPosition.z.ToString(CultureInfo.InvariantCulture);
                jsonString += "\n\t\t\t\t\t\t}";
                jsonString += "\n\t\t\t\t},";
            }

            // Every element was closed with "},", so this drops the last comma to keep the array
            // valid. With no active children the text ends in "[" and nothing is cut.
            if (jsonString.EndsWith(","))
                jsonString = jsonString.Substring(0, jsonString.Length - 1);

            jsonString += "\n\t\t\t],";
            jsonString += "\n\t\t\t\"Holes\":\n\t\t\t[";
            foreach (Transform hole in holes)
            {
                if (!hole.gameObject.activeSelf)
                    continue;

                jsonString += "\n\t\t\t\t{";
                jsonString += "\n\t\t\t\t\t\"Position\":";
                jsonString += "\n\t\t\t\t\t\t{";
                jsonString += "\n\t\t\t\t\t\t\t \"x\": " + hole.transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + ", ";
                jsonString += "\n\t\t\t\t\t\t\t \"z\": " + hole.transform.localPosition.z.ToString(CultureInfo.InvariantCulture);
                // Holes carry a second Scale object after Position, so this closing brace takes
                // the comma that separates the two.
                jsonString += "\n\t\t\t\t\t\t},";
                jsonString += "\n\t\t\t\t\t\"Scale\":";
                jsonString += "\n\t\t\t\t\t\t{";
                jsonString += "\n\t\t\t\t\t\t\t \"x\": " + hole.transform.localScale.x.ToString(CultureInfo.InvariantCulture) + ", ";
                jsonString += "\n\t\t\t\t\t\t\t \"z\": " + hole.transform.localScale.z.ToString(CultureInfo.InvariantCulture);
                jsonString += "\n\t\t\t\t\t\t}";
                jsonString += "\n\t\t\t\t},";
            }

            if (jsonString.EndsWith(","))
                jsonString = jsonString.Substring(0, jsonString.Length - 1);

            jsonString += "\n\t\t\t],";
            jsonString += "\n\t\t\t\"Portals\":\n\t\t\t[";
            foreach (Transform portal in portals)
            {
                if (!portal.gameObject.activeSelf)
                    continue;

                jsonString += "\n\t\t\t\t{";
                jsonString += "\n\t\t\t\t\t\"Position\":";
                jsonString += "\n\t\t\t\t\t\t{";
                jsonString += "\n\t\t\t\t\t\t\t \"x\": " + portal.transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + ", ";
                jsonString += "\n\t\t\t\t\t\t\t \"z\": " + portal.transform.localPosition.z.ToString(CultureInfo.InvariantCulture);
                jsonString += "\n\t\t\t\t\t\t}";
                jsonString += "\n\t\t\t\t},";
            }

            if (jsonString.EndsWith(","))
                jsonString = jsonString.Substring(0, jsonString.Length - 1);

            jsonString += "\n\t\t\t],";
            jsonString += "\n\t\t\t\"Diamonds\":\n\t\t\t[";
            foreach (Transform diamond in diamonds)
            {
                if (!diamond.gameObject.activeSelf)
                    continue;

                jsonString += "\n\t\t\t\t{";
                jsonString += "\n\t\t\t\t\t\"Position\":";
                jsonString += "\n\t\t\t\t\t\t{";
                jsonString += "\n\t\t\t\t\t\t\t \"x\": " + diamond.transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + ", ";
                jsonString += "\n\t\t\t\t\t\t\t \"z\": " + diamond.transform.localPosition.z.ToString(CultureInfo.InvariantCulture);
                jsonString += "\n\t\t\t\t\t\t}";
                jsonString += "\n\t\t\t\t},";
            }

            if (jsonString.EndsWith(","))
                jsonString = jsonString.Substring(0, jsonString.Length - 1);

            jsonString += "\n\t\t\t]";
            jsonString += "\n\t\t},";
        }

        // Same trim for the outer array: each piece ended with "},", and an empty levelPieces
        // array leaves "[" untouched, giving an empty LevelPieces list.
        if (jsonString.EndsWith(","))
            jsonString = jsonString.Substring(0, jsonString.Length - 1);

        jsonString += "\n\t]\n}\n";

        return jsonString;

    }
}
