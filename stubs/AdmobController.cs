// Stand-in for the ad service's controller: it shows no ads, it says where an interstitial would show.
using System;

public class AdmobController
{
    public static AdmobController Instance { get; } = new AdmobController();

    public void SceneLoading() => Console.WriteLine("Ad: an interstitial would show");
}
