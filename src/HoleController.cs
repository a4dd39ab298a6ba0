/*
 * Component type of the hole prefab that the scene gives to the level manager. It carries no
 * state.
 */
using UnityEngine;

public class HoleController : MonoBehaviour
{
    public void Reset()
    {
    }
}
