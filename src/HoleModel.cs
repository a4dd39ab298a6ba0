/*
 * A hole's position and scale, whose x and y the tests match against the spawned hole's local x
 * and z.
 */
using UnityEngine;

public class HoleModel
{
    public Vector2 position;
    public Vector2 scale;

    public HoleModel(Vector2 position, Vector2 scale)
    {
        this.position = position;
        this.scale = scale;
    }
}
