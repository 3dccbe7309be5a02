/*
 * Holds a ball's position and rotation, taken either from a live Ball (its Position and transform
 * rotation) or from the given values.
 */
using UnityEngine;


namespace PELRILOR.Rugby.Gameplay
{
    public class BallReplayFrame{

        public BallReplayFrame(Ball ball){
            Position = ball.Position;
            Rotation = ball.transform.rotation;
        }

        public BallReplayFrame(Vector3 position, Quaternion rotation){
            Position = position;
            Rotation = rotation;
        }

        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
    }
}
