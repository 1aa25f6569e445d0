/*
 * After Init, ticks every 0.1 seconds. Each tick copies the SimpleTimer's text to the scene's time
 * label, switches the street and NPC lamps on from 19 and off from 5, and raises the sun's
 * intensity while AmPm is "am" and lowers it while "pm". Init must run first, since it fetches the
 * timer and label that UpdateTime reads.
 */
using UnityEngine;

public class LightTime : MonoBehaviour
{
    private GameManager gameManager;

    private UILabel lblWorldTime;

    [SerializeField]
    private Light Sun;
    [System.NonSerialized]
    public SimpleTimer simpleTimer;
    [SerializeField]
    private GameObject Streetlamp;
    [SerializeField]
    private GameObject NPClamp;
    [SerializeField]
    private int TimeSpeed;

    private bool m_Light;

    private float h = 0f;
    private float m = 0f;
    private float s = 0f;
    private bool isInit = false;

    public void Init(GameScene gameScene)
    {
        gameManager = Singleton<GameManager>.Instance;
        lblWorldTime = gameScene.gameSceneUI.lblTime;

        simpleTimer = GetComponent<SimpleTimer>();
        simpleTimer.Init(gameScene);

        m_Light = false;
        // The sun starts at 0.2 whatever the current hour, and the ramp moves it from there.
        Sun.intensity = 0.2f;

        InvokeRepeating("UpdateTime", 0.1f,0.1f);
    }

    void UpdateTime()
    {
        lblWorldTime.text = simpleTimer.TimeText;
        
        // m_Light makes each lamp change happen once per transition instead of every tick.
        if (simpleTimer.Hour >= 5 && simpleTimer.AmPm.Equals("am"))
        {
            if (m_Light)
            {
                m_Light = false;

                Streetlamp.SetActive(false);
                NPClamp.SetActive(false);
            }
        }
        if (simpleTimer.Hour >= 19 && simpleTimer.AmPm.Equals("pm"))
        {
            if (!m_Light)
            {
                m_Light = true;

                Streetlamp.SetActive(true);
                NPClamp.SetActive(true);
            }
        }

        if (simpleTimer.AmPm.Equals("am"))
        {
            // Example: TimeSpeed 10 adds 1/3600 per tick. At ten ticks a second, a full 0 to 1
            // ramp takes 360 seconds, that is TimeSpeed × 36 seconds.
            Sun.intensity += 1f / (TimeSpeed * 360);
            if (Sun.intensity >= 1f)
            {
                Sun.intensity = 1f;
            }
        }
        else if (simpleTimer.AmPm.Equals("pm"))
        {
            Sun.intensity -= 1f / (TimeSpeed * 360);
            if (Sun.intensity <= 0)
            {
                Sun.intensity = 0;
            }
        }
    }
}
