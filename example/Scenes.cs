/*
 * Builds the menu scene, the game scene, the weapon and effect templates and player objects
 * entirely in code, using `Make` to create named objects at (x, 0, z) under an optional parent.
 * The static template fields are shared state, so call order matters. `Game` assigns `blood`
 * before any `Weapon` call reads it, and `Player` reads `pistol`, so `Game` must run before
 * `Player`.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

// What the main menu and game scenes and the prefabs would hold, built in plain code; art is blank
public static class Scenes {
    public static GameObject pistol, rifle, missileLauncher, flamer, grenadeLauncher, blood, bulletHit, explosion, fire;

    /// <summary>
    /// With a null parent the object sits at the scene root, so its local position is its world
    /// position. The height is always 0.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float z = 0) {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.localPosition = new Vector3(x, 0, z);
        return o;
    }

    /// <summary>
    /// Each call creates a new object holding only that component, so every added component lives
    /// on its own child rather than on the parent.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component, new() => Make(name, parent).AddComponent<T>();

    static InputField Field(Transform parent) => Add<InputField>("InputField", parent);

    public static MainMenu Menu() {
        MainMenu menu = Add<MainMenu>("MainMenu");
        Transform t = menu.transform;
        menu.netManager = Add<NetworkManager>("NetworkManager");
        menu.nickname = Field(t);
        menu.joinSettings = Make("JoinSettings", t);
        menu.hostSettings = Make("HostSettings", t);
        // Only the join settings start active, so the join tab is the one shown first.
        menu.hostSettings.SetActive(false);
        menu.joinButton = Add<Image>("JoinTab", t).gameObject;
        menu.hostButton = Add<Image>("HostTab", t).gameObject;
        Transform join = menu.joinSettings.transform, host = menu.hostSettings.transform;
        menu.joinGameIP = Field(join);
        menu.joinGamePort = Field(join);
        menu.hostGamePort = Field(host);
        // The host map choice holds a single toggle.
        menu.maps = new[] { Add<Toggle>("Map", host) };
        menu.hostTimeLimit = Field(host);
        menu.hostScoreLimit = Field(host);
        menu.hostStartEndDelay = Field(host);
        menu.hostAutoStartPlayers = Field(host);
        menu.buttonOpen = new Sprite { name = "TabOpen" };
        menu.buttonClosed = new Sprite { name = "TabClosed" };
        return menu;
    }

    /// <summary>
    /// The bullet template is built first so the weapon can point at it. The blood hit comes from
    /// the static `blood` field, which must already be set; `Game` does this before its first
    /// `Weapon` call.
    /// </summary>
    static GameObject Weapon(string name, GameObject hit, float fireDelay, System.Action<Bullet> kind = null) {
        GameObject o = Make("Bullet");
        o.tag = "Bullet";
        o.layer = 9;
        o.AddComponent<Rigidbody>();
        o.AddComponent<SphereCollider>().radius = 0.1f;
        Bullet b = o.AddComponent<Bullet>();
        b.bulletHitGeneric = hit;
        b.bulletHitBlood = blood;
        // A null `kind` (pistol, rifle) leaves every bullet flag at its default, so the bullet is
        // plain.
        kind?.Invoke(b);
        Weapon w = Make(name).AddComponent<Weapon>();
        w.bullet = Engine.Prefab(o);
        w.fireDelay = fireDelay;
        return Engine.Prefab(w.gameObject);
    }

    /// <summary>
    /// Adds a radius-1 trigger sphere, which reports overlaps instead of blocking. It is used by
    /// fire and the item spawner.
    /// </summary>
    static void Trigger(GameObject o) {
        SphereCollider c = o.AddComponent<SphereCollider>();
        c.isTrigger = true;
        c.radius = 1;
    }

    public static HUDManager Game() {
        // These names match the layers given to players (8) and bullets (9).
        LayerMask.names[8] = "Player";
        LayerMask.names[9] = "Bullet";
        blood = Make("BloodHit");
        Make("Splash", blood.transform);
        Add<Projector>("Decal", blood.transform);
        // The blood template must exist before the `Weapon` calls below, because they copy it into
        // each bullet.
        Engine.Prefab(blood);
        bulletHit = Engine.Prefab(Make("BulletHit"));
        explosion = Make("Explosion");
        explosion.AddComponent<AudioSource>();
        explosion.AddComponent<Explosion>().explosionSFX = new[] { new AudioClip { name = "Boom" } };
        Engine.Prefab(explosion);
        fire = Make("Fire");
        fire.AddComponent<ParticleSystem>();
        Trigger(fire);
        fire.AddComponent<Fire>();
        Engine.Prefab(fire);
        pistol = Weapon("Pistol", bulletHit, 0.5f);
        rifle = Weapon("Rifle", bulletHit, 0.1f);
        missileLauncher = Weapon("MissileLauncher", explosion, 1, b => b.isMissile = true);
        flamer = Weapon("Flamer", fire, 0.1f, b => b.isFlamer = true);
        grenadeLauncher = Weapon("GrenadeLauncher", explosion, 1, b => b.isGrenade = true);

        Add<GameController>("GameController").gameObject.tag = "GameController";

        HUDManager hud = Add<HUDManager>("HUD");
        hud.scoreboard = Make("Scoreboard", hud.transform);
        hud.players = new GameObject[4];
        // Each of the four rows gets five children: indices 0 to 3 are "Background" and index 4 is
        // "Stats". The second loop relies on that order when it calls `GetChild(4)`.
        for (int i = 0; i < 4; i++) {
            hud.players[i] = Make("PlayerRow", hud.scoreboard.transform);
            Transform row = hud.players[i].transform;
            for (int c = 0; c < 5; c++) {
                Make(c < 4 ? "Background" : "Stats", row);
            }
            for (int c = 0; c < 4; c++) {
                Add<Text>("Stat", row.GetChild(4));
            }
        }
        hud.roundStartEnd = Make("RoundStartEnd", hud.transform);
        Make("Panel", hud.roundStartEnd.transform);
        Add<Text>("Message", hud.roundStartEnd.transform);
        Add<Button>("StartEndRound", hud.roundStartEnd.transform);
        hud.escMenu = Make("EscMenu", hud.transform);
        Add<Button>("Disconnect", hud.escMenu.transform);
        Add<Button>("EndRound", hud.escMenu.transform);
        // The escape menu starts hidden.
        hud.escMenu.SetActive(false);
        // The player status panel sits at the scene root, not under the HUD.
        Transform status = Make("PlayerStatus").transform;
        Make("Icon", status);
        Make("Name", status);
        Add<Text>("HP", status);

        CameraFollow camera = Add<CameraFollow>("Camera");
        camera.gameObject.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 20, 0);
        // There are two spawn points, at x = -5 and x = 5 on z = 0, both found by the "Respawn"
        // tag.
        Make("SpawnPoint", null, -5, 0).tag = "Respawn";
        Make("SpawnPoint", null, 5, 0).tag = "Respawn";
        Make("Wall", null, 6, 8).AddComponent<SphereCollider>().radius = 1;

        // The spawner sits at (0, 0, 5). Its item list reads `rifle`, so `rifle` has to be built
        // earlier in this method.
        ItemSpawner spawner = Make("ItemSpawner", null, 0, 5).AddComponent<ItemSpawner>();
        spawner.gameObject.AddComponent<NetworkIdentity>();
        Trigger(spawner.gameObject);
        Make("Glow", spawner.transform);
        spawner.itemSlot = Make("ItemSlot", spawner.transform).transform;
        spawner.spawnableItems = new[] { rifle };
        return hud;
    }

    /// <summary>
    /// Reads the static `pistol`, so `Game` must have run first. `local` marks the player as this
    /// client's own.
    /// </summary>
    public static GameObject Player(bool local, float x, float z) {
        GameObject p = Make("Player", null, x, z);
        p.tag = "Player";
        p.layer = 8;
        p.AddComponent<NetworkIdentity>().isLocalPlayer = local;
        p.AddComponent<SphereCollider>();
        p.AddComponent<Health>().canRespawn = true;
        p.AddComponent<Movement>().nametag = Add<Text>("Nametag", p.transform);
        p.AddComponent<Shooting>().pistol = pistol;
        p.AddComponent<AudioSource>();
        p.AddComponent<AnimationEventHandler>().footsteps = new[] { new AudioClip { name = "Step1" }, new AudioClip { name = "Step2" } };
        return p;
    }
}
