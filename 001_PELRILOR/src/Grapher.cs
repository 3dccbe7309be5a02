/*
 * Draws a scrolling graph of frame time with the attached particle system: points sit evenly along
 * x, and each frame every point takes its right neighbour's height and colour while the last point
 * gets deltaTime times amplify.
 */
using UnityEngine;

public class Grapher : MonoBehaviour
{

    [Range(10, 1000)]
    public int resolution = 10;
    [Range(1, 100)]
    public float amplify;
    [Range(1, 50)]
    public int sizeOfLine;
    private int currentResolution;

    private ParticleSystem.Particle[] points;

    void CreatePoints()
    {
        currentResolution = resolution;
        points = new ParticleSystem.Particle[resolution];
        // With sizeOfLine 10 and resolution 10 the step is 10/9, so the last point lands exactly
        // at x 10.
        float stepSize = (float)sizeOfLine / (resolution - 1);

        for (int i = 0; i < resolution; i++)
        {
            float x = i * stepSize;
            points[i].position = new Vector3(x,
                                       0,
                                       0);
            // Red rises with x and stays full from x 1 onward.
            points[i].color = new Color(x, 0, 0);
            points[i].size = 0.1f;
        }
    }

    void Start()
    {
        CreatePoints();
    }

    void Update()
    {
        // shift to the left and update green
        for (int i = 0; i < resolution - 1; i++)
        {
            points[i].position = new Vector3(points[i].position.x,
                                           points[i + 1].position.y,
                                           points[i].position.z);
            points[i].color = points[i + 1].color;
        }

        int index = resolution - 1;
        Vector3 position = points[index].position;

        position.y = Time.deltaTime * amplify;

        points[index].position = position;
        Color temp = points[index].color;
        // Green tracks the new height, so taller spikes show greener.
        temp.g = position.y;
        points[index].color = temp;

        particleSystem.SetParticles(points, points.Length);
    }
}
