/*
 * Plain data record for one scrum-half animation: name hash, type, direction and angle range.
 */
using System;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

public class ScrumHalfAnimationInfo
{
    public int NameHash;
    public int Type;
    public int Direction;
    public float MinAngle;
    public float MaxAngle;
}
