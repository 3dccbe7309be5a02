/*
 * Returns a random world-space point on the line from a random mesh vertex toward the centre of
 * the mesh bounds, which scatters objects within the mesh's area.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class MeshSpace : MonoBehaviour 
{
    MeshFilter filter;

    public void Awake()
    {
        filter = this.GetComponent<MeshFilter>();
    }

    public Vector3 GetRandomPosition()
    {
        Vector3 Point = filter.mesh.vertices[Random.Range(0, filter.mesh.vertices.Length - 1)];
        Vector3 MidPoint = filter.mesh.bounds.center;
        Vector3 Place = Vector3.Lerp(Point, MidPoint, Random.value);
        return this.transform.TransformPoint(Place);
    }

}
