/*
 * A ScriptableObject type with no fields of its own.
 */
using UnityEngine;

public class GameConfigs : ScriptableObject
{
}
