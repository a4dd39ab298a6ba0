/*
 * Reads the level layout text from Resources/Levels/LevelsJSON and turns each LevelPieces entry
 * into a LevelPieceModel with its easy flag, border z values and lists of portal, spike, hole and
 * diamond positions. It reads the text GenerateLevelJson writes, so the key names on both sides
 * must match.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LevelJsonLoader
    {
        public static List<LevelPieceModel> loadLevelJson()
        {
            List<LevelPieceModel> levelPiecesList = new List<LevelPieceModel>();

            string jsonString = Resources.Load<TextAsset>("Levels/LevelsJSON").text;
            JSONObject levelPieces = new JSONObject(jsonString);
            int levelIndex = 0;
            foreach (var levelPiece in levelPieces["LevelPieces"].list)
            {
                var levelPieceModel = new LevelPieceModel();
                levelPiecesList.Add(levelPieceModel);

                // Indices follow file order and are set once here. LevelManager later shuffles the
                // model list, so this stored index, not the list position, identifies a piece.
                levelPieceModel.LevelPieceIndex = levelIndex++;
                levelPieceModel.IsEasy = levelPiece["IsEasyPiece"].b;
                levelPieceModel.LevelStartZ = levelPiece["LevelStartPosition"].n;
                levelPieceModel.LevelEndZ = levelPiece["LevelEndPosition"].n;

                var portalList = levelPieceModel.Portals;
                var spikesList = levelPieceModel.Spikes;
                var holesList = levelPieceModel.Holes;
                var diamondList = levelPieceModel.DiamondAvailablePoints;

                foreach (var portal in levelPiece["Portals"].list)
                {
                    float x = portal["Position"]["x"].n;
                    float z = portal["Position"]["z"].n;
                    // A Vector2 here holds x and z: its y component is the track z, which
                    // LevelManager maps back to z when spawning.
                    portalList.Add(new Vector2(x, z));
                }

                foreach (var spike in levelPiece["Spikes"].list)
                {
                    float x = spike["Position"]["x"].n;
                    float z = spike["Position"]["z"].n;
                    spikesList.Add(new Vector2(x, z));
                }

                foreach (var hole in levelPiece["Holes"].list)
                {
                    float positionX = hole["Position"]["x"].n;
                    float positionZ = hole["Position"]["z"].n;
                    float scaleX = hole["Scale"]["x"].n;
                    float scaleZ = hole["Scale"]["z"].n;
                    // Holes keep both position and x/z scale, stored in a HoleModel in the same
                    // x/z form.
                    holesList.Add(new HoleModel(new Vector2(positionX, positionZ), new Vector2(scaleX, scaleZ)));
                }

                foreach (var diamond in levelPiece["Diamonds"].list)
                {
                    float x = diamond["Position"]["x"].n;
                    float z = diamond["Position"]["z"].n;
                    diamondList.Add(new Vector2(x, z));
                }

            }

            return levelPiecesList;
        }
    }
