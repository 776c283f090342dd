/*
 * Registers one builder per scene name with Engine. When a scene loads, its builder assembles the
 * GameObjects by hand: named UI children, the player rig with its weapon slots, waypoints, and
 * enemy and effect templates, filling in the fields their scripts read. Node, Ui and Label create
 * parented objects, and MakePrefab turns templates into objects kept out of the live scene and
 * used only for cloning. Every builder ends by setting script to the scene's main behaviour, which
 * Commands calls for click. All five play scenes share one builder.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Builds each scene with just the objects, components and values that its scripts look up or
// that a job needs; art (textures, clips, skins, models) is blank placeholders.
public static class Scenes
{
    // The scene's script, whose public methods the scene's UI buttons call.
    public static MonoBehaviour script;

    /// <summary>
    /// Builders are keyed by name, so a second registration of a name replaces the first; scene1 to
    /// scene5 all map to Play.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("menu", Menu);
        Engine.AddScene("selectmap", SelectMap);
        Engine.AddScene("selectlevel", SelectLevel);
        Engine.AddScene("shop", Shop);
        for (int i = 1; i <= 5; i++) Engine.AddScene("scene" + i, Play);
    }

    static GameObject Node(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // Passing false keeps the new object's local position, rotation and scale as given instead
        // of adjusting them to preserve world placement; a null parent leaves the object a root.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        // Every UI node gets a RectTransform; one built with active false stays switched off,
        // along with everything under it.
        GameObject go = Node(name, parent, typeof(RectTransform));
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        // Each label lives on its own new UI child, and its text defaults to empty.
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Texture2D Texture(string name, int width = 32, int height = 32) => new Texture2D(width, height) { name = name };
    static AudioClip Clip(string name, float length = 0.5f) => new AudioClip(name, length);

    static Animation Clips(GameObject go, params string[] names)
    {
        // The Animation component sits on go itself, which is why weapon slots pass themselves as
        // weaponAnim.
        Animation animation = go.AddComponent<Animation>();
        foreach (string name in names) animation.AddClip(name, 1f);
        return animation;
    }

    static void Menu()
    {
        // Only the root canvas and MenuAction exist here, so click play reaches MenuAction.play.
        script = Ui("Canvas", null).AddComponent<MenuAction>();
    }

    static void SelectMap()
    {
        Transform canvas = Ui("Canvas", null).transform;
        Ui("ButtonBuyCoins", canvas);
        // This is a switched-off Image holding an active Image child; the child stays hidden
        // because its parent is inactive.
        Ui("Image", Ui("Image", canvas, false).transform);
        Transform scroll = Ui("MapScroll", canvas).transform;
        for (int i = 1; i <= 5; i++) Ui("map" + i, scroll);
        Label("TextPrice", Ui("UnLock", canvas).transform);
        Label("Text", Ui("Image", Ui("TextCoins", canvas).transform).transform);
        GameObject toast = Ui("ImageToast", canvas);
        Label("Text", toast.transform);
        // The toast gets its Text child while active and is only then switched off, so it starts
        // hidden with the label already in place.
        toast.SetActive(false);
        Ui("ImageBoxQuestion", canvas, false);
        Ui("Setting", canvas, false);
        script = canvas.gameObject.AddComponent<SelectMapScript>();
    }

    static void SelectLevel()
    {
        Transform canvas = Ui("Canvas", null).transform;
        Ui("Panel", canvas);
        // The level button is built as a root outside the canvas and turned into a prefab, so it
        // is never found or updated itself. Because tap only counts objects named as clones, only
        // copies made from it at runtime can be tapped.
        GameObject button = Ui("ButtonLevel", null);
        button.AddComponent<Button>();
        Label("Text", button.transform);
        Ui("Box", button.transform);
        Ui("Lock", button.transform);
        // MakePrefab marks only the children that exist when it runs, so Text, Box and Lock are
        // added first.
        Engine.MakePrefab(button);
        var select = canvas.gameObject.AddComponent<SelectLevelScript>();
        select.button = button;
        script = select;
    }

    static void Shop()
    {
        Transform canvas = Ui("Canvas", null).transform;
        foreach (string name in new[] { "Coins", "HP", "Bullet", "TextFirstAidKit", "TextShotGun", "TextSniper", "TextRocket", "TextGrenade", "Level" })
            Label(name, canvas);
        // Both toasts start hidden, each with its message already set.
        GameObject toast = Ui("ImageToast", canvas, false);
        Label("Text", toast.transform, "You have not enough coins!");
        GameObject bought = Ui("ImageToast1", canvas, false);
        Label("Text", bought.transform, "You have recieved 100000 coins!");
        Ui("ImageRotateLoading", canvas, false);
        Label("Price", Ui("ButtonEquip", canvas).transform);
        foreach (string name in new[] { "ButtonBuyGrenade", "ShotGunBullet", "SniperBullet", "RocketBullet" }) Ui(name, canvas);
        var shop = canvas.gameObject.AddComponent<ShopActionScript>();
        shop.rotateTexture = Texture("loading");
        // The gun models hang under their own root, Guns, outside the canvas.
        Transform guns = Node("Guns", null).transform;
        string[] names = { "AK47", "M4A1", "ShotGun", "Sniper", "RPG", "Grenade" };
        shop.arrGun = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            shop.arrGun[i] = Node(names[i], guns, typeof(rotate));
            // Only the first entry, AK47, gets a Model child with an idle clip and rotatemodel;
            // the others carry just rotate.
            if (i == 0) Clips(Node("Model", shop.arrGun[i].transform), "idle").gameObject.AddComponent<rotatemodel>();
        }
        script = shop;
    }

    // A play scene ("scene1" to "scene5" share the layout).
    static void Play()
    {
        Transform hud = Ui("CanvasB", null).transform;
        Label("TextLevel", hud);
        Label("TextEnemy", hud);
        Label("Text", Ui("Money", hud).transform);
        Transform hp = Ui("HP", hud).transform;
        Label("Text", hp);
        Ui("ImageHP", hp);
        Label("Text", Ui("HPInc", hud).transform);
        Label("TextToast", hud);
        Label("Text", Ui("Bullet", hud).transform);

        // The win and game-over panels hang, hidden, under a root tagged MenuTag.
        var menu = Node("MenuTag", null);
        menu.tag = "MenuTag";
        Label("RCCoins", Ui("PanelWin", menu.transform, false).transform);
        Label("Text", Ui("PanelGameOver", menu.transform, false).transform, "Game over");

        GameObject ground = Node("Terrain", null, typeof(BoxCollider));
        ground.tag = "Terrain";
        // The 200×1×200 box centred at y -0.5 has its top face at y 0 (-0.5 + 1/2), so the player
        // placed at y 1 starts above the ground.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.GetComponent<BoxCollider>().size = new Vector3(200, 1, 200);
        GameObject wall = Node("Wall", null, typeof(BoxCollider));
        // The wall spans x -5 to 5 and y 0 to 4 at z 20, standing between the origin and the first
        // waypoint at (0, 0, 30).
        wall.transform.position = new Vector3(0, 2, 20);
        wall.GetComponent<BoxCollider>().size = new Vector3(10, 4, 1);

        // Joysticks use the base CNAbstractController and buttons use the CNButton subtype. Each
        // is a named HUD child, which is how press, release and stick find them with
        // GameObject.Find.
        var controls = new System.Collections.Generic.Dictionary<string, CNAbstractController>();
        foreach (string name in new[] { "MoveJoystick", "LookJoystick" })
            controls[name] = Ui(name, hud).AddComponent<CNAbstractController>();
        foreach (string name in new[] { "JumpButton", "FireButton", "ReloadButton", "ZoomButton", "ChangeButton" })
            controls[name] = Ui(name, hud).AddComponent<CNButton>();

        GameObject player = Node("Player", null, typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource));
        player.tag = "Player";
        player.transform.position = new Vector3(0, 1, 0);
        GameObject camera = Node("MainCamera", player.transform, typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0.8f, 0);
        var look = camera.AddComponent<CNMouseLook>();
        look.RotateJoystick = controls["LookJoystick"];
        look.minimumX = -360;
        look.maximumX = 360;
        // The weapons hang under the camera, so they move with it; their Walk and IdleBreath clips
        // sit on this node.
        GameObject weapons = Node("Weapons", camera.transform);
        Clips(weapons, "Walk", "IdleBreath");

        var controller = player.AddComponent<CNController>();
        controller.MovementJoystick = controls["MoveJoystick"];
        controller.JumpButton = controls["JumpButton"];
        controller.playerWeapons = weapons;
        controller.concrete = new[] { Clip("step1"), Clip("step2") };
        var damage = player.AddComponent<PlayerDamageNew>();
        damage.painSound = Clip("pain");
        damage.die = Clip("die");
        // The dead replacement is an inactive scene root, not a prefab.
        damage.deadReplacement = Node("PlayerDead", null).transform;
        damage.deadReplacement.gameObject.SetActive(false);
        damage.bloodParticle = Effect("BloodParticle", 1f);
        var radar = player.AddComponent<Radar>();
        radar.radarBackground = Texture("radarBackground");
        radar.compassBackground = Texture("compassBackground");
        radar.blip = Texture("blip");
        radar.blipChasing = Texture("blipChasing");
        radar.centerObject = camera.transform;
        radar.radarLocation = Radar.RadarLocationValues.TopLeft;

        var manager = weapons.AddComponent<WeaponManager>();
        manager.ChangeButton = controls["ChangeButton"];
        // Slots are indexed in this order, from the knife at 0 to the grenade at 7. ShotGun alone
        // uses Ammo.Bullets; the other Gun slots use magazines.
        manager.weaponArr = new[]
        {
            Knife(weapons.transform, controls),
            Gun("Pistol", weapons.transform, controls, WeaponPistolAndScar.fireMode.semi, WeaponPistolAndScar.Ammo.Magazines, 40, 12),
            Ak47(weapons.transform, controls),
            Gun("M4A1", weapons.transform, controls, WeaponPistolAndScar.fireMode.auto, WeaponPistolAndScar.Ammo.Magazines, 55, 30),
            Gun("ShotGun", weapons.transform, controls, WeaponPistolAndScar.fireMode.semi, WeaponPistolAndScar.Ammo.Bullets, 150, 8),
            Gun("Sniper", weapons.transform, controls, WeaponPistolAndScar.fireMode.semi, WeaponPistolAndScar.Ammo.Magazines, 300, 5),
            Gun("RPG", weapons.transform, controls, WeaponPistolAndScar.fireMode.semi, WeaponPistolAndScar.Ammo.Magazines, 500, 1),
            Grenade(weapons.transform, controls, manager),
        };
        // None of the eight slots is active when the build ends.
        foreach (GameObject slot in manager.weaponArr) slot.SetActive(false);

        GameObject waypoints = Node("WaypointPathfinder", null);
        waypoints.tag = "WPPathfinder";
        for (int i = 0; i < 8; i++)
        {
            // Eight waypoints lie on a circle of radius 30 at 45° steps: i 0 gives (0, 0, 30) and
            // i 2 gives (30, 0, 0).
            float angle = i * Mathf.Deg2Rad * 45;
            Node("Waypoint" + (i + 1), waypoints.transform).transform.position = new Vector3(Mathf.Sin(angle) * 30, 0, Mathf.Cos(angle) * 30);
        }

        var spawner = Node("Spawner", null).AddComponent<SpawEnemy>();
        // The AIMonster branch of Enemy ignores speed and damage, which is why Beast passes zeros.
        spawner.objectGen1 = Enemy("Beast", 150, typeof(AIMonster), 0, 0);
        spawner.objectGen2 = Enemy("NormalZombie", 100, typeof(AIZombieInteligent), 3f, 50);
        spawner.objectGen3 = Enemy("FastZombie", 80, typeof(AIZombieInteligent), 6f, 40);
        spawner.objectGen4 = Enemy("AxeZombie", 200, typeof(AIZombieInteligent), 3.5f, 120);
        spawner.objectGen5 = Enemy("Robot", 300, typeof(AITeroist), 3f, 30);
        spawner.objectGen6 = Enemy("GunmanM1", 120, typeof(AITeroist), 4f, 20);
        spawner.objectGen7 = Enemy("GunmanM2", 150, typeof(AITeroist), 4f, 40);

        // In play scenes, click calls public methods of CNController.
        script = controller;
    }

    // An effect prefab that removes itself.
    static GameObject Effect(string name, float lifetime)
    {
        GameObject effect = Engine.MakePrefab(Node(name, null));
        // Copies inherit DestroyAfter with this lifetime. MakePrefab can run first here because
        // the node has no children it could miss.
        effect.AddComponent<DestroyAfter>().destroyAfter = lifetime;
        return effect;
    }

    static GameObject Slot(string name, Transform parent, params string[] clips)
    {
        GameObject slot = Node(name, parent, typeof(AudioSource));
        // Every weapon slot sits at the same offset under Weapons, and the AK47 reads this offset
        // back as its hip position.
        slot.transform.localPosition = new Vector3(0.3f, -0.3f, 0.5f);
        Clips(slot, clips);
        return slot;
    }

    static GameObject Knife(Transform parent, System.Collections.Generic.Dictionary<string, CNAbstractController> controls)
    {
        GameObject slot = Slot("Knife", parent, "stabmiss", "stab", "midsplash", "idle", "draw");
        var knife = slot.AddComponent<Knife>();
        knife.FireButton = controls["FireButton"];
        // weaponAnim points at the slot itself, where Clips put the Animation.
        knife.weaponAnim = slot;
        knife.meleeHitUntagged = Effect("MeleeHit", 2f);
        knife.meleeHitEnemy = Effect("MeleeBlood", 2f);
        knife.soundAxeSlash = Clip("slash");
        knife.crosshair = Texture("crosshair");
        // -1 sets every bit, so the mask includes all layers.
        knife.layerMask = -1;
        return slot;
    }

    /// <summary>
    /// Shared setup for Pistol, M4A1, ShotGun, Sniper and RPG; only the mode, ammo, damage and
    /// magazine size differ.
    /// </summary>
    static GameObject Gun(string name, Transform parent, System.Collections.Generic.Dictionary<string, CNAbstractController> controls,
        WeaponPistolAndScar.fireMode mode, WeaponPistolAndScar.Ammo ammo, int damage, int perMag)
    {
        GameObject slot = Slot(name, parent, "Draw", "Fire", "Reload");
        var gun = slot.AddComponent<WeaponPistolAndScar>();
        gun.FireButton = controls["FireButton"];
        gun.ReloadButton = controls["ReloadButton"];
        gun.currentMode = mode;
        gun.ammoMode = ammo;
        gun.damage = damage;
        gun.bulletsPerMag = perMag;
        gun.weaponAnim = slot;
        // This chained assignment lets one Impact prefab serve all five surface fields.
        gun.Concrete = gun.Wood = gun.Metal = gun.Dirt = gun.untagged = Effect("Impact", 5f);
        gun.Blood = Effect("Blood", 2f);
        gun.soundDraw = Clip("draw");
        gun.soundEmpty = Clip("empty");
        gun.soundFire = Clip("fire");
        gun.soundReload = Clip("reload");
        gun.layerMask = -1;
        // One MuzzleFlash child supplies both the Renderer and the Light.
        GameObject muzzle = Node("MuzzleFlash", slot.transform, typeof(Renderer), typeof(Light));
        gun.muzzleFlash = muzzle.GetComponent<Renderer>();
        gun.muzzleLight = muzzle.GetComponent<Light>();
        return slot;
    }

    static GameObject Ak47(Transform parent, System.Collections.Generic.Dictionary<string, CNAbstractController> controls)
    {
        GameObject slot = Slot("AK47", parent, "Draw", "Fire", "Reload");
        var gun = slot.AddComponent<Ak47>();
        gun.FireButton = controls["FireButton"];
        gun.ReloadButton = controls["ReloadButton"];
        gun.ZoomButton = controls["ZoomButton"];
        // global:: selects the Ak47 type; a bare Ak47 inside Scenes would name this method
        // instead.
        gun.currentMode = global::Ak47.fireMode.auto;
        gun.damage = 50;
        gun.bulletsPerMag = 30;
        gun.weaponAnim = slot;
        gun.untagged = Effect("Impact", 5f);
        gun.Blood = Effect("Blood", 2f);
        gun.soundDraw = Clip("draw");
        gun.soundEmpty = Clip("empty");
        gun.soundFire = Clip("fire");
        gun.soundReload = Clip("reload");
        gun.layerMask = -1;
        // Copies the offset that Slot just set, so this line must follow Slot.
        gun.hipPosition = slot.transform.localPosition;
        gun.aimPosition = new Vector3(0, -0.2f, 0.4f);
        gun.mySkin = new GUISkin { name = "skin", customStyles = new[] { new GUIStyle() } };
        gun.crosshairFirstModeHorizontal = Texture("crosshairHorizontal", 16, 4);
        gun.crosshairFirstModeVertical = Texture("crosshairVertical", 4, 16);
        gun.crosshairSecondMode = Texture("crosshairLauncher");
        GameObject muzzle = Node("MuzzleFlash", slot.transform, typeof(Renderer), typeof(Light));
        gun.muzzleFlash = muzzle.GetComponent<Renderer>();
        gun.muzzleLight = muzzle.GetComponent<Light>();
        return slot;
    }

    static GameObject Grenade(Transform parent, System.Collections.Generic.Dictionary<string, CNAbstractController> controls, WeaponManager manager)
    {
        GameObject slot = Slot("Grenade", parent, "Throw", "Idle", "Draw");
        Node("posThrow", slot.transform).transform.localPosition = new Vector3(0, 0.2f, 0.6f);
        var thrower = slot.AddComponent<Grenade>();
        thrower.FireButton = controls["FireButton"];
        thrower.weaponAnim = slot;
        thrower.soundAxeSlash = Clip("throw");
        thrower.layerMask = -1;
        thrower.scriptWpManager = manager;

        GameObject explosion = Node("Explosion", null);
        explosion.AddComponent<DetachChildrenAndDestroy>();
        foreach (string part in new[] { "Smoke", "Flash" }) Node(part, explosion.transform).AddComponent<DestroyAfter>().destroyAfter = 3f;
        // The explosion is marked only after Smoke and Flash exist, so its whole tree stays out of
        // the scene.
        Engine.MakePrefab(explosion);
        GameObject grenade = Engine.MakePrefab(Node("GrenadeThrown", null, typeof(Rigidbody), typeof(CapsuleCollider)));
        grenade.GetComponent<CapsuleCollider>().height = 0.3f;
        grenade.GetComponent<CapsuleCollider>().radius = 0.1f;
        var delay = grenade.AddComponent<DelayExpolde>();
        delay.explosion = explosion;
        delay.time = 3f;
        thrower.grenade = grenade;
        return slot;
    }

    // An enemy prefab, tagged "Enemy", with its dead body.
    static GameObject Enemy(string name, float hitPoints, Type ai, float speed, int damage)
    {
        GameObject dead = Node(name + "Dead", null);
        Node("Model", dead.transform);
        // The dead-body template is marked before FadeOutDeadBody is added, which works because
        // MakePrefab marks objects, not components.
        Engine.MakePrefab(dead);
        var fade = dead.AddComponent<FadeOutDeadBody>();
        // target points at the body's own root.
        fade.target = dead;

        GameObject enemy = Node(name, null, typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource));
        enemy.tag = "Enemy";
        GameObject model = Node("Model", enemy.transform);
        var health = enemy.AddComponent<CharacterDamage>();
        health.hitPoints = hitPoints;
        health.mesh = enemy.transform;
        health.deadReplacement = dead.transform;
        health.dieSound = Clip("die");
        // Beast keeps its clips on the root, while the other two branches animate the Model child;
        // any type other than the first two gets the gunman setup.
        if (ai == typeof(AIMonster))
        {
            Clips(enemy, "idle", "attack", "run");
            var beast = enemy.AddComponent<AIMonster>();
            beast.layerMask = -1;
            beast.dontComeCloserRange = 1.5f;
            beast.shootRange = 2.4f;
        }
        else if (ai == typeof(AIZombieInteligent))
        {
            Clips(model, "idle_2", "Attack_1", "Run_1");
            var zombie = enemy.AddComponent<AIZombieInteligent>();
            zombie.layerMask = -1;
            zombie.anim = model;
            zombie.speed = speed;
            zombie.damage = damage;
            zombie.dontComeCloserRange = 1.5f;
            zombie.shootRange = 2.4f;
        }
        else
        {
            Clips(model, "idle", "shoot", "run", "jump");
            var gunman = enemy.AddComponent<AITeroist>();
            gunman.layerMask = -1;
            gunman.anim = model;
            gunman.speed = speed;
            gunman.fireSound = Clip("shot");
            var gun = Node("Gun", model.transform).AddComponent<EnemyGun>();
            gun.transform.localPosition = new Vector3(0.2f, 0.4f, 0.3f);
            // For gunmen, the damage goes to the EnemyGun, not the AI.
            gun.damage = damage;
            gun.layerMask = -1;
        }
        // The enemy is marked last, once Model and any Gun child exist, so none of its parts enter
        // the scene.
        return Engine.MakePrefab(enemy);
    }
}
