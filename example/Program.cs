/*
 * Runs the scene as a text game: it builds the scene, runs one frame so every behaviour has
 * started, then turns each typed command into Engine frames or a change to the rig, and prints a
 * status line after each accepted command. Status also empties Engine.played, so each status line
 * lists only the sounds recorded since the previous one. Map draws the 8 by 8 grid from
 * scene.rooms and the door flags, pairing each door with the neighbour's door that faces it.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then plays Unity's part from commands typed one a line, printing what
/// would be shown and heard.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // The invariant culture makes float.TryParse for "turn" and the printed numbers use '.' on
        // any machine; "turn 1,5" is therefore rejected rather than read as 1.5.
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        Scene scene = Scene.Build();
        Console.WriteLine("Commands: walk N, turn D, wait N, map, quit.");
        Engine.Frame();
        Console.WriteLine(Status(scene));
        string line;
        // The loop ends when Application.Quit has set Engine.quit, or when input runs out and
        // ReadLine gives null.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames = 0;
            float degrees = 0;
            // The && chains short-circuit, so frames and degrees are only parsed for the word that
            // takes them. "walk -3" parses but fails frames >= 0 and is rejected, while "turn -90"
            // is accepted because any float is allowed.
            bool known = words.Length == 1 && (words[0] == "map" || words[0] == "quit")
                || words.Length == 2 && (words[0] == "walk" || words[0] == "wait") && int.TryParse(words[1], out frames) && frames >= 0
                || words.Length == 2 && words[0] == "turn" && float.TryParse(words[1], out degrees);
            if (!known)
            {
                Console.WriteLine("Not a command: use walk N, turn D, wait N, map or quit.");
                // A rejected line prints no status and runs no frame.
                continue;
            }
            switch (words[0])
            {
                case "walk":
                    scene.Walk(frames);
                    break;
                case "wait":
                    for (int i = 0; i < frames; i++) Engine.Frame();
                    break;
                case "turn":
                    // Turning the rig also turns the camera, because the camera is its child and
                    // Transform.forward adds the parent's yaw.
                    scene.rig.Rotate(new Vector3(0, degrees, 0));
                    break;
                case "map":
                    Console.Write(Map(scene));
                    break;
                case "quit":
                    // Escape is held for exactly one frame and then released, so
                    // GetKeyDown("escape") is true in that frame only.
                    Input.keysDown.Add("escape");
                    Engine.Frame();
                    Input.keysDown.Clear();
                    break;
            }
            Console.WriteLine(Status(scene));
        }
    }

    static string Status(Scene scene)
    {
        PlayerScript player = scene.player;
        // If no room reports heshere, the status shows "-" for the room.
        RoomScript room = scene.rooms.FirstOrDefault(r => r.heshere);
        // Repeated sounds are counted, so two steps since the last status print as "step x2".
        string sounds = string.Join(", ", Engine.played.GroupBy(n => n).Select(g => g.Key + " x" + g.Count()));
        Engine.played.Clear();
        return $"frame {Engine.frameCount} | room {(room == null ? "-" : room.roomx + "," + room.roomz)} | horror {player.horror:0.00000}"
            + $" | music {player.music.volume:0.000} | grain {player.effect1.grainIntensityMin:0.0000}-{player.effect1.grainIntensityMax:0.0000}"
            + $" | fisheye {player.effect2.strengthX:0.0000} | ambient {RenderSettings.ambientLight.r:0.0000}"
            + $" | cursor {(Screen.lockCursor ? "locked" : "free")} | labels [{string.Join("; ", Engine.labels)}] | sounds [{sounds}]"
            + $" | spectre {(scene.spectre.viewed ? "viewed" : scene.spectre.inplay ? "in play" : "unseen")}"
            + (player.gameover ? " | GAME OVER" : "");
    }

    /// <summary>
    /// The grid seen from above, +z up: P the player's room, F the final room, o a room on the path,
    /// # any other; -- or | an open pair of doors, : a pair told to open that is still shut.
    /// </summary>
    static string Map(Scene scene)
    {
        // Rows run from z = 7 down to 0 so that +z points up. Each room is one character, followed
        // by a two-character gap to the next room, which keeps the columns aligned.
        string map = "";
        for (int z = 7; z >= 0; z--)
        {
            string rooms = "", between = "";
            for (int x = 0; x < 8; x++)
            {
                RoomScript room = scene.rooms[x * 8 + z];
                rooms += room.heshere ? 'P' : room.final ? 'F' : room.mapped ? 'o' : '#';
                // This room's door3 faces door1 of the room at x + 1. The columns are built only
                // up to x = 6 because there is no room east of x = 7.
                if (x < 7) rooms += Gap(room.door3, scene.rooms[(x + 1) * 8 + z].door1, "--");
                // This room's door4 faces door2 of the room at z - 1. The "|" plus two spaces
                // fills the three columns taken by a room and its gap, so each mark sits under its
                // room.
                if (z > 0) between += Gap(room.door4, scene.rooms[x * 8 + z - 1].door2, "|") + "  ";
            }
            map += rooms + "\n" + between + (z > 0 ? "\n" : "");
        }
        return map;
    }

    static string Gap(DoorScript a, DoorScript b, string open)
    {
        // A passage needs both doors of the pair. If only one side is open, or only one side has
        // shouldopen, the gap is drawn as blank. The result always has the length of open, so rows
        // stay aligned.
        return a.dooropen && b.dooropen ? open : a.shouldopen && b.shouldopen ? new string(':', open.Length) : new string(' ', open.Length);
    }
}
