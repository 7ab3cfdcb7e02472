/*
 * Keeps two colour sets, each a lens flare colour plus particle start and end colours, and pushes
 * one set onto alternating BeamLightManage components found under this object. SetColor is the
 * only method that changes the sets; color1 and color2 expose only the lens flare colour of each
 * set.
 */
using UnityEngine;

public class BeamLightGroup : MonoBehaviour
{
    [SerializeField]
    public Color color1LenFare = new Color(91.0f / 255.0f, 125.0f / 255.0f, 159.0f / 255.0f, 1);
    [SerializeField]
    public Color color1ParticleStart = new Color(86.0f / 255.0f, 65.0f / 255.0f, 33.0f / 255.0f, 0);
    [SerializeField]
    public Color color1ParticleEnd = new Color(22.0f / 255.0f, 77.0f / 255.0f, 152.0f / 255.0f, 60.0f / 255.0f);

    [SerializeField]
    public Color color2LenFare = new Color(255.0f / 255.0f, 110.0f / 255.0f, 000.0f / 255.0f, 1);
    [SerializeField]
    public Color color2ParticleStart = new Color(86.0f / 255.0f, 65.0f / 255.0f, 33.0f / 255.0f, 0);
    [SerializeField]
    public Color color2ParticleEnd = new Color(88.0f / 255.0f, 60.0f / 255.0f, 42.0f / 255.0f, 60.0f / 255.0f);

    public Color color1 { get { return color1LenFare; } }
    public Color color2 { get { return color2LenFare; } }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// bForOdd picks the set. True stores into the color1 fields and paints the 1st, 3rd, 5th...
    /// component found. False stores into color2 and paints the 2nd, 4th, 6th...
    /// </summary>
    public void SetColor(Color lensFlare, Color ParticleStart, Color ParticleEnd, bool bForOdd)
    {
        if (bForOdd)
        {
            color1LenFare = lensFlare;
            color1ParticleStart = ParticleStart;
            color1ParticleEnd = ParticleEnd;
        }
        else
        {
            color2LenFare = lensFlare;
            color2ParticleStart = ParticleStart;
            color2ParticleEnd = ParticleEnd;
        }

        // Odd and even follow the search order. Called without arguments, GetComponentsInChildren
        // also returns a component on this object and skips inactive objects, so a disabled light
        // shifts the pattern for every light after it.
        BeamLightManage[] al = transform.GetComponentsInChildren<BeamLightManage>();
        bool bOdd = true;
        foreach (BeamLightManage b in al)
        {
            if ((bForOdd && bOdd) || (!bForOdd && !bOdd))
            {
                b.LenFareColor = lensFlare;
                b.ParticleStartColor = ParticleStart;
                b.ParticleEndColor = ParticleEnd;
            }
            bOdd = !bOdd;
        }
    }
}
