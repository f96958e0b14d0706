// The host's scenes, built in code as Unity would load them: 0 is the menu (empty here), 1 the gun scene.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using G = GameMode.GroupPart;

/// <summary>
/// Builds the gun scene in code: Register gives the scene manager one builder per build index, and
/// Build creates every object, component and cross-reference that GameMode, the pads and the
/// weapons read. Host.Find and Host.State look objects up by the names given here.
/// </summary>
public static class GunScene
{
    // partList: index 0 none, then the parts; cost 0 free, -1 ad, more than 0 coins.
    static readonly (G group, int id, string name, int cost)[] parts =
    {
        (G.none, 0, "none", 0), (G.laser, 0, "laser", 0), (G.laser, 1, "laser+light", 40), (G.laser, 2, "laser", 0),
        (G.laser, 3, "light", 40), (G.magazine, 0, "extended magazine", 30), (G.silencer, 0, "silencer", 20),
        (G.silencer, 1, "long silencer", 80), (G.scope, 0, "red dot", -1), (G.scope, 1, "scope x4", 120), (G.grip, 0, "grip", 0)
    };

    /// <summary>
    /// Nine single names plus each prefix joined to each suffix, 3 × 4 = 12 more such as
    /// pist_magout, make 21 in all; Build makes a clip for each so VSound.Play finds it by name.
    /// </summary>
    static readonly string[] sounds = new[] { "fon", VSound.TAP_CLIP_NAME, "atch_mount_01", "atch_mount_02", "target_swap", "atch_mag_empty", "wp_01_shot", "wp_02_shot", "wp_03_shot" }
        .Concat(new[] { "pist", "smg", "rif" }.SelectMany(w => new[] { "_silencer", "_magout", "_magin", "_slider" }.Select(s => w + s))).ToArray();

    public static void Register(int choose)
    {
        SceneManager.Register(0, () => { });
        // The closure captures choose, and GameBase.choose gets it each time scene 1 is built;
        // scene 0 builds nothing.
        SceneManager.Register(1, () => Build(choose));
    }

    static GameObject Go(string name, Transform parent, bool active = true, params Type[] types)
    {
        var go = new GameObject(name, types);
        // worldPositionStays false puts the new object at its parent's origin, or at the world
        // origin when parent is null; the active flag is applied after that.
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();

    static VButton Button(string name, Transform parent)
    {
        var b = Add<VButton>(name, parent);
        b.gameObject.AddComponent<Image>();
        // Host.Find matches buttons on nameObject, so it is set to the object's name; id is not
        // set here.
        b.nameObject = name;
        return b;
    }

    static void StateAnimator(string name, Transform parent, Vector3 rotEnd)
    {
        var a = Add<VStateAnimator>(name, parent);
        a.nameAnimator = name;
        a.rotEnd = rotEnd;
    }

    /// <summary>
    /// Each event calls AnimaEvent with its name. VAnimatorEvent, added to every weapon, passes
    /// that name on to its static subject.
    /// </summary>
    static AnimationEvent[] Events(params (float time, string name)[] events) =>
        events.Select(e => new AnimationEvent { time = e.time, functionName = "AnimaEvent", stringParameter = e.name }).ToArray();

    static void Build(int choose)
    {
        var setting = Add<Setting>("Setting", null);
        setting.isScene = true;
        setting.ab = ScriptableObject.CreateInstance<AccountBase>();
        setting.gb = ScriptableObject.CreateInstance<GameBase>();
        setting.gb.choose = choose;
        setting.db = ScriptableObject.CreateInstance<DataBase>();
        // One lock per row, index 0 included, keyed part with the row's cost; each VButtonLock
        // below gets the same key and index.
        for (var i = 0; i < parts.Length; i++) setting.db.lockList.Add(new DataBase.ItemLock("part", i, parts[i].cost));

        var camMain = Add<Camera>("camera_main", null);
        camMain.tag = "MainCamera";
        camMain.orthographic = true;
        var twirl = camMain.gameObject.AddComponent<Twirl>();
        twirl.enabled = false;
        var camWeapon = Add<Camera>("camera_weapon", null);
        camWeapon.transform.position = new Vector3(0, 0, -10);

        var sound = Add<VSound>("sound", null);
        sound.gameObject.AddComponent<AudioSource>();
        // 4410 samples at 44100 Hz make 0.1 s mono clips, so VSound removes a new player object
        // 0.1 s after it starts.
        foreach (var s in sounds) sound.clips.Add(AudioClip.Create(s, 4410, 1, 44100, false));

        // The prefabs root starts inactive, so the shell and the two decal-tagged objects under it
        // are inactive in the hierarchy.
        var prefabs = Go("prefabs", null, false).transform;
        var shell = Add<Rigidbody>("shell", prefabs).gameObject;
        Go("shell_handgun_2", shell.transform, false);
        Go("shell_rifle_2", shell.transform, false);
        var decals = new[] { Go("decal_target", prefabs), Go("decal_wall", prefabs) };
        foreach (var d in decals) d.tag = "decal";

        var crosshair = Add<SpriteRenderer>("crosshair", Go("sight", null).transform).transform;
        var laserPoint = Go("laser_point", crosshair, false).transform;
        var target = Add<MeshRenderer>("target", null);
        target.tag = "target";
        target.transform.position = new Vector3(0, 0, 100);
        target.gameObject.AddComponent<Light>();
        target.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 10, 0.2f);
        // The target at z 100 has a 10 by 10 collider; the wall, 40 units behind it, is 400 by
        // 200.
        var wall = Add<BoxCollider>("wall", null);
        wall.transform.position = new Vector3(0, 0, 140);
        wall.size = new Vector3(400, 200, 0.2f);
        StateAnimator("target", Go("target_sign", null).transform, new Vector3(-90, 0, 0));

        var canvas = Go("canvas", null).transform;
        // Index 0 holds the edit-mode buttons and index 1 the fire-mode ones; Host.Shown treats a
        // button as hidden while its group has blocksRaycasts off.
        var groups = new[] { Add<CanvasGroup>("canvas_edit", canvas), Add<CanvasGroup>("canvas_fire", canvas) };
        var pad = Add<TouchPad>("pad", canvas);
        pad.gameObject.AddComponent<Image>();
        pad.cam = camWeapon;
        pad.offsetV3 = new Vector3(1.5f, 0, 0);
        // Both pads are named pad, the orbit one active and the firing one inactive; Host.Find's
        // name fallback takes whichever it meets first.
        var padFire = Add<TouchPadWeapon>("pad", canvas, false);
        padFire.gameObject.AddComponent<Image>();
        padFire.camWeapon = camWeapon;
        padFire.rayCasterTrans = crosshair;
        padFire.laserPointTrans = laserPoint;
        padFire.decalShotPrefabM = decals;
        padFire.targetMesh = new[] { target };
        padFire.materialLightColor = new[] { new Color(1, 0, 0), new Color(0, 1, 0) };
        padFire.haloLightColor = new[] { new Color(1, 0.2f, 0.2f), new Color(0.2f, 1, 0.2f) };
        padFire.camPositon = new Vector3(0, 0, -10);
        var ammoText = Add<VTextValue>("ammo_edit", canvas);
        ammoText.nameText = "ammo_edit";
        ammoText.gameObject.AddComponent<Text>();
        foreach (var name in new[] { "shot", "laser", "light" }) Button(name, canvas);
        foreach (var name in new[] { "back_gamemode", "show_edit", "reload_edit", "mode_fire" }) Button(name, groups[0].transform);
        foreach (var name in new[] { "mode_edit", "target", "aim" }) Button(name, groups[1].transform);
        foreach (var type in new[] { VButtonSwitch.ButtonType.sound, VButtonSwitch.ButtonType.vibro, VButtonSwitch.ButtonType.camera, VButtonSwitch.ButtonType.light })
        {
            // Switches are plain Buttons, not VButtons, and are named like switch_vibro, so Host
            // reaches them only through the name fallback.
            var sw = Add<Button>("switch_" + type, canvas).gameObject;
            sw.AddComponent<Image>();
            sw.AddComponent<VButtonSwitch>().type = type;
        }

        var popup = Add<VItem>("popup", canvas, false);
        popup.isTakeText = popup.isTakeBtn = true;
        popup.gameObject.AddComponent<VAdsPopup>();
        Add<Text>("text", popup.transform);
        foreach (var name in new[] { "ok", "close" }) Add<Button>(name, popup.transform).gameObject.AddComponent<Image>();

        var panel = Go("parts", groups[0].transform, true, typeof(RectTransform));
        panel.AddComponent<Image>();
        var animator = panel.AddComponent<VUIAnimator>();
        animator.nameAnimator = "parts";
        // The two states differ only in the vector, (0,-400) against (0,0), and in the flag, false
        // against true.
        animator.stateList.Add(new VUIAnimator.State(0.3f, new Vector2(0, -400), Vector3.one, default, Ease.OutQuad, false, Vector3.zero));
        animator.stateList.Add(new VUIAnimator.State(0.3f, Vector2.zero, Vector3.one, default, Ease.OutQuad, true, Vector3.zero));
        Button("hide_edit", panel.transform);

        var weapons = Go("weapons", null).transform;
        var gm = Add<GameMode>("GameMode", null);
        gm.touchPad = pad;
        gm.touchPadWeapon = padFire;
        gm.shellObj = shell;
        // One root serves as GameMode's weapon transform, TouchPad's pivot and TouchPadWeapon's
        // transform, so TouchPad.Orbit turns all weapons together.
        gm.mainWeaponTrans = pad.pivotTrans = padFire.trans = weapons;
        gm.modeCanvasGroup = groups;
        gm.startPositionTransList = new List<Transform> { Go("start_edit", null).transform, Go("start_fire", null).transform };
        gm.twirl = twirl;
        padFire.gameMode = gm;
        // partList is built from the same rows, so partList[i] and lock id i name one part;
        // Host.State prints equipped parts through it.
        gm.partList = parts.Select(p => new GameMode.Part { groupPart = p.group, id = p.id, enName = p.name }).ToList();

        var specs = new[] { (Weapon.TypeWeapon.pistol, 12, 20, 0f), (Weapon.TypeWeapon.smg, 30, 45, 0.08f), (Weapon.TypeWeapon.rifl, 30, 40, 0.12f) };
        foreach (var (type, ammo, ammoPlus, timeShot) in specs)
        {
            var pistol = type == Weapon.TypeWeapon.pistol;
            var weapon = Add<Weapon>("weapon_" + type, weapons);
            (weapon.typeWeapon, weapon.ammo, weapon.ammoPlus, weapon.timeShot, weapon.isHammer) = (type, ammo, ammoPlus, timeShot, pistol);
            weapon.animator = weapon.gameObject.AddComponent<Animator>();
            weapon.gameObject.AddComponent<VAnimatorEvent>();
            weapon.animator.clips["isShot"] = Events((0.02f, "shell"));
            weapon.animator.clips["isReload"] = Events((0.2f, "magout"), (0.4f, "magazine"), (0.6f, "hammer"), (0.9f, "magin"), (1.2f, "slider"), (1.4f, "reload"));
            weapon.magazineObj = Add<MeshRenderer>("magazine", weapon.transform).gameObject;
            weapon.shellPath = Go("shell_path", weapon.transform).transform;
            for (var k = 0; k < 3; k++) weapon.particleList.Add(Add<ParticleSystem>("muzzle_" + k, weapon.transform));
            weapon.aimCanvasObj = Go("aim_canvas", weapon.transform, false);
            weapon.fireModeCamPositon = new Vector3(0.5f, -0.5f, -8);
            weapon.fireModeCamAimPositon = new Vector3(0, -0.3f, -9);
            weapon.offsetCamAim = new[] { Vector3.zero, new Vector3(0, 0.05f, 0), new Vector3(0, 0.1f, 0) };
            weapon.offsetAim = new[] { new Vector3(0, -0.2f, 0), new Vector3(0, -0.25f, 0), new Vector3(0, -0.3f, 0) };
            var iron = Go("iron_sight", weapon.transform).transform;
            StateAnimator("trigger", weapon.transform, new Vector3(-20, 0, 0));
            StateAnimator("hammer", weapon.transform, new Vector3(-45, 0, 0));
            // Skip(1) drops the none row. Lasers pass when id/2 is 0 for the pistol and 1 for the
            // others, which gives ids 0 and 1 against ids 2 and 3. All other parts go to smg and
            // rifl, but to the pistol only at id 0 and never as a grip, because && binds tighter
            // than ||. The pistol thus gets five parts (two lasers, magazine, silencer, red dot)
            // and each other weapon gets eight.
            foreach (var p in parts.Skip(1).Where(p => p.group == G.laser ? p.id / 2 == (pistol ? 0 : 1) : !pistol || p.id == 0 && p.group != G.grip))
            {
                // Part objects start inactive. Lasers get inactive beam and light children, and
                // both scopes list the weapon's single iron_sight transform.
                var part = new Weapon.Parts { groupPart = p.group, id = p.id, mainObj = Go(p.name, weapon.transform, false), dopObjList = new List<Transform>() };
                if (p.group == G.laser) part.dopObjList.AddRange(new[] { Go("beam", part.mainObj.transform, false).transform, Go("light", part.mainObj.transform, false).transform });
                if (p.group == G.scope) part.dopObjList.Add(iron);
                weapon.partsList.Add(part);
            }
        }
        gm.weaponList = weapons.GetComponentsInChildren<Weapon>(true).ToList();

        for (var i = 0; i < parts.Length; i++)
        {
            // Only item 0, the none row, starts active. The lock key part and id i let "click part
            // 3" reach row 3 once it is shown, and Host.State lists these lock buttons apart from
            // the others.
            var item = Add<PartItem>("part_" + i, panel.transform, i == 0);
            (item.groupPart, item.id) = (parts[i].group, parts[i].id);
            item.gameObject.AddComponent<Image>();
            item.selectImage = Add<Image>("select", item.transform);
            var lockButton = item.gameObject.AddComponent<VButtonLock>();
            (lockButton.nameObject, lockButton.id) = ("part", i);
            lockButton.lockImage = Add<Image>("lock", item.transform);
            lockButton.coinObj = Go("coin", item.transform);
            lockButton.costText = Add<Text>("cost", item.transform);
            gm.partItemList.Add(item);
        }
    }
}
