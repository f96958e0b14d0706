// The example host: loads the gun scene for the weapon named by the first argument and plays it from typed commands.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!Host.Do(line)) return;
        Application.Quit();
    }
}
