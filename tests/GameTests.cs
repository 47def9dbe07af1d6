/*
 * xUnit tests that build a fresh scene for each case and drive Engine.Frame directly. They then
 * check the state the game leaves: door flags, mapped and final rooms, sounds in Engine.played,
 * GUI labels, effect settings, and where the rig, shadow and spectre are. Room, Exits and
 * CheckPath read the grid and its door pairs, and CheckPath is the shared check that the open
 * doors form one path. Tests that depend on the maze set Random.seed after Build and before the
 * first frame.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The scene and the engine's state are shared statics, as in Unity: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs of the game, through the start's scene and the stand-in's frame loop. The player starts in
/// room 4,4 at the origin facing +z; the room at grid x,z is rooms[x * 8 + z].
/// </summary>
public class GameTests
{
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    static RoomScript Room(Scene scene, int x, int z)
    {
        // Off the grid this gives null, so Exits yields a null neighbour at an edge instead of
        // reading outside the array. For example, Room(scene, -1, 4) returns null.
        return x < 0 || x > 7 || z < 0 || z > 7 ? null : scene.rooms[x * 8 + z];
    }

    /// <summary>The room's four doors, each with the room it leads to and that room's door back.</summary>
    static IEnumerable<(DoorScript door, RoomScript next, DoorScript back)> Exits(Scene scene, RoomScript room)
    {
        RoomScript left = Room(scene, room.roomx - 1, room.roomz), forward = Room(scene, room.roomx, room.roomz + 1);
        RoomScript right = Room(scene, room.roomx + 1, room.roomz), back = Room(scene, room.roomx, room.roomz - 1);
        // door1 leads to x - 1, door2 to z + 1, door3 to x + 1 and door4 to z - 1, each paired
        // with the opposite door of that neighbour, as in Program.Map.
        yield return (room.door1, left, left?.door3);
        yield return (room.door2, forward, forward?.door4);
        yield return (room.door3, right, right?.door1);
        yield return (room.door4, back, back?.door2);
    }

    /// <summary>
    /// Follows the open doors from a room and checks that they make one path of paired doors, that the
    /// rooms on it, and only they, are mapped, and that the last one alone is final.
    /// </summary>
    static List<RoomScript> CheckPath(Scene scene, RoomScript from)
    {
        var path = new List<RoomScript> { from };
        while (true)
        {
            // Taking the first door told to open that leads off the path keeps the walk from
            // stepping back into the previous room. A door told to open at the grid's edge has a
            // null next and fails the assertion below.
            var exit = Exits(scene, path.Last()).FirstOrDefault(e => e.door.shouldopen && !path.Contains(e.next));
            if (exit.door == null) break;
            Assert.NotNull(exit.next);
            Assert.True(exit.back.shouldopen);
            path.Add(exit.next);
        }
        // Each passage on a path counts twice, once from each side, so a path of n rooms has 2 *
        // (n - 1) doors told to open in the whole grid. A path of 4 rooms needs exactly 6, and any
        // branch or one-sided door breaks the equality.
        Assert.Equal(2 * (path.Count - 1), scene.rooms.Sum(r => Exits(scene, r).Count(e => e.door.shouldopen)));
        // Sorting by x * 8 + z puts the path in scene.rooms order, so the sequences match only if
        // the mapped rooms are exactly the path's rooms.
        Assert.Equal(path.OrderBy(r => r.roomx * 8 + r.roomz), scene.rooms.Where(r => r.mapped));
        Assert.Equal(new[] { path.Last() }, scene.rooms.Where(r => r.final));
        return path;
    }

    [Fact]
    public void WakingUp()
    {
        Scene scene = Scene.Build();
        Engine.Frame();
        // Every room has its own grid square and its doors; a room missing from PlayerScript's list
        // would have thrown in the first frame's MapGen.
        Assert.Equal(64, scene.rooms.Select(r => (r.roomx, r.roomz)).Distinct().Count(r => r.roomx is >= 0 and < 8 && r.roomz is >= 0 and < 8));
        string[] names = { "Door XNeg", "Door ZPos", "Door XPos", "Door ZNeg" };
        // This checks that door1 to door4 are the children named XNeg, ZPos, XPos and ZNeg, in
        // that order.
        Assert.All(scene.rooms, r => Assert.Equal(names.Select(n => r.transform.Find(n).GetComponent<DoorScript>()), new[] { r.door1, r.door2, r.door3, r.door4 }));
        Assert.All(scene.rooms, r => Assert.Equal(new Color(1, 1, 1, 1), r.transform.Find("Light").GetComponent<LightScript>().bulb.color));
        Assert.Contains("Where am I?", Engine.labels);
        // Engine.Frame clears the labels before OnGUI, so they show only the last frame's labels.
        // The text is still there after 1 + 118 frames and gone in frame 120.
        Frames(118);
        Assert.Contains("Where am I?", Engine.labels);
        Engine.Frame();
        Assert.Empty(Engine.labels);
        // The cursor lock is cleared by hand to show that the next frame sets it again.
        Screen.lockCursor = false;
        Engine.Frame();
        Assert.True(Screen.lockCursor);
    }

    [Fact]
    public void TheMaze()
    {
        Scene scene = Scene.Build();
        // The seed is set after Build but before the first frame, which builds the maze, so the
        // path is the same on every run. With seed 3 the path goes from 4,4 to 4,3.
        UnityEngine.Random.seed = 3;
        Engine.Frame();
        List<RoomScript> path = CheckPath(scene, Room(scene, 4, 4));
        Assert.Same(Room(scene, 4, 3), path[1]);
        // Leaving the room, then reaching the final room, rebuilds the path from there.
        scene.rig.position = new Vector3(7.5f, 0, 7.5f);
        Engine.Frame();
        RoomScript final = path.Last();
        // The rig moves to the final room's centre on the ground; the camera stays 1 unit above.
        scene.rig.position = new Vector3(final.transform.position.x, 0, final.transform.position.z);
        Engine.Frame();
        Assert.True(CheckPath(scene, final).Count > 1);
    }

    [Fact]
    public void DoorsSwitchOnlyOutOfView()
    {
        Scene scene = Scene.Build();
        Engine.Frame();
        // door2 of room 4,4 sits at (0, 0, 7.5), straight ahead of the camera and 7.5 units away,
        // so it is in view until the rig turns 180 degrees.
        DoorScript door = Room(scene, 4, 4).door2;
        foreach (bool open in new[] { true, false })
        {
            // Told to switch while in view, it waits; once out of view, it switches.
            door.shouldopen = open;
            Frames(5);
            Assert.Equal(!open, door.dooropen);
            scene.rig.Rotate(new Vector3(0, 180, 0));
            Frames(2);
            Assert.Equal(open, door.dooropen);
            // An open door carries dontseeit and has its collider off; a shut door carries
            // canseeit and has its collider on.
            Assert.Equal(open ? "dontseeit" : "canseeit", door.renderer.material.name);
            Assert.Equal(!open, door.collider.enabled);
            // Turning back before the next pass puts the door in view again, so the wait is tested
            // in both directions.
            scene.rig.Rotate(new Vector3(0, 180, 0));
            Engine.Frame();
        }
    }

    [Fact]
    public void HorrorAndAtmosphere()
    {
        Scene scene = Scene.Build();
        Engine.Frame();
        Input.axes["Vertical"] = 1;
        // A step sounds after 15 frames of holding Vertical, and the next one 30 frames later.
        // After a one-frame release, Horizontal alone gives a step after 15 frames.
        Frames(14);
        Assert.Empty(Engine.played);
        Engine.Frame();
        Assert.Equal(new[] { "step" }, Engine.played);
        Frames(29);
        Assert.Single(Engine.played);
        Engine.Frame();
        Assert.Equal(2, Engine.played.Count);
        Input.axes.Clear();
        Engine.Frame();
        Input.axes["Horizontal"] = -1;
        Frames(14);
        Assert.Equal(2, Engine.played.Count);
        Engine.Frame();
        Assert.Equal(3, Engine.played.Count);
        // Sixty held frames (45 with Vertical and 15 with Horizontal) at 0.00005 each give 0.003
        // horror.
        Assert.Equal(60 * 0.00005f, scene.player.horror, 1e-5f);
        scene.player.horror = 0.3f;
        Engine.Frame();
        // Horizontal is still held, so the one frame at 0.3 adds 0.00005.
        float horror = 0.30005f;
        // With horror at 0.30005: music is 0.380075, grain is 0.0750125 to 0.150025, fisheye is
        // 0.200033 and the ambient green is 0.149983.
        Assert.Equal(horror * 1.5f - 0.07f, scene.player.music.volume, 1e-5f);
        Assert.Equal(horror / 2, scene.player.effect1.grainIntensityMax, 1e-5f);
        Assert.Equal(horror / 4, scene.player.effect1.grainIntensityMin, 1e-5f);
        Assert.Equal(horror / 1.5f, scene.player.effect2.strengthX, 1e-5f);
        Assert.Equal(horror / 1.5f, scene.player.effect2.strengthY, 1e-5f);
        Assert.Equal(0.25f - horror / 3, RenderSettings.ambientLight.g, 1e-5f);
    }

    [Fact]
    public void LockIn()
    {
        Scene scene = Scene.Build();
        Engine.Frame();
        scene.player.horror = 0.6f;
        Frames(2);
        // At horror 0.6, two frames are enough for every door to lose shouldopen.
        Assert.All(scene.rooms, r => Assert.DoesNotContain(Exits(scene, r), e => e.door.shouldopen));
        scene.player.horror = 0.614f;
        Engine.Frame();
        Assert.False(scene.spectre.inplay);
        scene.player.horror = 0.616f;
        Engine.Frame();
        Assert.True(scene.spectre.inplay);
        // The spectre is placed at the centre of the start room, 1.25 units up.
        Assert.Equal(new Vector3(0, 1.25f, 0), scene.spectre.transform.position);
    }

    static double Heading(Transform t)
    {
        // Gives degrees clockwise from +z, read from the forward vector. A forward of (1, 0, 0)
        // gives 90.
        return System.Math.Atan2(t.forward.x, t.forward.z) * 180 / System.Math.PI;
    }

    [Fact]
    public void TheShadow()
    {
        Scene scene = Scene.Build();
        UnityEngine.Random.seed = 1;
        Transform pivot = scene.shadow.transform.parent;
        // Starting away from the origin shows that the pivot moves to the camera, which ends up at
        // (2, 1, 1).
        scene.rig.position = new Vector3(2, 0, 1);
        Engine.Frame();
        Assert.Equal(0, Heading(pivot), 3);
        scene.player.horror = 0.25f;
        Frames(10);
        Assert.Equal(scene.player.transform.position, pivot.position);
        Assert.Equal(8, Heading(pivot), 3);
        // Below horror 0.3 leaving view changes nothing; above it, the shadow shows or hides.
        scene.shadow.renderer.material = null;
        Frames(450);
        Assert.Null(scene.shadow.renderer.material);
        scene.player.horror = 10;
        Frames(450);
        Assert.Equal("vis", scene.shadow.renderer.material.name);
        scene.player.horror = 0.31f;
        Frames(450);
        Assert.Equal("invis", scene.shadow.renderer.material.name);
    }

    [Fact]
    public void TheSpectre()
    {
        Scene scene = Scene.Build();
        RoomScript room = Room(scene, 4, 4);
        Light light = room.transform.Find("Light").GetComponent<Light>();
        // From (0, 0, -3) the camera faces the spectre's place at (0, 1.25, 0) from 3 units away,
        // so the spectre is in view.
        scene.rig.position = new Vector3(0, 0, -3);
        Engine.Frame();
        scene.player.horror = 0.6f;
        Frames(2);
        scene.player.horror = 0.62f;
        Frames(5);
        Assert.True(scene.spectre.inplay);
        // While it is in view after entering, the spectre has no material and no collider. It
        // takes them only once the camera turns away, and it counts as viewed only when seen again
        // after that.
        Assert.Null(scene.spectre.renderer.material);
        Assert.False(scene.spectre.collider.enabled);
        scene.rig.Rotate(new Vector3(0, 180, 0));
        Frames(2);
        Assert.Equal("seeme", scene.spectre.renderer.material.name);
        Assert.True(scene.spectre.collider.enabled);
        Assert.False(scene.spectre.viewed);
        Assert.Empty(Engine.played);
        scene.rig.Rotate(new Vector3(0, 180, 0));
        Engine.Frame();
        Assert.True(scene.spectre.viewed);
        Assert.Equal(new[] { "scare" }, Engine.played);
        Frames(10);
        Assert.Equal(0.72f, scene.player.horror, 1e-4f);
        // Only the start room's light dims, to 0.9 intensity with a blue of 0.9 on its bulb; room
        // 0,0 keeps 1.
        Assert.Equal(0.9f, light.intensity, 1e-4f);
        Assert.Equal(0.9f, light.GetComponent<LightScript>().bulb.color.b, 1e-4f);
        Assert.Equal(1, Room(scene, 0, 0).transform.Find("Light").GetComponent<Light>().intensity);
    }

    [Fact]
    public void TheEnd()
    {
        Scene scene = Scene.Build();
        Engine.Frame();
        // Setting viewed directly skips the approach. One frame later the scare's volume is 0.01.
        scene.spectre.viewed = true;
        Engine.Frame();
        Assert.Equal(0.01f, scene.spectre.scare.volume, 1e-5f);
        int frames = 1;
        for (; !scene.player.gameover && frames < 200; frames++) Engine.Frame();
        // 0.01 a frame reaches 1.2 after 120 frames, or 121 where the float sum falls just short.
        Assert.InRange(frames, 120, 121);
        Assert.Equal(0, scene.spectre.scare.volume);
        Engine.Frame();
        // At game over the rig drops to y -1000, and the music, grain, fisheye and ambient red all
        // read 0.
        Assert.Equal(-1000, scene.rig.position.y);
        Assert.Equal(new[] { 0f, 0, 0, 0, 0, 0 }, new[] { scene.player.music.volume, scene.player.effect1.grainIntensityMin, scene.player.effect1.grainIntensityMax, scene.player.effect2.strengthX, scene.player.effect2.strengthY, RenderSettings.ambientLight.r });
        // The single closing label appears on the 120th frame after that, not before.
        Frames(119);
        Assert.Empty(Engine.labels);
        Engine.Frame();
        Assert.Equal(new[] { "Created by: Alex Rowan" }, Engine.labels);
    }

    [Fact]
    public void QuittingThroughTheStart()
    {
        var output = new StringWriter();
        System.Console.SetOut(output);
        // The output lines are the command help, the frame 1 status, the rejection of "walk x",
        // and the frame 2 status after quit. "walk 5" is never read because the loop stops once
        // Engine.quit is set.
        System.Console.SetIn(new StringReader("walk x\nquit\nwalk 5\n"));
        Program.Main();
        string[] lines = output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
        Assert.StartsWith("Not a command", lines[2]);
        Assert.StartsWith("frame 2 ", lines.Last());
        Assert.True(Engine.quit);
    }

    [Fact]
    public void MapGenFromACornerStaysInTheGridAndEnds()
    {
        for (int seed = 0; seed < 20; seed++)
        {
            Scene scene = Scene.Build();
            UnityEngine.Random.seed = seed;
            // (-60, 0, -60) is the centre of room 0,0, so with 20 seeds the path must grow from a
            // corner without leaving the grid.
            scene.rig.position = new Vector3(-60, 0, -60);
            Engine.Frame();
            CheckPath(scene, Room(scene, 0, 0));
        }
    }

    [Fact]
    public void EnteringAnOpenRoomKeepsThePathButAShutRoomRebuildsIt()
    {
        Scene scene = Scene.Build();
        UnityEngine.Random.seed = 3;
        Engine.Frame();
        List<RoomScript> path = CheckPath(scene, Room(scene, 4, 4));
        scene.rig.Rotate(new Vector3(0, 180, 0));
        // Turned to -z, 150 frames move the rig from (0, 0, 0) to (0, 0, -15), into room 4,3. With
        // seed 3 that room is path[1], and entering it leaves the path as it was.
        scene.Walk(150);
        Assert.True(path[1].heshere);
        Assert.Equal(path, CheckPath(scene, path[0]));
        foreach (RoomScript room in scene.rooms)
        {
            // With every flag cleared, no room is on an open path, so the next frame rebuilds the
            // path from path[1], where the player stands.
            foreach (var exit in Exits(scene, room)) exit.door.shouldopen = exit.door.dooropen = false;
        }
        Engine.Frame();
        Assert.True(CheckPath(scene, path[1]).Count > 1);
    }

    [Fact]
    public void LockInWaitsForTheLastOpenDoor()
    {
        Scene scene = Scene.Build();
        // Facing -z, door4 of room 4,4 at (0, 0, -7.5) is in view, so it stays open after horror
        // reaches 0.7.
        scene.rig.Rotate(new Vector3(0, 180, 0));
        Frames(2);
        scene.player.horror = 0.7f;
        Frames(3);
        Assert.True(Room(scene, 4, 4).door4.dooropen);
        scene.player.horror = 0.72f;
        Engine.Frame();
        // With door4 still open, the spectre stays out at 0.72.
        Assert.False(scene.spectre.inplay);
        scene.rig.Rotate(new Vector3(0, 180, 0));
        Frames(3);
        scene.player.horror = 0.734f;
        Engine.Frame();
        // Once the door shuts at 0.72, the spectre enters between 0.734 and 0.736. That is the
        // same step past the shut level as 0.614 to 0.616 after 0.6 in LockIn.
        Assert.False(scene.spectre.inplay);
        scene.player.horror = 0.736f;
        Engine.Frame();
        Assert.True(scene.spectre.inplay);
    }

    [Fact]
    public void BreathsComeOnlyUnderHorror06AndOver300FramesApart()
    {
        Scene scene = Scene.Build();
        UnityEngine.Random.seed = 2;
        scene.player.horror = 0.59f;
        // The list starts at frame 0, so even the first breath must come after frame 300.
        // Engine.played is cleared every frame, so any sound in a frame counts as one breath.
        var breaths = new List<int> { 0 };
        for (int frame = 1; frame <= 3000; frame++)
        {
            Engine.Frame();
            if (Engine.played.Count > 0) breaths.Add(frame);
            Engine.played.Clear();
        }
        Assert.True(breaths.Count > 2);
        Assert.All(breaths.Zip(breaths.Skip(1)), pair => Assert.True(pair.Second - pair.First > 300));
        scene.player.horror = 0.6f;
        // At horror 0.6 or more, no breath is heard in 1000 frames.
        Frames(1000);
        Assert.Empty(Engine.played);
    }
}
