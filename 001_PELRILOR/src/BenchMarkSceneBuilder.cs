/*
 * Builds a benchmark scene: one stadium instance at the origin plus a number of player instances
 * placed at random points from a MeshSpace component on the same object. The scene is built in
 * Awake and rebuilt on Escape with the last used prefabs and count, and L toggles the assigned
 * light.
 */
using UnityEngine;
using System.Collections.Generic;

public class BenchMarkSceneBuilder : MonoBehaviour 
{
    public GameObject stadiumPrefab;
    public GameObject playerPrefab;

    public Light sceneLight;
    GameObject instancedStadium;
    int playerAmount = 30;
    List<GameObject> instancedPlayers = new List<GameObject>();

    public void Awake()
    {
        CreateTest(playerPrefab, stadiumPrefab, playerAmount);
    }

    public void CreateTest(GameObject playerPrefab, GameObject stadiumPrefab, int totalPlayers)
    {
        playerAmount = totalPlayers;
        this.stadiumPrefab = stadiumPrefab;
        this.playerPrefab = playerPrefab;
        // Destroys the previous stadium and players first, so a rebuild replaces the scene rather
        // than adding to it.
        Clear();
        // A MeshSpace must be on this object whenever totalPlayers is above zero.
        MeshSpace Areas = this.GetComponent<MeshSpace>();
        instancedStadium = (GameObject)Instantiate(stadiumPrefab, Vector3.zero, Quaternion.identity);

        for (int i = 0; i < totalPlayers; i++)
        {
            instancedPlayers.Add( (GameObject)Instantiate(playerPrefab, Areas.GetRandomPosition(),  Quaternion.identity));
        }
    }



    public void Clear()
    {
        if (instancedStadium != null)
        {
            Destroy(instancedStadium);
        }
        if (instancedPlayers != null && instancedPlayers.Count > 0)
        {
            for (int i = 0; i < instancedPlayers.Count; i++)
            {
                if (instancedPlayers[i] != null)
                {
                    Destroy(instancedPlayers[i]);
                }
            }
            instancedPlayers.Clear();
        }


    }


    public void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            CreateTest(playerPrefab, stadiumPrefab, playerAmount);
        }
        if (Input.GetKeyUp(KeyCode.L) && sceneLight != null)
        {
            sceneLight.enabled = !sceneLight.enabled;
        }
    }
}
