/*
 * Component type of the portal prefab that the scene gives to the level manager. It carries no
 * state.
 */
using UnityEngine;

public class PortalController : MonoBehaviour
{
    public void Reset()
    {
    }
}
