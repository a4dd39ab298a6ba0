/*
 * Flag read by GenerateLevelJson and exported as IsEasyPiece.
 */
using UnityEngine;

public class LevelType : MonoBehaviour 
{
    public bool IsEasy;
}
