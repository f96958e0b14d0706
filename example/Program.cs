// The example host: loads the gun scene for the weapon named by the first argument and plays it from typed commands.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        GunScene.Register(args.Length > 0 ? int.Parse(args[0]) : 0);
        SceneManager.LoadSceneAsync(1);
        Frames.Run(1);
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!Host.Do(line)) return;
        Application.Quit();
    }
}
