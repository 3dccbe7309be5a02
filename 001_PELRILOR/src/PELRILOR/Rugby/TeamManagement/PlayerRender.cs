/*
 * Holds integer appearance settings for a player's accessories, hair, head model and texture,
 * under armor and blend values; Clone returns a shallow MemberwiseClone copy, which carries over
 * every one of these int values.
 */
using DB;

namespace PELRILOR.Rugby.TeamManagement
{
	public class PlayerRender
	{
        public int HeadAccessory;	//headAccessory
        public int ArmAccessory;	//armAccessory
        public int LegAccessory;	//legAccessory
        public int HairAccessory;	//hairAccessory
        public int HairColor;		//hairColor
        public int HeadModel;		//headModel
        public int HeadTexture;		//headTexture
        public int UnderArmor;		//underArmor
        public int BlendAverage;	//blendAverage
        public int BlendThick;		//blendThick

		public PlayerRender()
		{
		}
        public PlayerRender Clone()
        {
            return (PlayerRender) this.MemberwiseClone();
        }
	}
}
