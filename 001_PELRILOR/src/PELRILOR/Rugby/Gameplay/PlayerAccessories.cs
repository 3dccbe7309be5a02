using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// The heads, accessories and hair colours players can wear, held by one scene object
    /// (GetInstance is null without it). Choices are numbered from 1; 0 keeps what the player
    /// model has, so a choice runs from 0 to its Count. A choice is put on the player as a child
    /// object named after its kind, replacing the one before.
    /// </summary>
    public class PlayerAccessories : MonoBehaviour
    {
        private const string HeadName = "Head";
        private const string ArmAccessoryName = "ArmAccessory";
        private const string LegAccessoryName = "LegAccessory";
        private const string HeadAccessoryName = "HeadAccessory";
        private const string HairName = "Hair";

        private static PlayerAccessories instance;

        public GameObject[] HeadModels = new GameObject[0];
        public GameObject[] ArmAccessories = new GameObject[0];
        public GameObject[] LegAccessories = new GameObject[0];
        public GameObject[] HeadAccessories = new GameObject[0];
        public GameObject[] HairModels = new GameObject[0];
        public Color[] HairColors = new Color[0];

        public int HeadModelCount { get { return HeadModels.Length; } }
        public int ArmAccessoryCount { get { return ArmAccessories.Length; } }
        public int LegAccessoryCount { get { return LegAccessories.Length; } }
        public int HeadAccessoryCount { get { return HeadAccessories.Length; } }
        public int HairModelCount { get { return HairModels.Length; } }
        public int HairColorCount { get { return HairColors.Length; } }

        public static PlayerAccessories GetInstance()
        {
            return instance;
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void SetPlayerHead(GameObject player, int headModel)
        {
            Wear(player, HeadName, HeadModels, headModel);
        }

        public void SetPlayerAccessories(GameObject player, int armAccessory, int legAccessory, int headAccessory, int hairModel, int hairColor)
        {
            Wear(player, ArmAccessoryName, ArmAccessories, armAccessory);
            Wear(player, LegAccessoryName, LegAccessories, legAccessory);
            Wear(player, HeadAccessoryName, HeadAccessories, headAccessory);
            GameObject hair = Wear(player, HairName, HairModels, hairModel);
            if (hair != null && hairColor > 0 && hairColor <= HairColors.Length)
            {
                foreach (Renderer hairRenderer in hair.GetComponentsInChildren<Renderer>())
                {
                    hairRenderer.material.color = HairColors[hairColor - 1];
                }
            }
        }

        /// <summary>
        /// Removes the player's current child of this kind and, for a choice from 1 to the number
        /// of models, puts a copy of that model in its place. Returns the copy, or null.
        /// </summary>
        private static GameObject Wear(GameObject player, string kind, GameObject[] models, int choice)
        {
            Transform current = player.transform.FindChild(kind);
            if (current != null)
            {
                Destroy(current.gameObject);
            }
            if (choice < 1 || choice > models.Length || models[choice - 1] == null)
            {
                return null;
            }
            GameObject worn = Instantiate(models[choice - 1]) as GameObject;
            worn.name = kind;
            worn.transform.parent = player.transform;
            worn.transform.localPosition = Vector3.zero;
            worn.transform.localRotation = Quaternion.identity;
            return worn;
        }
    }
}
