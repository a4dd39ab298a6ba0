/*
 * Component type of the text message prefab. It has no members.
 */
using UnityEngine;

public class TextMessageController : MonoBehaviour
{
}
