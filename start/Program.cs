// The start program: it plays the host's part that Unity's player plays. It builds the scene as the game's scene
// holds it (URMain, Main Camera, The Light with their components and inspector values) and runs the frame loop,
// reading input commands from standard input. Given a web page address, it plays the web player's part.
using System;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        if (args.Length > 0)
            Host.StartWebPlayer(args[0]);

        GameObject main = new GameObject("URMain");
        main.AddComponent<AudioSource>();
        main.AddComponent<AudioPlayer>();
        Globals globals = main.AddComponent<Globals>();
        globals.SKYBOX_MATERIAL_NAMES = new[] { "skybox_space", "skybox_sunset" };
        globals.CAR_NAMES = new[] { "Car" };
        globals.TRACK_MATERIAL = "track_material_road";
        globals.TRACK_DECAL_MATERIALS = new[] { (Material)Resources.Load("materials/track_decal_material") };
        main.AddComponent<WiringTracker>();
        main.AddComponent<VisuTrackBorder>().material = (Material)Resources.Load("materials/track_border_material");

        GameObject camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(0, 1, -10);
        camera.AddComponent<SmoothFollow>();
        camera.AddComponent<GlowEffect>();
        camera.AddComponent<MotionBlur>().enabled = false;

        GameObject light = new GameObject("The Light");
        light.transform.rotation = Quaternion.Euler(50, -30, 0);
        light.AddComponent<Light>();

        Host.Run(Console.In);
        Environment.Exit(0);
    }
}
