/*
 * Drives one beam light. While showHideObj is active, every frame it spins and pulses the
 * _spotLight transform and the lens flare brightness at a random rate chosen per instance. Its
 * properties aim the light and recolour the flare, the light-load material and the particles;
 * BeamLightGroup uses them for colours. LightEnable toggles showHideObj, which also stops or
 * resumes the pulsing.
 */
using UnityEngine;

public class BeamLightManage : MonoBehaviour
{
    [Tooltip("灯座")]
    [SerializeField]
    private Transform _lightHandler;
    [Tooltip("灯桶")]
    [SerializeField]
    private Transform _lightTuber;

    [SerializeField]
    private LensFlare _lensFlare;
    [Tooltip("控制光呼吸节奏节点")]
    [SerializeField]
    private Transform _spotLight;
    [SerializeField]
    private Transform _lightLoad0;
    [SerializeField]
    private ParticleSystem _ligthParticle;
    [SerializeField]
    private GameObject showHideObj;

    private Vector3 glowscale;
    /// <summary>
    /// Rate factor for the pulsing, drawn once in Start from 0 to 0.2 so lights fall out of step. A
    /// value near 0 leaves a light almost still.
    /// </summary>
    float c = 1;
    void Start()
    {
        randomtime();
        glowscale = new Vector3(1f, 1f, 1f);
    }

    // Update is called once per frame
    void Update()
    {
        SetLightBreatheRate();
    }

    private void SetLightBreatheRate()
    {
        if (showHideObj.activeSelf)
        {
            _spotLight.Rotate(0, 0, Time.deltaTime * 80, Space.Self);
            // The scale swings between 0.15 and 1.15, and the brightness below swings between 0.15
            // and 0.4.
            _spotLight.localScale = glowscale *(Mathf.PingPong(Time.time * 2 * c, 1f) + .15f);
            _lensFlare.brightness = Mathf.PingPong(Time.time * c, .25f) + .15f;
        }
    }

    private void randomtime()
    {
        c = UnityEngine.Random.Range(0f, 0.2f);
    }

    public float LightHandlerAngle
    {
        get
        {
            return transform.localEulerAngles.y;
        }

        set
        {
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, value, transform.localEulerAngles.z);
        }
    }

    public float LightTuberAngle
    {
        get
        {
            // Past ±90 the x angle reads back as 180 - x with y and z turned by 180, so it is
            // unfolded first: a set -100 reads (280, 180, 180) and gives -100 again.
            Vector3 e = _lightTuber.localEulerAngles;
            float a = e.y > 90 ? 180 - e.x : e.x;
            // Maps readings above 45 to negatives so they fall in the setter's -215..45 range; for
            // example, a set -10 reads back as 350 and returns -10.
            if (a > 45)
                a = a - 360;
            return a;
        }

        set
        {
            // Out-of-range input is pinned, so 60 becomes 45. The y and z angles are always reset
            // to 0.
            value = Mathf.Clamp(value, -215, 45);
            _lightTuber.localRotation = Quaternion.Euler(value, 0, 0);
        }
    }

    public Color LenFareColor
    {
        get
        {
            return _lensFlare.color;
        }

        set
        {
            if (_lensFlare.color != value)
            {
                _lensFlare.color = value;
            }
        }
    }

    public Color LightLoadColor
    {
        get
        {
            // sharedMaterial is shared by every renderer that uses it, so a change here recolours
            // all of them, not only this light.
            return _lightLoad0.GetComponent<MeshRenderer>().sharedMaterial.GetColor("_TintColor");
        }

        set
        {
            _lightLoad0.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_TintColor", value);
        }
    }

    /// <summary>
    /// The start colour is a two-colour random range. This property is its max colour and
    /// ParticleEndColor is its min; each setter rebuilds the range and keeps the other end.
    /// </summary>
    public Color ParticleStartColor
    {
        get
        {
            Color c = _ligthParticle.main.startColor.colorMax;
            return c;
        }

        set
        {
            // MainModule is a handle onto the live particle system, so assigning through this
            // local takes effect.
            ParticleSystem.MainModule main = _ligthParticle.main;
            main.startColor = new ParticleSystem.MinMaxGradient(main.startColor.colorMin, value);
        }
    }

    public Color ParticleEndColor
    {
        get
        {
            Color c = _ligthParticle.main.startColor.colorMin;
            return c;
        }

        set
        {
            ParticleSystem.MainModule main = _ligthParticle.main;
            main.startColor = new ParticleSystem.MinMaxGradient(value, main.startColor.colorMax);
        }
    }

    public bool LightEnable
    {
        get
        {
            return showHideObj.activeSelf;
        }

        set
        {
            showHideObj.SetActive(value);
        }
    }
}
