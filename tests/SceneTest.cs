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
    static SceneTest() => Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());

    protected SceneTest() => Start(0, true);

    protected static void Start(int choose, bool freshPrefs = false)
    {
        foreach (var go in Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.transform.parent == null)) Object.DestroyImmediate(go);
        VButton.listObject.Clear();
        if (freshPrefs) PlayerPrefs.DeleteAll();
        VPreferences.soundEnabled.Value = true;
        GunScene.Register(choose);
        SceneManager.LoadSceneAsync(1);
        Frames.Run(1);
    }

    protected static GameMode Game => Object.FindObjectOfType<GameMode>();
    protected static DataSave Save => Setting.Inst.ds;
    protected static string Ammo => VTextValue.FindText("ammo_edit").valueString.Value;

    // Runs the host's commands and returns what they printed.
    protected static string Do(params string[] lines)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { foreach (var line in lines) Host.Do(line); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}
