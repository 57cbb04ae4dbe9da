/*
 * Passes any ball that enters this trigger on to the ball, which decides whether the hit counts.
 */
using UnityEngine;

public class BottomWallScript : MonoBehaviour
{

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    void OnTriggerEnter(Collider collider)
    {
        BallScript ball = collider.gameObject.GetComponent<BallScript>();
        if (ball)
        {
            ball.HitBottomWall();
        }        
    }
}
