/*
 * Builds each scene in code and registers the builders with Engine under the scene names that the
 * scripts load. A scene method creates objects, sets the fields that need particular objects, text
 * or numbers, and then calls Fill, which gives every public field still null a placeholder named
 * after it. Because Fill only touches null fields, any field set by hand must be set before Fill
 * runs. Anything Fill creates, such as menus, panels and the hitmarkers, can only be read after
 * Fill. Prefabs are built with Engine.MakeAsset and either handed to the single-player gun's
 * fields or put in PhotonNetwork.PrefabCache under the names that the networked scripts
 * instantiate.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: each scene and prefab built in code as the scene files would hold them, with
/// every field the scripts read wired. Missing art is a blank placeholder named after its field.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // These names must match the strings passed to SceneManager.LoadScene: OpenScene loads
        // "Game", LobbyHandler loads "Multiplayer", and Host starts on "Main Menu".
        Engine.Register("Main Menu", MainMenu);
        Engine.Register("Settings", Settings);
        Engine.Register("Game", Game);
        Engine.Register("Lobby", Lobby);
        Engine.Register("Multiplayer", Multiplayer);
    }

    static void MainMenu()
    {
        Make<OpenScene>("OpenScene");
        TranslatorMainMenu translator = Make<TranslatorMainMenu>("TranslatorMainMenu");
        translator.mountLMG = Label("mountLMG", "Mount LMG!");
        translator.vr = Label("vr", "VR LMG");
        translator.mp = Label("mp", "Multiplayer");
        Make<ButtonActions>("ButtonActions");
    }

    static void Settings()
    {
        GameplaySettings gameplay = Make<GameplaySettings>("GameplaySettings");
        gameplay.enableVibration = Make<Toggle>("enableVibration");
        // Each toggle change calls ChangeVibration. The settings script therefore reacts to the
        // UI, and the host's "set enableVibration on" goes through the same path.
        gameplay.enableVibration.onValueChanged.AddListener(gameplay.ChangeVibration);
        gameplay.language = Label("language", "English");
        UserAudioPrefs audio = Make<UserAudioPrefs>("UserAudioPrefs");
        audio.musicVolume = Make<Slider>("musicVolume");
        // Each slider passes its channel name ("music" or "shots") to ChangeVolume, so one method
        // serves both sliders.
        audio.musicVolume.onValueChanged.AddListener(() => audio.ChangeVolume("music"));
        audio.shotsVolume = Make<Slider>("shotsVolume");
        audio.shotsVolume.onValueChanged.AddListener(() => audio.ChangeVolume("shots"));
        // This runs after both sliders are wired, so Fill gives placeholders only to the fields of
        // UserAudioPrefs that are still empty.
        Fill(audio);
        Make<TranslatorSettings>("TranslatorSettings");
        Make<ButtonActions>("ButtonActions");
    }

    static void Game()
    {
        Camera camera = Make<Camera>("Main Camera");
        camera.transform.position = new Vector3(0, 1, 0);
        Fill(camera.gameObject.AddComponent<followcursor>());
        // The gun is a child of the camera and starts at the camera's position (0, 1, 0), because
        // Place adds no forward offset here.
        GunScript gun = Make<GunScript>("gun", camera.transform);
        gun.mainCamera = camera.gameObject;
        // The barrel and the emitter sit half a unit along the gun's forward direction from the
        // gun's position.
        gun.barrel = Place("barrel", gun.transform, 0.5f).transform;
        gun.bulletEmitter = Place("bulletEmitter", gun.transform, 0.5f);
        gun.bullet = Bullet();
        // The ordinary enemy is untagged with health 2. The shielded character is tagged "blitz"
        // with health 4.
        gun.enemyPrefab = Character("enemy", "Untagged", 2);
        gun.blitzShield = Character("blitzShield", "blitz", 4);
        gun.smoke = Engine.MakeAsset(new GameObject("smoke"));
        gun.muzzle = Muzzle();
        gun.nukeBomb = Engine.MakeAsset(new GameObject("nukeBomb"));
        gun.fire = Make<Button>("FireButton");
        gun.fire.gameObject.AddComponent<FireButton>();
        gun.nukeBtn = Make<Button>("nukeBtn").gameObject;
        gun.ddBtn = Make<Button>("ddBtn").gameObject;
        gun.maxEnemies = 10; gun.bulletForce = 2000; gun.range = 100; gun.delay = 0.1f; gun.enemySpeed = 100; gun.speedOfEnemy = 100; gun.Timer = 1;
        // The menus are made at the scene root because no parent is passed. Gun also runs Fill on
        // the gun.
        Gun(gun, null);
        // The next four lines need killfeedPanel, earnedMoney and deathMenu, which exist only once
        // Gun has filled them, so they must stay after that call.
        gun.killfeedPanel.AddComponent<Animation>();
        gun.nukeBtn.AddComponent<Animation>();
        gun.ddBtn.AddComponent<Animation>();
        gun.earnedMoney.transform.parent = gun.deathMenu.transform;
        GameObject ui = Place("pauseUI", null, 0);
        ui.tag = "UI";
        // The "UI" tag and the collider give pause UI a body that can be hit in the world, 4 units
        // up and 3 ahead.
        ui.transform.position = new Vector3(0, 4, 3);
        ui.AddComponent<Collider>();
        string[] vrButtons = { "Resume", "mainmenu", "restart" };
        // This lays the three VR buttons along x. For i = 0, 1 and 2, x = -1.5, 0 and 1.5, all at
        // height 2.5 and depth 3.
        for (int i = 0; i < 3; i++)
        {
            // The buttons are children of the pause menu, which is inactive, so they become active
            // only when that menu does.
            GameObject button = Place(vrButtons[i], gun.pauseMenu.transform, 0);
            button.transform.position = new Vector3(i * 1.5f - 1.5f, 2.5f, 3);
            button.AddComponent<Collider>();
        }
        DayAndNightHandler sun = Make<DayAndNightHandler>("Sun");
        sun.transform.position = new Vector3(0, 50, 0);
        Make<ButtonActions>("ButtonActions");
    }

    static void Lobby()
    {
        LobbyHandler lobby = Make<LobbyHandler>("LobbyHandler");
        lobby.nickname = Make<InputField>("nickname");
        lobby.roomName = Make<InputField>("roomName");
        Make<ButtonActions>("ButtonActions");
    }

    static void Multiplayer()
    {
        // These keys must match the names the networked scripts use: "Player" is set in
        // playerPrefabName below, and the other five are the gun's *PrefabName values in
        // PlayerRig.
        PhotonNetwork.PrefabCache["Player"] = PlayerRig();
        PhotonNetwork.PrefabCache["enemy"] = Character("enemy", "Untagged", 2);
        PhotonNetwork.PrefabCache["blitz"] = Character("blitz", "blitz", 4);
        PhotonNetwork.PrefabCache["bullet"] = Bullet();
        PhotonNetwork.PrefabCache["smoke"] = Engine.MakeAsset(new GameObject("smoke"));
        PhotonNetwork.PrefabCache["muzzle"] = Muzzle();

        RoomHandler room = Make<RoomHandler>("RoomHandler");
        room.playerPrefabName = "Player";
        // The arrays have four entries, one per room slot. They are made and filled here, so Fill,
        // which keeps an existing array's length, finds no empty entries in them.
        room.playerSlots = new Button[4];
        room.playerButtonsText = new Text[4];
        room.otherPlayersPanel = new Text[4];
        Transform screen = Place("roomOpeningScreen", null, 0).transform;
        room.roomOpeningScreen = screen.gameObject;
        for (int i = 0; i < 4; i++)
        {
            // Slots are named "Slot 1" to "Slot 4" under the opening screen. Each has an Image and
            // a text child that reads "Slot #1" and so on.
            room.playerSlots[i] = Make<Button>("Slot " + (i + 1), screen);
            room.playerSlots[i].gameObject.AddComponent<Image>();
            room.playerButtonsText[i] = Label("slotText" + (i + 1), "Slot #" + (i + 1), room.playerSlots[i].transform);
        }
        room.hud1 = Inactive("HUD");
        room.hud2 = Inactive("HUD controls");
        // The labels for the other players start empty under the inactive HUD.
        for (int i = 0; i < 4; i++) room.otherPlayersPanel[i] = Label("otherPlayer" + (i + 1), string.Empty, room.hud1.transform);
        room.optionsMenu = Inactive("optionsMenu");
        room.optionsMenuTitle = Label("optionsMenuTitle", string.Empty, room.optionsMenu.transform);
        room.startButton = Make<Button>("startButton", screen);
        room.restartButton = Make<Button>("restartButton");
        // The label is not stored in any field. It is only a child of the restart button.
        Label("restartText", "Restart", room.restartButton.transform);
        // This runs after every field set above, so placeholders fill only the fields of
        // RoomHandler that are still missing.
        Fill(room);

        HudManager hud = Make<HudManager>("HudManager");
        hud.deathMenu = Inactive("deathMenu");
        hud.pauseMenu = Inactive("pauseMenu");
        hud.globalDeathPanel = Inactive("globalDeathPanel");
        hud.matchSummary = Label("matchSummary", string.Empty, hud.globalDeathPanel.transform);
        hud.hitmarker = Make<Image>("hitmarker").gameObject;
        hud.deathCamera = Make<Camera>("deathCamera");
        Fill(hud);
        Make<ButtonActions>("ButtonActions");
    }

    /// <summary>The networked player: a camera holding the gun, whose pose NetworkCharacter1 sends.</summary>
    static GameObject PlayerRig()
    {
        Camera camera = Make<Camera>("Player");
        Fill(camera.gameObject.AddComponent<followcursor>());
        // Everything is parented under the camera, so the single asset made from the camera at the
        // end carries the gun, its view and its menus.
        GunScriptMP gun = Make<GunScriptMP>("gun", camera.transform);
        gun.transform.position = new Vector3(0, 1, 0);
        // The PhotonView observes NetworkCharacter1 on the gun object itself. The host's "remote
        // pose" command looks up this observed view by owner.
        gun.gameObject.AddComponent<PhotonView>().observed = gun.gameObject.AddComponent<NetworkCharacter1>();
        gun.mainCamera = camera.gameObject;
        // Bots are aimed at the player's own gun object.
        gun.targetForBots = gun.gameObject;
        gun.barrel = Place("barrel", gun.transform, 0.5f).transform;
        gun.bulletEmitter = Place("bulletEmitter", gun.transform, 0.5f);
        gun.enemyPrefabName = "enemy"; gun.blitzPrefabName = "blitz"; gun.bulletPrefabName = "bullet"; gun.smokePrefabName = "smoke"; gun.muzzlePrefabName = "muzzle";
        gun.maxEnemies = 10; gun.bulletForce = 2000; gun.range = 100; gun.delay = 0.1f; gun.enemySpeed = 100; gun.speedOfEnemy = 100; gun.Timer = 1;
        gun.deathCamera = Make<Camera>("playerDeathCamera", gun.transform);
        // Passing the gun's transform puts the menus inside the prefab, so each instantiated
        // player brings its own menus.
        Gun(gun, gun.transform);
        return Engine.MakeAsset(camera.gameObject);
    }

    /// <summary>What both guns share: menus closed (in the world, or in the prefab), two death sounds, hitmarkers that pick their materials.</summary>
    static void Gun(Component gun, Transform menus)
    {
        // GetField finds only public fields, so these three names must be public fields of both
        // GunScript and GunScriptMP.
        foreach (string menu in new[] { "deathMenu", "pauseMenu", "vrDeathMenu" })
            gun.GetType().GetField(menu).SetValue(gun, Inactive(menu, menus));
        // Fill must come before the loop below, because it is what creates the hitmarker objects
        // that the loop reads.
        Fill(gun);
        foreach (string side in new[] { "rightHitmarker", "leftHitmarker" })
        {
            // The cast requires both hitmarker fields to be GameObjects.
            GameObject marker = (GameObject)gun.GetType().GetField(side).GetValue(gun);
            // The image starts hidden.
            marker.AddComponent<Image>().enabled = false;
            // Filling the hitmarker script gives it placeholder materials, among its other fields.
            Fill(marker.AddComponent<hitmarker>());
        }
    }

    /// <summary>A spawned character: the body collider, a head collider above it and a health bar.</summary>
    static GameObject Character(string name, string tag, int health)
    {
        GameObject body = new GameObject(name) { tag = tag };
        Enemy enemy = body.AddComponent<Enemy>();
        enemy.health = health;
        enemy.speed = 100;
        enemy.maxEnemies = 10;
        // The character field points at the enemy's own body object.
        enemy.character = body;
        body.AddComponent<Rigidbody>();
        body.AddComponent<Collider>();
        body.AddComponent<Renderer>();
        GameObject head = Place("head", body.transform, 0);
        head.tag = "head";
        // The head is set to the world position (0, 0.9, 0), which replaces the parent's position
        // that Place gave it. It has a sphere radius of 0.3 and the "head" tag.
        head.transform.position = new Vector3(0, 0.9f, 0);
        head.AddComponent<Collider>().radius = 0.3f;
        Fill(enemy);
        return Engine.MakeAsset(body);
    }

    static GameObject Bullet()
    {
        // This is a small physics body with a collider of radius 0.05.
        GameObject bullet = new GameObject("bullet") { layer = 2 };
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<Collider>().radius = 0.05f;
        return Engine.MakeAsset(bullet);
    }

    static GameObject Muzzle()
    {
        GameObject muzzle = new GameObject("muzzle");
        // The muzzle asset is stored inactive.
        muzzle.SetActive(false);
        return Engine.MakeAsset(muzzle);
    }

    /// <summary>
    /// Wires each public field still empty to a placeholder of its kind, named after the field:
    /// an object, a label, a sound, an image, a button, a material; arrays get their own size or two.
    /// </summary>
    static void Fill(Component script)
    {
        // DeclaredOnly leaves out public fields that are inherited from base classes, so those are
        // never filled.
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            // Fields that are not Unity objects, such as numbers, strings and bools, are skipped.
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type)) continue;
            if (!field.FieldType.IsArray)
            {
                // Only a null field gets a placeholder, created as a child of the script's object.
                // Values set by hand are kept.
                if (field.GetValue(script) == null) field.SetValue(script, Placeholder(type, field.Name, script.transform));
                continue;
            }
            // An existing array keeps its length, and a null one becomes a new array of two. For
            // example, a null AudioSource[] field named "clips" gets the children "clips0" and
            // "clips1".
            Array array = (Array)field.GetValue(script) ?? Array.CreateInstance(type, 2);
            for (int i = 0; i < array.Length; i++)
                if (array.GetValue(i) == null) array.SetValue(Placeholder(type, field.Name + i, script.transform), i);
            // Writing the array back is needed when it was newly created.
            field.SetValue(script, array);
        }
    }

    static object Placeholder(Type type, string name, Transform parent)
    {
        // A material gets no object of its own.
        if (type == typeof(Material)) return new Material(name);
        if (type == typeof(GameObject)) return Place(name, parent, 0);
        GameObject holder = Place(name, parent, 0);
        // Any other type becomes a component, added through the generic AddComponent on a new
        // child object.
        return typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(holder, null);
    }

    static T Make<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Place(name, parent, 0).AddComponent<T>();
    }

    static GameObject Place(string name, Transform parent, float forward)
    {
        GameObject placed = new GameObject(name);
        // Without a parent, the object keeps its default position, and the forward offset is not
        // used.
        if (parent != null)
        {
            placed.transform.parent = parent;
            // The world position is the parent's position plus the offset times the parent's
            // forward direction.
            placed.transform.position = parent.position + parent.forward * forward;
        }
        return placed;
    }

    static GameObject Inactive(string name, Transform parent = null)
    {
        GameObject closed = Place(name, parent, 0);
        closed.SetActive(false);
        return closed;
    }

    static Text Label(string name, string text, Transform parent = null)
    {
        Text label = Make<Text>(name, parent);
        label.text = text;
        return label;
    }
}
