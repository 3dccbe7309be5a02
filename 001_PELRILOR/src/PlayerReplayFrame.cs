/*
 * Stores one player's position and rotation; the constructor leaves Search unset, so it stays null
 * until assigned.
 */
using UnityEngine;


    public class PlayerReplayFrame{

        public PlayerReplayFrame(Vector3 position, Quaternion rotation){

            Position = position;
            Rotation = rotation;

        }
    
        public Vector3 Position {get; set;}
        public Quaternion Rotation {get; set;}
        public BehaviourSearch Search {get; set;}
    }
