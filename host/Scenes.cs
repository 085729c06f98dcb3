// The menu scene and the game scene, built in code as the engine would load them: objects and
// components first, with their fields set, then awoken together by Engine.Load.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each builder assigns its status reader inside the Engine.Load callback. Load runs that callback
/// before it returns, so the reader is already set when the builder hands it back, and it reads the
/// live scene every time it is called.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The GameObject constructor registers the object in Engine.objects, so every object made here
    /// is part of the scene until Engine.Prefab takes it out. The position is local, which is also
    /// the world position when there is no parent.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, Vector3 position = default, int layer = 0, string tag = "Untagged")
    {
        var go = new GameObject(name, parent?.transform) { layer = layer, tag = tag };
        go.transform.localPosition = position;
        return go;
    }

    // Adds a component and sets its serialized fields by name, as the scene file would.
    static T Add<T>(GameObject go, object fields = null) where T : Component, new()
    {
        // While Engine.Load is building, AddComponent holds back Awake and OnEnable, so the fields
        // set below are in place before the component first runs.
        var c = go.AddComponent<T>();
        // Each property of the anonymous object names a field to set. When fields is null nothing
        // is set, as in the plain Add<Rigidbody>(player).
        foreach (var p in fields?.GetType().GetProperties() ?? new PropertyInfo[0])
        {
            // The search starts at T and climbs the base types, because GetField on a derived type
            // does not return private fields declared in a base class. A name that matches no
            // field anywhere ends the climb at null and throws.
            var t = typeof(T);
            while (t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null) t = t.BaseType;
            // The value is stored as is, so a reference such as the background Material is the
            // same instance that the status reader later inspects. Its type must be assignable to
            // the field, or SetValue throws.
            t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, p.GetValue(fields));
        }
        return c;
    }

    /// <summary>
    /// The child's name, lower-cased, becomes the key in the menu status line, as in quality=.
    /// </summary>
    static TMP_Text Text(string name, GameObject parent) => Add<TMP_Text>(Obj(name, parent));

    /// <summary>
    /// Yaw is degrees about the Y axis. prevMenuID is an index into the menus list, so Options and
    /// Play, with 0, have Main as their parent.
    /// </summary>
    static Menu Menu(string name, Vector3 position, float yaw, Color color, int prevMenuID) =>
        new Menu { name = name, position = position, rotation = Quaternion.Euler(0, yaw, 0), color = color, prevMenuID = prevMenuID };

    public static Func<string> Menu()
    {
        Func<string> status = null;
        Engine.Load(() =>
        {
            var settings = Add<UserSettings>(Obj("Settings"), new { sensitivity = 1.5f, gameVolume = 80f });
            // The list order sets the indices: Main is 0, Options 1 and Play 2. The prevMenuID
            // values and the Home button's ChangeMenu(0) rely on this order.
            var controller = Add<MainMenu_Controller>(Obj("MenuController"), new
            {
                menus = new List<Menu>
                {
                    Menu("Main", new Vector3(0, 1, -10), 0, new Color(0.1f, 0.1f, 0.2f, 1), -1),
                    Menu("Options", new Vector3(10, 1, -10), 90, new Color(0.2f, 0.5f, 0.2f, 1), 0),
                    Menu("Play", new Vector3(-10, 1, -10), -90, new Color(0.6f, 0.2f, 0.2f, 1), 0),
                },
            });
            var camera = Obj("Camera", null, new Vector3(0, 5, -20));
            Add<MainMenu_Camera>(camera, new { rotationSpeed = 4f, positionSpeed = 4f });
            // The same Material instance goes to MainMenu_ColorController and to the status
            // reader, so the reader prints whatever colour is written into it.
            var background = new Material { color = new Color(0, 0, 0, 1) };
            Add<MainMenu_ColorController>(Obj("Background"), new { backgroundMat = background });

            var canvas = Obj("Canvas");
            // Each loop pass has its own name variable, so each button's listener calls ChangeMenu
            // with its own menu name. Runner.Click finds these buttons by their object names.
            foreach (var name in new[] { "Main", "Options", "Play" })
                Add<Button>(Obj(name, canvas)).onClick.AddListener(() => controller.ChangeMenu(name));
            // Home uses the index form of ChangeMenu, while Quit is wired straight to QuitGame.
            Add<Button>(Obj("Home", canvas)).onClick.AddListener(() => controller.ChangeMenu(0));
            Add<Button>(Obj("Quit", canvas)).onClick.AddListener(controller.QuitGame);

            var options = Obj("OptionsScreen", canvas);
            var popup = Obj("RebindPopup", options);
            // The popup is deactivated before Load's Refresh, so it starts hidden. The status line
            // shows popup=False until something activates it, and FindObjectsOfType skips anything
            // under it.
            popup.SetActive(false);
            Add<MainMenu_VisualController>(options, new
            {
                currentGraphicsSetting = Text("Quality", options),
                mouseSensitivity = Text("Sensitivity", options),
                gameVolume = Text("Volume", options),
                rebindPopUp = popup,
            });
            var keybind = Obj("BackKeybind", options, tag: "KeybindUI");
            // The row's action reference wraps the Back action of the static UserSettings.input,
            // so it does not depend on any UserSettings instance.
            Add<KeybindUI>(keybind, new { txt = Text("Key", keybind), actionRef = new InputActionReference { action = UserSettings.input.MenuKeybinds.Back } });

            // These texts are collected once, depth first: Quality, Sensitivity, Volume, then Key
            // under BackKeybind. The status line prints them in that order, and texts added later
            // are not included.
            var texts = options.transform.GetComponentsInChildren<TMP_Text>();
            status = () => $"menu={MainMenu_Controller.singleton.currentMenu.name} camera={camera.transform.position} " +
                $"rotation={camera.transform.localRotation} background={background.color} " +
                string.Join(" ", texts.Select(t => $"{t.gameObject.name.ToLower()}={t.text}")) + $" popup={popup.activeInHierarchy}";
        });
        return status;
    }

    public static Func<string> Game()
    {
        Func<string> status = null;
        Engine.Load(() =>
        {
            // The layer numbers become bit masks. The body layer gives 1 << 7 = 128 for the
            // weapon's hit mask, and the wall layer gives 1 << 8 = 256 for wallrunning.
            const int bodyLayer = 7, wallLayer = 8;
            // The floor is a box 1 high centred at y = -0.5, so its top face is at y = 0.
            Add<BoxCollider>(Obj("Floor", null, new Vector3(0, -0.5f, 0), wallLayer), new { size = new Vector3(100, 1, 100) });
            // The wall spans x 2.5 to 3.5 and y 0 to 10. It shares layer 8 with the floor.
            Add<BoxCollider>(Obj("Wall", null, new Vector3(3, 5, 0), wallLayer), new { size = new Vector3(1, 10, 100) });
            var spawns = new[] { Obj("Spawn1", null, new Vector3(-10, 1, -10)).transform, Obj("Spawn2", null, new Vector3(10, 1, 10)).transform };
            // The crosshair is tagged Crosshair, and the status reader prints the alpha of its
            // colour.
            var crosshair = Add<Image>(Obj("Crosshair", null, default, 0, "Crosshair"));
            var weapon = new Weapon_Obj
            {
                damage = 25, maxMagAmmo = 10, currentMagAmmo = 10, reloadRotations = 2, reloadTime = 0.5f, fireRate = 5,
                recoil = new Recoil { range = new Vector3(6, 3, 3), returnSpeed = 6, snappiness = 10 }, reloadAxis = RotateXYZ.z,
            };

            // The player prefab: root, body, orientation, camera holder with the camera and the first-person
            // gun (recoil > sway > bobbing > pose > reload part), and the fake gun that others see.
            var player = Obj("Player", null, new Vector3(0, 1, 0));
            // Of the scene's colliders, only the player bodies sit on the body layer, so the
            // weapon's hit mask matches their 1 by 2 by 1 boxes alone.
            var body = Obj("Body", player, default, bodyLayer);
            var orientation = Obj("Orientation", player);
            var holder = Obj("CameraHolder", player);
            var cam = Obj("Camera", holder);
            var recoil = Obj("Recoil", cam);
            var sway = Obj("Sway", recoil);
            var bob = Obj("Bobbing", sway);
            // The pose starts where groundPos places the gun, at (0.3, -0.25, 0.5).
            var pose = Obj("Pose", bob, new Vector3(0.3f, -0.25f, 0.5f));
            var cylinder = Obj("Cylinder", pose);
            var fakeGun = Obj("FakeGun", holder);
            Add<NetworkObject>(player);
            var rb = Add<Rigidbody>(player);
            var mc = Add<Movement_Controller>(player, new { rb, orientation = orientation.transform });
            // Wallrunning's mask covers layer 8, which holds both the floor and the wall.
            Add<Wallrunning>(player, new
            {
                maxWallDistance = 1f, layerMask = (LayerMask)(1 << wallLayer), minHeight = 0.5f, targetHeight = 2f, jumpOffImpulse = new Vector2(6, 6),
                wallrunSpeed = 8f, wallrunDrag = 3f, gravityAccel = 8f, startGrav = 4f,
            });
            Add<BoxCollider>(body, new { size = new Vector3(1, 2, 1) });
            // Body is the root's first child, and the root itself has no Renderer, so this is the
            // Renderer that GetComponentInChildren finds for the status colour. SetPlayerTeam's
            // tint replaces its sharedMaterial, which is what the status line prints.
            var health = Add<Health>(player, new { body = Add<Renderer>(body) });
            // The weapon sits on the camera object, whose Camera gets a field of view of 90. The
            // reload array holds only the cylinder's transform.
            var wc = Add<Weapon_Controller>(cam, new
            {
                thisHealth = health, mc, cam = Add<Camera>(cam, new { fieldOfView = 90f }), current = weapon,
                layerMask = (LayerMask)(1 << bodyLayer), reload = new[] { cylinder.transform },
            });
            var cc = Add<Camera_Controller>(holder, new { mc, sensitivity = 2f, orientation = orientation.transform, fakeGun });
            Add<CameraFollow>(holder, new { target = player.transform });
            Add<Weapon_Recoil>(recoil, new { wc });
            Add<Weapon_Sway>(sway, new { forwardAxis = RotateXYZ.z, vars = new WeaponSwayVars { pow = new Vector3(2, 2, 2), speed = 8 }, cc, wc });
            // One settings object serves both guns below, and Add reads its properties afresh for
            // each component it fills.
            var bobbing = new
            {
                mc, wc,
                walking = new Bobbing.BobbingVars { pow = new Vector3(0.02f, 0.03f, 0), speed = 10, useX = true, useY = true, absY = true },
                sprinting = new Bobbing.BobbingVars { pow = new Vector3(0.04f, 0.05f, 0), speed = 15, useX = true, useY = true, absY = true },
                wallrunning = new Bobbing.BobbingVars { pow = new Vector3(0, 0.04f, 0), speed = 12, useY = true, absY = true },
            };
            var poses = new
            {
                mc, wc, airDisplacement = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)),
                groundPos = new AnimPos { pos = new Vector3(0.3f, -0.25f, 0.5f), speed = 10 },
                sprintPos = new AnimPos { pos = new Vector3(0.2f, -0.3f, 0.4f), rot = new Vector3(10, -40, 10), speed = 8 },
                wallrunPos = new AnimPos { pos = new Vector3(0.3f, -0.2f, 0.5f), rot = new Vector3(0, 0, 15), speed = 8 },
                aimPos = new AnimPos { pos = new Vector3(0, -0.15f, 0.4f), speed = 12 },
            };
            // The first-person gun and the fake gun get the same bobbing and pose settings, so
            // both move alike.
            foreach (var gun in new[] { bob, fakeGun })
            {
                Add<Bobbing>(gun);
                Add<Bobbing_Controller>(gun, bobbing);
            }
            foreach (var gun in new[] { pose, fakeGun })
            {
                Add<GroundAnimations>(gun, poses);
                Add<Renderer>(gun);
            }
            Add<Renderer>(cylinder);
            // Taking the player tree out of Engine.objects keeps it from updating or being found.
            // With inScene cleared, Refresh never wakes it, while a copy made by Instantiate is an
            // ordinary scene object again.
            Engine.Prefab(player);

            var manager = Obj("NetworkManager");
            Add<NetworkManager>(manager, new { PlayerPrefab = player });
            Add<UnityTransport>(manager);
            var handler = Obj("NetworkHandler");
            Add<NetworkObject>(handler);
            Add<NetworkHandler>(handler);
            Engine.Prefab(handler);

            var lobby = Obj("Lobby");
            var teams = Add<Toggle>(Obj("Teams", lobby));
            var inGame = Obj("InGameUI");
            var code = Text("Code", inGame);
            Add<ServicesSetup>(Obj("Services"), new { UI = lobby });
            Add<UI_Controller>(Obj("UI"), new
            {
                networkHandlerPrefab = handler, joinOrHostUI = lobby, inGameUI = inGame, code,
                input = Add<TMP_InputField>(Obj("JoinCode", lobby)), host = Add<Button>(Obj("Host", lobby)), client = Add<Button>(Obj("Client", lobby)),
            });
            var scoreboard = Obj("Scoreboard");
            var dead = Obj("DeathScreen");
            dead.SetActive(false);
            // The score row text is built with no parent and turned into a prefab straight away.
            // The death screen above starts inactive.
            Add<GameManager>(Obj("GameManager"), new
            {
                playerScorePref = Engine.Prefab(Text("ScoreRow", null).gameObject), spawns, dedScren = dead, teamsToggle = teams, scoreboard,
            });

            // The line is rebuilt on every call from the objects alive at that moment. nh is null
            // until a NetworkHandler singleton exists, which leaves mode, team1 and team2 empty.
            status = () =>
            {
                var nh = NetworkHandler.singleton;
                string line = $"lobby={lobby.activeInHierarchy} ingame={inGame.activeInHierarchy} code={code.text} mode={nh?.gameMode.Value} " +
                    $"team1={nh?.team1} team2={nh?.team2} scoreboard={scoreboard.activeInHierarchy} rows={scoreboard.transform.childCount}";
                // Only active scene objects are searched, so the player prefab never appears. Each
                // spawned player adds one | section.
                foreach (var h in Object.FindObjectsOfType<Health>())
                {
                    var m = h.GetComponent<Movement_Controller>();
                    line += $" | player {h.OwnerClientId} at {h.transform.position} {m.state} health={h.health.Value} team={h.teamID.Value} " +
                        $"colour={h.GetComponentInChildren<Renderer>().sharedMaterial.color}";
                    // A player that is not owned ends after its colour. Only the owner's entry
                    // goes on to add movement, look, weapon and gun-part values.
                    if (!h.IsOwner) continue;
                    var w = h.GetComponentInChildren<Weapon_Controller>();
                    // Parts are keyed by object name, which works because every name in the player
                    // tree is distinct. ToDictionary would throw on a repeated name.
                    var parts = h.GetComponentsInChildren<Transform>().ToDictionary(t => t.gameObject.name);
                    line += $" velocity={m.rb.velocity} look={parts["CameraHolder"].localRotation} yaw={m.orientation.localRotation.eulerAngles.y:F1}" +
                        $" ammo={w.current.currentMagAmmo}/{w.current.maxMagAmmo} reloading={w.isReloading} aiming={w.isAiming}" +
                        $" fov={w.GetComponent<Camera>().fieldOfView:F1} crosshair={crosshair.color.a:F2} recoil={parts["Recoil"].localRotation}" +
                        $" sway={parts["Sway"].localRotation} bob={parts["Bobbing"].localPosition} gun={parts["Pose"].localPosition} {parts["Pose"].localRotation}";
                }
                return line;
            };
        });
        return status;
    }
}
