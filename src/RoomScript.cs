public partial class RoomScript : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Grid coordinates from Start are the world position divided by the 15-unit room spacing, plus
    /// 4. For example, x = -60 gives 0 and x = 60 gives 8, which match MapGen's border checks.
    /// </summary>
    public int roomx;
    public int roomz;
    public DoorScript door1;
    public DoorScript door2;
    public DoorScript door3;
    public DoorScript door4;
    public PlayerScript play;
    /// <summary>
    /// True while the player is within 4 units of the room centre. Once the room locks in, it stays
    /// true.
    /// </summary>
    public bool heshere;
    public bool mapped;
    public bool final;
    /// <summary>
    /// Zero until the player is sealed in this room at high horror. After that it holds the horror
    /// value at that moment.
    /// </summary>
    float lockedin;

    // Use this for initialization
    void Start ()
    {
        roomx = (int)((transform.position.x / 15) + 4);
        roomz = (int)((transform.position.z / 15) + 4);
        door1 = transform.Find("Door XNeg").GetComponent<DoorScript>();
        door2 = transform.Find("Door ZPos").GetComponent<DoorScript>();
        door3 = transform.Find("Door XPos").GetComponent<DoorScript>();
        door4 = transform.Find("Door ZNeg").GetComponent<DoorScript>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        
        float detect = UnityEngine.Vector3.Distance(play.transform.position, transform.position);
        // At horror 0.6 or more, every room tells its doors to close. The occupied room records
        // lockedin only after all four doors have actually shut, which DoorScript does only while
        // they are unseen.
        if (play.horror >= 0.6f)
        {
            door1.shouldopen = false;
            door2.shouldopen = false;
            door3.shouldopen = false;
            door4.shouldopen = false;
            if (!door1.dooropen && !door2.dooropen && !door3.dooropen && !door4.dooropen && heshere && lockedin == 0)
            {
                lockedin = play.horror;
            }
        }
        // On entering, the first generation or reaching the path's final room always regenerates
        // from here. Otherwise the room regenerates with chance horror/2, which is 0.2 at horror
        // 0.4.
        if (detect <= 4f && heshere == false)
        {
            heshere = true;
            if (play.horror < 0.6)
            {
                if (play.firstgen == false || final == true)
                {
                    play.MapGen();
                    play.firstgen = true;
                    
                }
                else if (UnityEngine.Random.value < play.horror / 2)
                {
                    play.MapGen();
                }
            }
        }
        else if (detect <= 4f && heshere == true && door1.dooropen == false && door2.dooropen == false && door3.dooropen == false && door4.dooropen == false && play.horror < 0.6f)
        {
            play.MapGen();
        }
        
        else if (detect > 4f && heshere == true && lockedin == 0)
        {
            heshere = false;
        }
        // Once horror rises more than 0.015 past the lock-in value, the spectre's parent is placed
        // 1.25 units above this room's centre and activated. inplay stops this from happening
        // again.
        if (lockedin > 0 && play.horror - lockedin > 0.015 && !play.spectre.inplay)
        {
            play.spectre.transform.parent.transform.position = new UnityEngine.Vector3(transform.position.x, transform.position.y + 1.25f, transform.position.z);
            play.spectre.inplay = true;
            play.spectre.canibeseen = true;
        }
    }
}
