// The host's input and output: typed commands become the player's pointer events, keys and frames; state prints what a player sees.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the scene from text. Start loads it, and Do turns each command into pointer events, a key
/// release or a wait, then advances one frame. State reports what a player would see.
/// </summary>
public static class Host
{
    // Unity's frames keep pace with the clock; these run as fast as they can, so UniRx's timed operators read the frames' time.
    class FrameClock : IScheduler, ISchedulerPeriodic
    {
        /// <summary>
        /// At 60 fps, 90 frames make Time.time 1.5, so Now reads 1.5 s past the Unix epoch whatever
        /// the wall clock says.
        /// </summary>
        public DateTimeOffset Now => DateTimeOffset.UnixEpoch.AddSeconds(Time.time);
        public IDisposable Schedule(Action action) => Scheduler.MainThread.Schedule(action);
        public IDisposable Schedule(TimeSpan dueTime, Action action) => Scheduler.MainThread.Schedule(dueTime, action);
        public IDisposable SchedulePeriodic(TimeSpan period, Action action) => ((ISchedulerPeriodic)Scheduler.MainThread).SchedulePeriodic(period, action);
    }

    // Starts the gun scene for the chosen weapon, as the menu would.
    public static void Start(int choose)
    {
        // The clock is set before the scene exists, so scene code already gets it. LoadSceneAsync
        // only queues the load; the first frame builds the scene at its end, and the second gives
        // its behaviours Start and Update.
        Scheduler.DefaultSchedulers.TimeBasedOperations = new FrameClock();
        GunScene.Register(choose);
        SceneManager.LoadSceneAsync(1);
        Frames.Run(2);
    }

    /// <summary>
    /// This is (640, 360) with the default 1280 by 720 screen.
    /// </summary>
    static Vector2 Center => new Vector2(Screen.width / 2, Screen.height / 2);

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Send<T>(GameObject go, ExecuteEvents.EventFunction<T> handler, Vector2 delta = default) where T : IEventSystemHandler =>
        ExecuteEvents.Execute(go, new PointerEventData { position = Center + delta, delta = delta }, handler);

    /// <summary>
    /// One CanvasGroup with blocksRaycasts off anywhere from the component up to the root counts as
    /// hidden, even on an active object.
    /// </summary>
    static bool Shown(Component c)
    {
        for (var t = c.transform; t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is { blocksRaycasts: false }) return false;
        return c.gameObject.activeInHierarchy;
    }

    // A shown button by its name (and id), else an active object by its name.
    static GameObject Find(string[] a)
    {
        var id = a.Length > 2 ? (int)Number(a[2]) : 0;
        var go = Object.FindObjectsOfType<VButton>().Where(Shown).FirstOrDefault(b => b.nameObject == a[1] && b.id == id)?.gameObject
            ?? Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == a[1]);
        if (go == null) Console.WriteLine("No object " + string.Join(" ", a.Skip(1)));
        return go;
    }

    // Runs one command line; false once the player quits.
    public static bool Do(string line)
    {
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The is pattern covers all four words, so Find runs only for a pointer command that has a
        // name. Without a name, or when nothing is found, go stays null and the case below returns
        // with no frame.
        var go = a.Length > 1 && a[0] is "click" or "down" or "up" or "drag" ? Find(a) : null;
        switch (a.FirstOrDefault())
        {
            case null: return true;
            case "click" or "down" or "up" or "drag" when go == null: return true;
            case "click":
                Send(go, ExecuteEvents.pointerDownHandler);
                Send(go, ExecuteEvents.pointerUpHandler);
                Send(go, ExecuteEvents.pointerClickHandler);
                break;
            case "down": Send(go, ExecuteEvents.pointerDownHandler); break;
            case "up": Send(go, ExecuteEvents.pointerUpHandler); break;
            // A drag with fewer than two numbers falls through to the unknown-command message; no
            // end-drag is sent.
            case "drag" when a.Length > 3:
                Send(go, ExecuteEvents.beginDragHandler);
                Send(go, ExecuteEvents.dragHandler, new Vector2(Number(a[2]), Number(a[3])));
                break;
            // Waits in whole frames only: 0.5 s at 60 fps is 30 frames, with no extra frame after.
            case "wait" when a.Length > 1: Frames.Seconds(Number(a[1])); return true;
            case "key" when a.Length > 1 && a[1] == "escape": Input.Release(KeyCode.Escape); break;
            case "state": Console.Write(State()); return true;
            case "quit": Application.Quit(); return false;
            default: Console.WriteLine("Unknown command: " + line); return true;
        }
        // One frame per pointer or key command lets handlers run; a released key reads as up for
        // that frame only.
        Frames.Run(1);
        return true;
    }

    public static string State()
    {
        var s = new StringBuilder("scene " + SceneManager.GetActiveScene().buildIndex);
        var gm = Object.FindObjectOfType<GameMode>();
        if (gm != null)
        {
            var choose = Setting.Inst.gb.choose;
            s.Append($" | {(gm.isEditMode.Value ? "edit" : "fire")} mode | weapon {choose} {gm.currentWeapon.typeWeapon}");
            s.Append($" | ammo {VTextValue.FindText("ammo_edit").valueString.Value} | coins {Setting.Inst.COIN.Value}");
            s.Append("\nequipped: " + string.Join(", ", Setting.Inst.ds.partEquipLis[choose].numEquipPart.Select(i => i + " " + gm.partList[i].enName)));
            // numLock 0 prints open, 1 prints ad and any other value the cost in coins; fitted
            // means the item's select image is active.
            s.Append("\npart buttons: " + string.Join(", ", Object.FindObjectsOfType<VButtonLock>().Select(b =>
                b.id + (b.numLock.Value == 0 ? " open" : b.numLock.Value == 1 ? " ad" : " " + b.cost + " coins")
                + (b.GetComponent<PartItem>().selectImage.gameObject.activeSelf ? " (fitted)" : ""))));
        }
        s.Append("\nbuttons: " + string.Join(" ", Object.FindObjectsOfType<VButton>().Where(b => b is not VButtonLock && Shown(b))
            .Select(b => b.nameObject + (b.state.Value > 0 ? "(on)" : ""))));
        var popup = Object.FindObjectOfType<VAdsPopup>();
        if (popup != null) s.Append("\npopup: " + popup.GetComponent<VItem>().GetText("text").text);
        s.Append($"\nprefs: sound {VPreferences.soundEnabled.Value}, vibration {VPreferences.vibrationEnabled.Value}, camera {VPreferences.cameraEnabled.Value}, light {VPreferences.lightEnabled.Value}");
        return s.Append("\ndecals: " + GameObject.FindGameObjectsWithTag("decal").Length + "\n").ToString();
    }
}
