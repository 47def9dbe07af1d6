// A plain stand-in for Unity's standard image effects: they only hold the settings the scripts give them.

public class NoiseEffect : UnityEngine.MonoBehaviour
{
    public float grainIntensityMin;
    public float grainIntensityMax;
}

public class Fisheye : UnityEngine.MonoBehaviour
{
    public float strengthX;
    public float strengthY;
}
