/*
 * Describes something pathfinding must steer around: a position, a base Radius, motion, a type and
 * an optional owning component. The radius getters turn the base Radius into contact, influence,
 * minimum-influence and warp radii, using per-type values from PathfindingTunables when that
 * instance exists and fixed multiples of Radius when it does not. InUse and FormationId record
 * whether the object is live and which formation, if any, it belongs to.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class Obstruction
    {
        /// <summary>
        /// Sentinel FormationId meaning no formation; every constructor starts with it.
        /// </summary>
        public const int InvalidFormation = -1;
        
		public Vector3 Position { get; set; }                       
		public float Radius { get; set; }
        public Vector3 MoveVector { get; set; }
        public float ForwardSpeed { get; set; }

        public ObstructionObjectType ObstructionType { get; set; }
        public MonoBehaviour Reference { get; set; }

        
        public bool InUse { get; set; }

        public int FormationId { get; set; }              

        /** Assumes properties will be set individually. */
        public Obstruction()
        {            
            // Defaults are zero position, radius and motion, Generic type, in use and outside any
            // formation.
            this.Position = Vector3.zero;
            Radius = 0.0f;
            ForwardSpeed = 0.0f;
            MoveVector = Vector3.zero;
            ObstructionType = ObstructionObjectType.Generic;            
            this.Reference = null;
            InUse = true;                      
            FormationId = InvalidFormation;
        }
	    
	    /// <summary>
	    /// Static obstruction of a chosen type, so motion stays zero.
	    /// </summary>
	    public Obstruction(Vector3 position, float radius, ObstructionObjectType typeOf)
	    {
            this.Position = position;                        
            Radius = radius;            
            ForwardSpeed = 0.0f;
            MoveVector = Vector3.zero;
            ObstructionType = typeOf;                        
            this.Reference = null;                      
            InUse = true;

            FormationId = InvalidFormation;
	    }

        /// <summary>
        /// Moving obstruction, always of Generic type, so its radii come from the Radius-based
        /// default branches.
        /// </summary>
        public Obstruction(Vector3 position, float radius, Vector3 moveVector, float forwardSpeed)
	    {
            this.Position = position;                
            Radius = radius;  
            MoveVector = moveVector;           
            ForwardSpeed = forwardSpeed;                    
            ObstructionType =  ObstructionObjectType.Generic;                     
            this.Reference = null;
            InUse = true;         

            FormationId = InvalidFormation;
	    }

	    public Vector3 GetPosition()
		{
			return Position;
		}

        /// <summary>
        /// Player, goalpost, scrum, ruck and maul use fixed tunable radii regardless of Radius.
        /// Other types grow Radius by a linear and a fixed term, with a negative growth clamped to
        /// zero so they never drop below Radius: Radius 0.5, linear 0.4 and fixed 0.1 give 0.5 +
        /// 0.3 = 0.8. Without tunables the result is 2 × Radius.
        /// </summary>
        public float GetContactRadius()
        {
            if (PathfindingTunables.Exists())
            {
                switch (ObstructionType)
                {
                    case ObstructionObjectType.Player:
                        return PathfindingTunables.GetInstance().PlayerContactRadius;

                    case ObstructionObjectType.Goalpost:
                        return PathfindingTunables.GetInstance().GoalpostContactRadius;

                    case ObstructionObjectType.Scrum:
                        return PathfindingTunables.GetInstance().ScrumContactRadius;

                    case ObstructionObjectType.Ruck:
                        return PathfindingTunables.GetInstance().RuckContactRadius;

                    case ObstructionObjectType.Maul:
                        return PathfindingTunables.GetInstance().MaulContactRadius;

                    default:
                        float influenceRadiusOffset = Radius * PathfindingTunables.GetInstance().ObstacleContactLinearRadius + PathfindingTunables.GetInstance().ObstacleContactFixedRadius;
                        return Radius + Mathf.Max(influenceRadiusOffset, 0.0f);
                }
            }

            return Radius * 2.0f;
        }

		/// <summary>
		/// Mirrors GetContactRadius with the influence tunables; without tunables it is twice the
		/// contact radius, so 4 × Radius.
		/// </summary>
		public float GetInfluenceRadius()
		{
			if( PathfindingTunables.Exists() ) 
			{
                switch (ObstructionType)
                {
                    case ObstructionObjectType.Player:
                        return PathfindingTunables.GetInstance().PlayerInfluenceRadius;

                    case ObstructionObjectType.Goalpost:
                        return PathfindingTunables.GetInstance().GoalpostInfluenceRadius;

                    case ObstructionObjectType.Scrum:
                        return PathfindingTunables.GetInstance().ScrumInfluenceRadius;

                    case ObstructionObjectType.Ruck:
                        return PathfindingTunables.GetInstance().RuckInfluenceRadius;

                    case ObstructionObjectType.Maul:
                        return PathfindingTunables.GetInstance().MaulInfluenceRadius;

                    default:
                        float influenceRadiusOffset = Radius * PathfindingTunables.GetInstance().ObstacleInfluenceLinearRadius + PathfindingTunables.GetInstance().ObstacleInfluenceFixedRadius;
                        return Radius + Mathf.Max(influenceRadiusOffset, 0.0f);
                }
            }

            return GetContactRadius() * 2.0f;
		}

        /// <summary>
        /// Only players have a separate follow radius; every other type, and any obstruction when
        /// no tunables exist, falls back to GetInfluenceRadius.
        /// </summary>
        public float GetMinimumInfluenceRadius()
        {
            if (PathfindingTunables.Exists())
            {
                switch (ObstructionType)
                {
                    case ObstructionObjectType.Player:
                        return PathfindingTunables.GetInstance().PlayerInfluenceFollowRadius;
                }
            }

            return GetInfluenceRadius();
        }

		/// <summary>
		/// Players and goalposts use fixed warp radii, other types scale the contact radius by
		/// RelativeWarpRadius. Without tunables it is half of 2 × Radius, which is Radius itself.
		/// </summary>
		public float GetWarpRadius()
		{
			if( PathfindingTunables.Exists() ) 
			{
				switch(ObstructionType)
				{
					case ObstructionObjectType.Player:
						return PathfindingTunables.GetInstance().PlayerWarpRadius;
					
					case ObstructionObjectType.Goalpost:
						return PathfindingTunables.GetInstance().GoalpostWarpRadius;
					
					default:
						return PathfindingTunables.GetInstance().RelativeWarpRadius * GetContactRadius();
				}
			}

			return GetContactRadius() * 0.5f;
		}

        public Vector3 GetMoveVector()
        {
            return MoveVector;
        }

        public float GetForwardSpeed()
        {
            return ForwardSpeed;
        }

        public ObstructionObjectType GetObstructionType()
        {
            return ObstructionType;
        }

	    /// <summary>
	    /// Validity is just the InUse flag.
	    /// </summary>
	    public bool IsValid()
		{
			return this.InUse;
		}

        /// <summary>
        /// True for any FormationId other than InvalidFormation, including other negative values.
        /// </summary>
        public bool InFormation()
        {
            return FormationId != InvalidFormation;
        }

		/// <summary>
		/// Drops only the component reference; position, radius and flags are kept.
		/// </summary>
		public void FreeResources()
		{
            this.Reference = null;
		}
    }
}
