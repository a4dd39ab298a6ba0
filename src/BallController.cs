/*
 * A singleton component that holds only the ball's forward speed, which is set to 10 when the
 * scene is built.
 */
using UnityEngine;

public class BallController : Singleton<BallController>
{
    public float forwardSpeed;
}
