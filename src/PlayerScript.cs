public partial class PlayerScript : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Fixed table filled by Start. More than 64 Room-tagged objects overflow it in Start, and
    /// MapGen's loops dereference every one of the 64 slots.
    /// </summary>
    RoomScript[] rooms;
    /// <summary>
    /// Physics-step countdown to the next footstep sound.
    /// </summary>
    int stepcd;
    /// <summary>
    /// Physics steps left to show the opening label.
    /// </summary>
    int startup;
    /// <summary>
    /// Counts physics steps after game over. The credit label appears once it passes 120.
    /// </summary>
    int credits;
    /// <summary>
    /// Set by the first MapGen pass that forces its direction. It is never reset, so only the first
    /// generation starts with a fixed move.
    /// </summary>
    bool startdir;
    public bool firstgen;
    public bool gameover;
    /// <summary>
    /// Fear level that drives music, screen effects, ambient light, the shadow, door locking and
    /// the spectre. It rises slowly while moving and quickly while the spectre is viewed.
    /// </summary>
    public float horror;
    public UnityEngine.AudioClip step;
    public UnityEngine.AudioSource music;
    public NoiseEffect effect1;
    public Fisheye effect2;
    public SpectreScript spectre;

    /// <summary>
    /// Starting values: the first footstep comes after 15 moving steps, and the opening label lasts
    /// 120 steps.
    /// </summary>
    public PlayerScript()
    {
        rooms = new RoomScript[64];
        stepcd = 15;
        startup = 120;
    }

	// Use this for initialization
	void Start ()
    {
        // Rooms are stored in whatever order FindGameObjectsWithTag returns them, and n counts the
        // slots used.
        int n = 0;
        UnityEngine.GameObject[] objects = UnityEngine.GameObject.FindGameObjectsWithTag("Room");
        foreach(UnityEngine.GameObject obj in objects)
        {
            rooms[n] = obj.GetComponent<RoomScript>();
            n++;
        }
    }

    void OnGUI()
    {
        if (startup > 0)
        {
            UnityEngine.GUI.Label(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 35, UnityEngine.Screen.height / 2 - 50, 100, 25), "Where am I?");
        }
        if (credits > 120)
        {
            // Shown only after 120 game-over steps.
            UnityEngine.GUI.Label(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 82, UnityEngine.Screen.height / 2 - 50, 200, 25), "Created by: Alex Rowan");
        }
    }

    /// <summary>
    /// Opens a single random path of doors. The path starts at the room the player occupies and
    /// walks across a grid with coordinates 0 to 8 without revisiting rooms. The four has flags
    /// mark which sides of the current room are blocked or already used, and the walk ends when all
    /// four are set. The room at the head of the walk is marked final.
    /// </summary>
    public void MapGen()
    {
        bool hasleft = false;
        bool hasforward = false;
        bool hasright = false;
        bool hasback = false;
        bool goalfound = false;
        int badRoomTries = 0;
        int dir = 0;
        RoomScript toRoom = null;
        RoomScript newRoom = null;
        // Every room is reset to closed, unmapped and not final. The occupied room becomes the
        // start and is marked mapped so the walk cannot re-enter it. If several rooms claim the
        // player, the last one in the table wins.
        foreach (RoomScript room in rooms)
        {
            room.mapped = false;
            room.door1.shouldopen = false;
            room.door2.shouldopen = false;
            room.door3.shouldopen = false;
            room.door4.shouldopen = false;
            room.final = false;
            if (room.heshere == true)
            {
                newRoom = room;
                room.mapped = true;
            }
        }
        // With no occupied room, every door stays closed.
        if (newRoom != null)
        {
            newRoom.final = true;
            do
            {
                if (!goalfound)
                {
                    // Rooms on the grid border have no neighbour on that side, so the side counts
                    // as blocked before any direction is drawn.
                    if (newRoom.roomx == 0)
                    {
                        hasleft = true;
                    }
                    if (newRoom.roomz == 8)
                    {
                        hasforward = true;
                    }
                    if (newRoom.roomx == 8)
                    {
                        hasright = true;
                    }
                    if (newRoom.roomz == 0)
                    {
                        hasback = true;
                    }
                    // Dead end: continue jumps to the while test, which sees goalfound and stops
                    // the walk.
                    if (hasleft && hasforward && hasright && hasback)
                    {
                        goalfound = true;
                        continue;
                    }
                    // Counts consecutive passes that drew an already-blocked side. Drawing any
                    // unblocked side resets it, whether or not the move succeeds.
                    badRoomTries++;
                    // The first move after startup is always direction 4, toward lower z. Later
                    // calls draw at random.
                    if (!startdir)
                    {
                        dir = 4; //force the first room into a specific orientation.
                        startdir = true;
                    }
                    else
                    {
                        // With int arguments the upper bound is excluded, giving 1 to 4: 1 is x-1,
                        // 2 is z+1, 3 is x+1 and 4 is z-1.
                        dir = UnityEngine.Random.Range(1, 5);
                    }
                    switch (dir)
                    {
                        case 1:
                            if (!hasleft)
                            {
                                badRoomTries = 0;
                                toRoom = null;
                                // Linear scan for the neighbour at x-1 on the same z. If
                                // coordinates repeat, the last match wins.
                                foreach (RoomScript room2 in rooms)
                                {
                                   if (room2.roomx == newRoom.roomx - 1 && room2.roomz == newRoom.roomz)
                                   {
                                      toRoom = room2;
                                   }
                                }
                                // A missing neighbour and an already-mapped neighbour both block
                                // this side, and the loop draws again.
                                if (toRoom == null)
                                {
                                    hasleft = true;
                                }
                                else if (toRoom.mapped)
                                {
                                    hasleft = true;
                                }
                                else
                                {
                                    // Opens the shared wall from both sides: door1 (X negative)
                                    // here pairs with door3 (X positive) in the neighbour.
                                    newRoom.door1.shouldopen = true;
                                    toRoom.door3.shouldopen = true;
                                    toRoom.mapped = true;
                                    // The final flag moves with the head of the walk, so only the
                                    // path's current end is final.
                                    newRoom.final = false;
                                    toRoom.final = true;
                                    newRoom = toRoom;
                                    // In the new room, the side facing the previous room is
                                    // pre-blocked. For example, moving from (4,4) to (3,4) leaves
                                    // hasright true, because (4,4) lies to the right and is
                                    // mapped. The other three sides are tested again.
                                    hasleft = false;
                                    hasforward = false;
                                    hasright = true;
                                    hasback = false;
                                }
                                break;
                            }
                            else
                            {
                                break;
                            }
                        case 2:
                            if (!hasforward)
                            {
                                badRoomTries = 0;
                                toRoom = null;
                                foreach (RoomScript room2 in rooms)
                                {
                                   if (room2.roomz == newRoom.roomz + 1 && room2.roomx == newRoom.roomx)
                                   {
                                      toRoom = room2;
                                   }
                                }
                                if (toRoom == null)
                                {
                                    hasforward = true;
                                }
                                else if (toRoom.mapped)
                                {
                                    hasforward = true;
                                }
                                else
                                {
                                    // door2 (Z positive) here pairs with the neighbour's door4. On
                                    // arrival the back side, toward the previous room, is blocked.
                                    newRoom.door2.shouldopen = true;
                                    toRoom.door4.shouldopen = true;
                                    toRoom.mapped = true;
                                    newRoom.final = false;
                                    toRoom.final = true;
                                    newRoom = toRoom;
                                    hasleft = false;
                                    hasforward = false;
                                    hasright = false;
                                    hasback = true;
                                }
                                break;
                            }
                            else
                            {
                                break;
                            }
                        case 3:
                            if (!hasright)
                            {
                                badRoomTries = 0;
                                toRoom = null;
                                foreach (RoomScript room2 in rooms)
                                {
                                   if (room2.roomx == newRoom.roomx + 1 && room2.roomz == newRoom.roomz)
                                   {
                                      toRoom = room2;
                                   }
                                }
                                if (toRoom == null)
                                {
                                    hasright = true;
                                }
                                else if (toRoom.mapped)
                                {
                                    hasright = true;
                                }
                                else
                                {
                                    // door3 here pairs with the neighbour's door1. On arrival the
                                    // left side is blocked.
                                    newRoom.door3.shouldopen = true;
                                    toRoom.door1.shouldopen = true;
                                    toRoom.mapped = true;
                                    newRoom.final = false;
                                    toRoom.final = true;
                                    newRoom = toRoom;
                                    hasleft = true;
                                    hasforward = false;
                                    hasright = false;
                                    hasback = false;
                                }
                                break;
                            }
                            else
                            {
                                break;
                            }
                        case 4:
                            if (!hasback)
                            {
                                badRoomTries = 0;
                                toRoom = null;
                                foreach (RoomScript room2 in rooms)
                                {
                                   if (room2.roomz == newRoom.roomz - 1 && room2.roomx == newRoom.roomx)
                                   {
                                      toRoom = room2;
                                   }
                                }
                                if (toRoom == null)
                                {
                                    hasback = true;
                                }
                                else if (toRoom.mapped)
                                {
                                    hasback = true;
                                }
                                else
                                {
                                    // door4 here pairs with the neighbour's door2. On arrival the
                                    // forward side is blocked.
                                    newRoom.door4.shouldopen = true;
                                    toRoom.door2.shouldopen = true;
                                    toRoom.mapped = true;
                                    newRoom.final = false;
                                    toRoom.final = true;
                                    newRoom = toRoom;
                                    hasleft = false;
                                    hasforward = true;
                                    hasright = false;
                                    hasback = false;
                                }
                                break;
                            }
                            else
                            {
                                break;
                            }
                    }
                }
                // Fallback exit: twenty consecutive draws of blocked sides end the walk once it
                // has left the start room. In the start room the count runs past 20, so the loop
                // continues until every side is exhausted or an open side resets the count.
                if (badRoomTries == 20 && newRoom.heshere == false)
                {
                    goalfound = true;
                }
            }
            while (!goalfound);
        }

    }

	// Update is called once per frame
	void Update ()
    {
        if (UnityEngine.Input.GetKeyDown("escape"))
        {
            UnityEngine.Application.Quit();
        }
        // Set every frame so the cursor stays locked while playing.
        UnityEngine.Screen.lockCursor = true;
	}

    void FixedUpdate()
    {
        if (startup > 0)
        {
            startup--;
        }
        // Any movement input adds 0.00005 per physics step, so 10,000 moving steps raise horror by
        // 0.5.
        if (UnityEngine.Input.GetAxis("Horizontal") != 0 || UnityEngine.Input.GetAxis("Vertical") != 0)
        {
            horror += 0.00005f;
            if (!gameover)
            {
                // From a standstill the first footstep plays after 15 steps, then one plays every
                // 30 steps. Footsteps stop after game over.
                stepcd--;
                if (stepcd == 0)
                {
                    stepcd = 30;
                    UnityEngine.AudioSource.PlayClipAtPoint(step, transform.position);
                }
            }
        }
        else
        {
            // Stopping resets the countdown, so the next walk starts with the shorter 15-step
            // delay.
            stepcd = 15;
        }
        if (spectre.viewed)
        {
            // Viewing the spectre adds 0.01 per step, 200 times the movement rate.
            horror += 0.01f;
        }
        if (!gameover)
        {
            // The music volume formula 1.5 × horror − 0.07 stays negative, and the music
            // inaudible, until horror passes about 0.047.
            music.volume = horror * 1.5f - 0.07f;
            effect1.grainIntensityMax = horror / 2;
            effect1.grainIntensityMin = horror / 4;
            // Fisheye strength grows with horror, reaching 0.4 at horror 0.6.
            effect2.strengthX = horror / 1.5f;
            effect2.strengthY = horror / 1.5f;
            // Ambient grey darkens from 0.25 at horror 0 to black at horror 0.75.
            UnityEngine.RenderSettings.ambientLight = new UnityEngine.Color(0.25f - horror/3, 0.25f - horror/3, 0.25f - horror/3, 1);
        }
        else
        {
            // Game over: credits counts toward the label threshold, the player's parent is moved
            // 1000 units below the level, and music, effects and ambient light are zeroed every
            // step.
            credits++;
            transform.parent.transform.position = new UnityEngine.Vector3(0, -1000, 0);
            music.volume = 0;
            effect1.grainIntensityMax = 0;
            effect1.grainIntensityMin =0;
            effect2.strengthX = 0;
            effect2.strengthY = 0;
            UnityEngine.RenderSettings.ambientLight = new UnityEngine.Color(0, 0, 0, 1);
        }
    }
}
