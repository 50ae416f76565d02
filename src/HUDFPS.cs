/*
 * Shows a frames-per-second readout near the bottom of the screen through UIToolkit text, averaged
 * over a fixed interval and colored by speed. Start builds the label, and Update gathers per-frame
 * rates and refreshes the label each time the interval runs out.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    public UIToolkit TextSheetManager;

    private UITextInstance text1;

    // Perf measure.  
    float accum = 0; // FPS accumulated over the interval.  
    int frames = 0; // Frames drawn over the interval.  
    float timeleft; // Left time for current interval.  

    public float updateInterval = 0.5f;

    void Start()
    {
        float scaleFactor = 0.4f;
        // Larger screens get larger text: for example, 1920x1080 fails the first test, passes the
        // second and uses 0.6.
        if (Screen.width >= 2048 || Screen.height >= 2048)
        {
            scaleFactor = 0.8f;
        }
        else if (Screen.width > 1280 || Screen.height > 1280)
        {
            scaleFactor = 0.6f;
        }
        else if (Screen.width > 1024 || Screen.height > 1024)
        {
            scaleFactor = 0.5f;
        }

        UIText FpsText = new UIText(TextSheetManager, "prototype", "prototype.png");        
        text1 = FpsText.addTextInstance(string.Empty, 0, 0, scaleFactor);
        text1.positionFromBottom(0.05f);

        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds this frame's instantaneous rate, scaled by time scale, so the value shown is a mean
        // of per-frame rates rather than frames divided by elapsed time.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval  
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)  
            float fps = accum / frames;
            string format = string.Format("{0:F2} FPS", fps);
            text1.text = format;

            // Below 10 shows red, from 10 up to 30 yellow, and 30 or more green.
            if (fps < 30)
            {
                if (fps < 10)
                {
                    text1.color = Color.red;
                }
                else
                {
                    text1.color = Color.yellow;
                }
            }
            else
                text1.color = Color.green;
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
