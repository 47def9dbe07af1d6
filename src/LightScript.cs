public partial class LightScript : UnityEngine.MonoBehaviour
{
    PlayerScript play;
    RoomScript room;
    public UnityEngine.Material bulb;
    

    // Use this for initialization
    void Start()
    {
        UnityEngine.GameObject mainCam = UnityEngine.GameObject.FindGameObjectWithTag("MainCamera");
        play = mainCam.GetComponent<PlayerScript>();
        // Resets the bulb material to full white on start, because the dimming below writes to
        // this material directly.
        bulb.color = new UnityEngine.Color(1, 1, 1, 1);
        room = transform.parent.GetComponent<RoomScript>();
    }

    void FixedUpdate()
    {
        // Dims only while the spectre is viewed and the player is in this light's parent room. It
        // drops 0.01 per physics step, so white fades to black after 100 steps.
        if (play.spectre.viewed && room.heshere)
        {
            light.intensity -= 0.01f;
            var change = bulb.color;
            change.r -= 0.01f;
            change.g -= 0.01f;
            change.b -= 0.01f;
            bulb.color = change;
        }
    }
}
