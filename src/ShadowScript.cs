public partial class ShadowScript : UnityEngine.MonoBehaviour
{
    public PlayerScript play;
    /// <summary>
    /// Orbit direction. It may flip each time the shadow leaves view.
    /// </summary>
    bool clockwise;
    /// <summary>
    /// Set during rendering and cleared in Update, so in Update it means the shadow was drawn last
    /// frame.
    /// </summary>
    bool cansee;
    /// <summary>
    /// Holds cansee from the previous Update, one frame older. Together they detect the frame after
    /// the shadow stops being drawn.
    /// </summary>
    bool justsaw;
    /// <summary>
    /// Grows 0.0002 per physics step above horror 0.2 and raises the chance of reappearing. It
    /// resets whenever the shadow turns visible.
    /// </summary>
    float cooldown;
    int breath;
    public UnityEngine.Material vis;
    public UnityEngine.Material invis;
    public UnityEngine.AudioClip b1;
    public UnityEngine.AudioClip b2;
    public UnityEngine.AudioClip b3;
    public UnityEngine.AudioClip b4;

    public ShadowScript()
    {
        clockwise = true;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Runs only on the frame after the shadow leaves view, and only above horror 0.3. Half the
        // time the orbit reverses.
        if (!cansee && justsaw && play.horror > 0.3)
        {
            if (UnityEngine.Random.value < 0.5f)
            {
                if (clockwise)
                {
                    clockwise = false;
                }
                else
                {
                    clockwise = true;
                }
            }
            // Visible with chance horror/10 + cooldown. At horror 0.4, 100 steps after the last
            // reset, that is 0.04 + 0.02 = 0.06. Otherwise it turns invisible.
            if (UnityEngine.Random.value < play.horror / 10 + cooldown)
            {
                renderer.material = vis;
                cooldown = 0;
            }
            else
            {
                renderer.material = invis;
            }
        }
        justsaw = cansee;
        cansee = false;
    }

    void OnWillRenderObject()
    {
        cansee = true;
    }

    void FixedUpdate()
    {
        if (play.horror > 0.2f)
        {
            cooldown += 0.0002f;
            // Above horror 0.2 the parent is kept on the player and turns 0.8 degrees per step, so
            // the shadow circles the player.
            transform.parent.transform.position = play.transform.position;
            if (clockwise)
            {
                transform.parent.transform.Rotate(new UnityEngine.Vector3(0, 0.8f, 0));
            } else
            {
                transform.parent.transform.Rotate(new UnityEngine.Vector3(0, -0.8f, 0));
            }
            breath++;
            // A breath needs more than 300 steps since the last one, horror below 0.6, and a
            // per-step chance of horror/100. Range(1, 5) picks one of the four clips.
            if (breath > 300 && play.horror < 0.6f && UnityEngine.Random.value < play.horror / 100)
            {
                breath = 0;
                int breather = UnityEngine.Random.Range(1, 5);
                switch (breather)
                {
                    case 1:
                        UnityEngine.AudioSource.PlayClipAtPoint(b1, transform.position);
                        break;
                    case 2:
                        UnityEngine.AudioSource.PlayClipAtPoint(b2, transform.position);
                        break;
                    case 3:
                        UnityEngine.AudioSource.PlayClipAtPoint(b3, transform.position);
                        break;
                    case 4:
                        UnityEngine.AudioSource.PlayClipAtPoint(b4, transform.position);
                        break;
                }
            }
        }
    }
}
