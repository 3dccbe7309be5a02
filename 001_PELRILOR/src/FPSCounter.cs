/*
 * Every frame, writes timing figures into the attached GUIText: an FPS value refreshed each half
 * second, the mean frame time over roughly the last two seconds, the five shortest and five
 * longest frame times in that window, the light state and a reset hint.
 */
using UnityEngine;

using System.Linq;

using System.Collections.Generic;   


public class FPSCounter : MonoBehaviour
{
	string message = "\n\n Press [esc] to reset current test";
    string lightstate = string.Empty;
    public Light sceneLight;
    float updateInterval = 0.5f;

    public float total_time = 0;
    public List<float> frameTimes;
    public string rollingAverage;
    string topFive;
    string bottomFive;

    public string currentfps;

    float accum = 0.0f; // FPS accumulated over the interval
    float frames = 0; // Frames drawn over the interval
    float timeleft; // Left time for current interval

    void Start()
    {
        timeleft = updateInterval; 
    }

    void Update()
    {
        if (sceneLight != null)
        {
            string lightenable = sceneLight.enabled ? "on" : "off";
            lightstate = "\n The scene light source is: " + lightenable + "[L]";
        }

        timeleft -= Time.deltaTime;
        // Adds the frame's rate scaled by timeScale; at deltaTime 0.02 and timeScale 1 that is 50,
        // and dividing by frames gives the mean of these rates.
        accum += Time.timeScale / Time.deltaTime;
        frames++;

        if (timeleft <= 0f)
        {
            currentfps = "Current FPS: " + (accum / frames).ToString("f2");
            timeleft = updateInterval;
            accum = 0f;
            frames = 0f;
        }

        frameTimes.Add(Time.deltaTime);
        float allFrames = frameTimes.Aggregate((runningTotal, next) => runningTotal + next);
        rollingAverage = "\nRolling Average: " + allFrames / frameTimes.Count;
        // Only one entry is dropped per frame, so the window shrinks gradually once the total
        // passes two seconds.
        if (allFrames > 2.0f)
        {
            frameTimes.RemoveAt(0);

        }
        List<float> sortedFrames = new List<float>(frameTimes);
        sortedFrames.Sort();

        if (sortedFrames.Count >= 10)
        {
            topFive = "\n\nBest Frames: \n";
            for (int i = 0; i < 5; i++)
            {
                topFive += " " + sortedFrames[i] + "\n";
            }

            bottomFive = "\nWorst Frames: \n";
            for (int i = frameTimes.Count - 1; i > frameTimes.Count - 6; i--)
            {
               bottomFive += " " + sortedFrames[i] + "\n";
            }
        }




        // Parts not yet computed are null and concatenate as empty text.
        guiText.text = currentfps + rollingAverage + topFive + bottomFive + lightstate + message;
    }
}
