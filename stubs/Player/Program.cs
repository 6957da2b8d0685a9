// The host example: does the Unity player's part around the game's scripts, headless, and no more. It sets the
// engine stand-in's folders, puts one GameObject with the start component into the scene, runs frames until the
// game reaches its loaded state or the frame limit, then quits. The game's log shows on standard output.
// Usage: dotnet run --project stubs/Player [-- FRAMES]   (exits 1 if the loaded state was not reached)
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main( string[] args )
    {
        var frames = args.Length > 0 ? int.Parse( args[0] ) : 3000;
        Application.persistentDataPath = Path.Combine( AppContext.BaseDirectory, "persistent" );
        Resources.root = Path.Combine( AppContext.BaseDirectory, "Resources" );

        CreateScene();
        var host = new GameObject( "Game" ).AddComponent<LifeHostBase>();
        for ( var frame = 1; frame <= frames && !PlayerLoop.quitRequested; frame++ )
        {
            PlayerLoop.Step();
            if ( host.Game != null && host.Game.IsActive() )
            {
                Console.WriteLine( "loaded after " + frame + " frames" );
                PlayerLoop.Quit();
                return 0;
            }
        }
        Console.WriteLine( "not loaded after " + frames + " frames" );
        PlayerLoop.Quit();
        return 1;
    }

    // These stand for the scene: the UI root with its window widget and, as its first child, the UI camera.
    public static void CreateScene()
    {
        var uiRoot = new GameObject( "UI Root (2D)" );
        var window = uiRoot.AddComponent<SceneWindow>();
        window.OnActivate = window.OnDeactivate = new LifeViewMonoBehaviour.WidgetWindowListenerBase[0];
        new GameObject( "Camera" ).AddComponent<Camera>().transform.parent = uiRoot.transform;
    }
}

// Stands for the scene's root window widget.
public class SceneWindow : LifeViewMonoBehaviour.WidgetWindowBase { }
