using UnityEngine;

/// <summary>
/// On the ball: hands its speed to the level each physics step, so the rolling sound follows
/// the fastest ball.
/// </summary>
public class BallSound : MonoBehaviour
{
    void FixedUpdate()
    {
        if (LevelMain.Instance == null)
        {
            return;
        }

        int id = LevelMain.Instance.GetRB_ID(rigidbody);
        if (id > -1)
        {
            LevelMain.Instance.UpdateSoundSpeed(id, rigidbody.velocity.magnitude);
        }
    }
}
