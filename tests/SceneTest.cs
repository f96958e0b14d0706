using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh PlayerPrefs file and a fresh gun scene, built and driven as the example host does.
public abstract class SceneTest
{
    static SceneTest()
    {
        // Set once, before any test runs, so prefs go to a temporary file.
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
        GunScene.Register(0);
    }

    protected SceneTest() => Start(0, true);

    // Leaves for the menu, as the player would, then clears what the last scene kept.
    protected static void Start(int choose, bool freshPrefs = false)
    {
        SceneManager.LoadSceneAsync(0);
        Frames.Run(1);
        // FindObjectsOfTypeAll also returns inactive roots, which FindObjectsOfType would miss.
        foreach (var go in Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.transform.parent == null)) Object.DestroyImmediate(go);
        // This static list outlives the destroyed buttons, so old entries would otherwise remain.
        VButton.listObject.Clear();
        if (freshPrefs) PlayerPrefs.DeleteAll();
        VPreferences.soundEnabled.Value = true;
        Host.Start(choose);
    }

    protected static GameMode Game => Object.FindObjectOfType<GameMode>();
    protected static DataSave Save => Setting.Inst.ds;
    protected static string Ammo => VTextValue.FindText("ammo_edit").valueString.Value;

    protected static string Capture(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        // Restored in finally, so a throwing action still leaves later output going to the usual
        // console.
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    // Runs the host's commands and returns what they printed.
    protected static string Do(params string[] lines) => Capture(() => { foreach (var line in lines) Host.Do(line); });
}
