/*
 * Component type of the diamond prefab that the scene gives to the level manager. It carries no
 * state.
 */
using UnityEngine;

public class DiamondController : MonoBehaviour
{
    public void Reset()
    {
    }
}
