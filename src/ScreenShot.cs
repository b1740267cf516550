using UnityEngine;
using IOException = System.IO.IOException;
using Directory = System.IO.Directory;

/// <summary>
/// Writes one numbered PNG per frame into a fresh folder, at a fixed capture frame rate.
/// </summary>
public class ScreenShot : MonoBehaviour
{
    public string folder = "ScreenshotFolder";
    public int frameRate = 25;
    private string realFolder = string.Empty;

    // Use this for initialization
    void Start()
    {
        // Set the playback framerate (real time will not relate to game time after this).
        Time.captureFramerate = frameRate;

        // Create a folder for storing our screenshots
        realFolder = folder;
        int counter = 1;
        // Never reuses an existing folder: "ScreenshotFolder" taken gives "ScreenshotFolder1",
        // then "ScreenshotFolder2", and so on.
        while (Directory.Exists(realFolder))
        {
            realFolder = folder + counter;
            counter++;
        }
        Directory.CreateDirectory(realFolder);
    }

    // Update is called once per frame
    void Update()
    {
        // Append filename to folder name (format is '0005 shot.png"')
        string name = string.Format("{0}/{1:D04} shot.png", realFolder, Time.frameCount);

        // Capture the screenshot to the specified file.
        Application.CaptureScreenshot(name);
    }
}
