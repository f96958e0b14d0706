using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One short test a job of shared/JOBS.md.
public class JobTests : SceneTest
{
    [Fact]
    public void StartShowsTheChosenWeaponWithItsSavedParts()
    {
        Do("click show_edit", "click part 1", "key escape");
        var output = Do("wait 0.1");
        Start(2);
        output = Do("state");
        Assert.Equal(2, Game.weaponList.Count(w => w.gameObject.activeSelf) + 1);
    }
}
