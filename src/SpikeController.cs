/*
 * Component type of the spike prefab that the scene gives to the level manager. It carries no
 * state.
 */
using UnityEngine;

public class SpikeController : MonoBehaviour
{
    public void Reset()
    {
    }
}
