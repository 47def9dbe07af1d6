public partial class SpectreScript : UnityEngine.MonoBehaviour
{
    public PlayerScript play;
    public bool canibeseen;
    public bool inplay;
    bool readytogo;
    public bool viewed;
    float endgame;
    public UnityEngine.Material seeme;
    public UnityEngine.AudioSource scare;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.parent.transform.LookAt(play.transform.position);
        // Once placed, it turns visible and solid only in a frame when it was not drawn, so it
        // appears out of sight. readytogo makes this happen once.
        if (!canibeseen && inplay && !readytogo)
        {
            readytogo = true;
            renderer.material = seeme;
            collider.enabled = true;
        }
        canibeseen = false;
    }

    void OnWillRenderObject()
    {
        canibeseen = true;
        // The first render after that counts as being seen: viewed latches true and the scare
        // sound starts.
        if (readytogo && !viewed)
        {
            viewed = true;
            scare.Play();
        }
    }

    void FixedUpdate()
    {
        if (viewed)
        {
            // While viewed, endgame rises 0.01 per step and ramps the scare volume up. At 1.2,
            // after 120 steps, the sound is cut and game over is set.
            endgame += 0.01f;
            if (endgame >= 1.2f)
            {
                scare.volume = 0;
            }
            else
            {
                scare.volume = endgame;
            }
        }
        if (endgame >= 1.2f)
        {
            play.gameover = true;
        }
    }
}
