/*
 * Builds the level in code and wires every reference between its parts. That covers the player rig
 * with its camera, which carries the player, music and effects; 64 rooms on an 8 by 8 grid, each
 * with four doors and a light; a shadow on a pivot; and a spectre placed far below the grid. Build
 * starts with Engine.Reset, so each call replaces the previous scene. Walk stands in for the
 * first-person controller by moving the rig and running frames.
 */
using UnityEngine;

/// <summary>
/// The level, built in code as the scene would hold it, with every reference that Unity's inspector
/// would set. There is no art: materials and clips are plain named objects.
/// </summary>
public class Scene
{
    /// <summary>
    /// The rig is the root that walks and turns; the camera rides 1 unit above it and follows its
    /// position and yaw.
    /// </summary>
    public Transform rig;
    public PlayerScript player;
    /// <summary>The rooms by grid square: rooms[x * 8 + z].</summary>
    public RoomScript[] rooms = new RoomScript[64];
    public ShadowScript shadow;
    public SpectreScript spectre;

    public static Scene Build()
    {
        // Reset must come first. Every new GameObject registers itself with Engine, and
        // FindGameObjectWithTag returns the first match. Without the reset, an earlier scene's
        // behaviours would keep running and its camera could be found instead of this one.
        Engine.Reset();
        Scene scene = new Scene();
        scene.rig = new GameObject("Player").transform;
        Transform camera = Child(scene.rig, "Main Camera", new Vector3(0, 1, 0));
        // Engine.Frame looks up this tag every frame to decide what is in view. A scene without it
        // would fail on the null lookup.
        camera.gameObject.tag = "MainCamera";
        scene.player = camera.gameObject.AddComponent<PlayerScript>();
        scene.player.step = new AudioClip { name = "step" };
        scene.player.music = camera.gameObject.AddComponent<AudioSource>();
        scene.player.music.clip = new AudioClip { name = "music" };
        scene.player.effect1 = camera.gameObject.AddComponent<NoiseEffect>();
        scene.player.effect2 = camera.gameObject.AddComponent<Fisheye>();

        // These two materials are shared by all 256 doors, and every door starts with canseeit on
        // its renderer.
        Material canseeit = new Material { name = "canseeit" };
        Material dontseeit = new Material { name = "dontseeit" };
        string[] doors = { "Door XNeg", "Door ZPos", "Door XPos", "Door ZNeg" };
        // Each offset is half the 15-unit room spacing, so facing doors of neighbours meet on the
        // shared wall. For example, room 4,4's "Door XPos" sits at x 7.5, and room 5,4's "Door
        // XNeg" sits at 15 - 7.5 = 7.5.
        Vector3[] offsets = { new Vector3(-7.5f, 0, 0), new Vector3(0, 0, 7.5f), new Vector3(7.5f, 0, 0), new Vector3(0, 0, -7.5f) };
        for (int i = 0; i < 64; i++)
        {
            GameObject room = new GameObject("Room");
            room.tag = "Room";
            // i / 8 is the grid x and i % 8 is the grid z, matching rooms[x * 8 + z]. For example,
            // i = 36 is room 4,4 at (0, 0, 0), where the player starts, and i = 0 is room 0,0 at
            // (-60, 0, -60).
            room.transform.position = new Vector3(i / 8 * 15 - 60, 0, i % 8 * 15 - 60);
            scene.rooms[i] = room.AddComponent<RoomScript>();
            scene.rooms[i].play = scene.player;
            for (int d = 0; d < 4; d++)
            {
                GameObject door = Child(room.transform, doors[d], offsets[d]).gameObject;
                // The Renderer lets Engine.Frame send OnWillRenderObject to the door's scripts
                // whenever the door is in view.
                door.AddComponent<Renderer>().material = canseeit;
                door.AddComponent<Collider>();
                DoorScript script = door.AddComponent<DoorScript>();
                script.canseeit = canseeit;
                script.dontseeit = dontseeit;
            }
            GameObject light = Child(room.transform, "Light", new Vector3(0, 2.5f, 0)).gameObject;
            light.AddComponent<Light>();
            light.AddComponent<LightScript>().bulb = new Material { name = "bulb" };
        }

        // The shadow sits 3 units along +z of its own pivot, so turning or moving the pivot swings
        // the shadow around it.
        GameObject shadow = Child(new GameObject("Shadow pivot").transform, "Shadow", new Vector3(0, 0, 3)).gameObject;
        Material invis = new Material { name = "invis" };
        // The same invis material is set on the renderer and given to the script, so the shadow
        // starts hidden.
        shadow.AddComponent<Renderer>().material = invis;
        scene.shadow = shadow.AddComponent<ShadowScript>();
        scene.shadow.play = scene.player;
        scene.shadow.vis = new Material { name = "vis" };
        scene.shadow.invis = invis;
        scene.shadow.b1 = new AudioClip { name = "breath1" };
        scene.shadow.b2 = new AudioClip { name = "breath2" };
        scene.shadow.b3 = new AudioClip { name = "breath3" };
        scene.shadow.b4 = new AudioClip { name = "breath4" };

        Transform spectrePivot = new GameObject("Spectre pivot").transform;
        // At z -500 the spectre is far outside the 15-unit render range from anywhere on the grid,
        // and its collider starts disabled.
        spectrePivot.position = new Vector3(0, -500, -500);
        GameObject spectre = Child(spectrePivot, "Spectre", new Vector3(0, 0, 0)).gameObject;
        // The renderer has no material.
        spectre.AddComponent<Renderer>();
        spectre.AddComponent<Collider>().enabled = false;
        scene.spectre = spectre.AddComponent<SpectreScript>();
        scene.spectre.play = scene.player;
        scene.spectre.seeme = new Material { name = "seeme" };
        scene.spectre.scare = spectre.AddComponent<AudioSource>();
        scene.spectre.scare.clip = new AudioClip { name = "scare" };
        scene.player.spectre = scene.spectre;
        return scene;
    }

    /// <summary>
    /// Frames holding forward, while the rig moves about 0.1 units a frame the way it faces: the
    /// first-person controller's part, with no collisions.
    /// </summary>
    public void Walk(int frames)
    {
        // Vertical stays at 1 for every frame of the walk, then the axes are cleared so later
        // frames read 0.
        Input.axes["Vertical"] = 1;
        for (int i = 0; i < frames; i++)
        {
            // The rig moves before each frame, so the scripts see the new position. For example,
            // "walk 150" covers 15 units, one room's width.
            rig.position += rig.forward * 0.1f;
            Engine.Frame();
        }
        Input.axes.Clear();
    }

    static Transform Child(Transform parent, string name, Vector3 localPosition)
    {
        Transform child = new GameObject(name).transform;
        // The parent is set before localPosition. The parent setter keeps world position, so
        // setting the offset first would make it a world position instead of an offset from the
        // parent.
        child.parent = parent;
        child.localPosition = localPosition;
        return child;
    }
}
