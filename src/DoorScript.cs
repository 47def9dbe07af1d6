public partial class DoorScript : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Set during rendering and read by the next Update, so it tells whether a camera drew this
    /// door in the previous frame.
    /// </summary>
    public bool shouldopen;
    public bool dooropen;
    bool observed;
    public UnityEngine.Material canseeit;
    public UnityEngine.Material dontseeit;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Doors change state only while unseen, so the swap between solid and visible and hidden
        // and passable always happens out of the player's view.
        if (shouldopen && !dooropen && !observed)
        {
            renderer.material = dontseeit;
            collider.enabled = false;
            dooropen = true;
        }
        else if (!shouldopen && dooropen && !observed)
        {
            renderer.material = canseeit;
            collider.enabled = true;
            dooropen = false;
        }
        observed = false;
    }

    void OnWillRenderObject()
    {
        observed = true;
    }
}
