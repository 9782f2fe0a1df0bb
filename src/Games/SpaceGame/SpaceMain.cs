/*
 * Runs the whole space game loop. Each frame it reads keyboard or hand-device input, moves the
 * Hand object, and spawns enemies according to gameLevel. It drops gold on a random timer, scrolls
 * the background, fires a laser once per squeeze, and turns the static spaceCollisionTrigger code
 * into score and a hit sound. Enemy types are tracked by static counters that only this class
 * increments and resets. A type is spawned again only on a frame when its counter reads 0.
 */
using Control;
using Games;
using UnityEngine;

namespace Games.SpaceGame
{
public class SpaceMain : AbstractGameController
{
    private Vector3 currentPosition = new Vector3(0f, 0f, 0f);
    private Vector3 initOrientation = new Vector3(0f, 0f, 0f);
    private float _gain = 0.2F;
    [SerializeField]
    private float _limit = 1.5F;
    private bool _keyboardMode = false;
    private bool _squeezing = false;
    private bool laserReady = true;
    public GameObject laserAnimation;
    public Texture[] backgroundTextures = new Texture[3];
    /// <summary>
    /// Score code read and cleared in SpaceCode: 1 or 2 add 10 points, 3 adds 50, and any other
    /// value is ignored and left in place.
    /// </summary>
    public static int spaceCollisionTrigger = 0;
    public static float enemySpeed = 1f;
    /// <summary>
    /// One counter per enemy type. Start resets them to 0, and a spawn adds 1.
    /// </summary>
    public static int numberOfEnemies1 = 0;
    public static int numberOfEnemies2 = 0;
    public static int numberOfEnemies3 = 0;
    public static int numberOfEnemies4 = 0;
    /// <summary>
    /// Static, and not reset in Start, so the level carries over into a reloaded scene.
    /// </summary>
    public static int gameLevel = 1;

    private float scrollSpeed = 0.01f;
    private float offsetTexture;
    private float squeezeTime;
    private float goldTimer;

    public AudioClip hit;
    public AudioClip gameComplete;


    private GameObject hand;
    private GameObject laser;

    public GameObject squeezeGreenL;
    public GameObject squeezeGreenR;
    public GameObject squeezeRedL;
    public GameObject squeezeRedR;
    public GameObject enemy1;
    public GameObject enemy2;
    public GameObject enemy3;
    public GameObject enemy4;
    public GameObject gold;
    public GameObject IC_Background;


    // Use this for initialization
    void Start()
	{
        SetupGameUI();
        // Requires an object named Hand in the scene, since the hand is used every frame.
        hand = GameObject.Find("Hand");

        // Captured once and written back each frame, so the hand keeps its starting rotation
        // whatever else turns it.
        initOrientation = hand.transform.rotation.eulerAngles;

        squeezeGreenL.SetActive(false);
        squeezeGreenR.SetActive(false);
        squeezeRedL.SetActive(false);
        squeezeRedR.SetActive(false);

        squeezeTime = Time.time;

        numberOfEnemies1 = 0;
        numberOfEnemies2 = 0;
        numberOfEnemies3 = 0;
        numberOfEnemies4 = 0;

        // The first gold drop comes after 30 to 90 s, and later ones every 10 to 30 s.
        goldTimer = Random.Range(30f, 90f);

        IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[0];
    }

    void Update()
    {

        // The Space key moves up one level, and the new level is logged.
        if (InputHelper.GetKeyDown(KeyCode.Space))
        {
            gameLevel++;
            Debug.Log(gameLevel);
        }

        Move();

        // The hand takes the position Move computed, and its rotation is then reset to the saved
        // angles.
        hand.transform.position = currentPosition;
        Quaternion r = hand.transform.rotation;
        r.eulerAngles = initOrientation;
        hand.transform.rotation = r;
        SpaceCode();

    }


    void Move()
    {

        // Joint mode only matters for device input. The keyboard path never reads it.
        bool isJointMode;

        if (!_keyboardMode)
        {
            if (LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode)
            {
                isJointMode = true;
            }
            else
            {
                isJointMode = false;
            }

        }
        else
        {
            isJointMode = false;
        }

        // Keyboard mode adds up to 0.2 per frame on each axis and clamps both to ±_limit, so the
        // hand stays within -1.5..1.5. z is taken from this object.
        if (_keyboardMode)
        {
            float x = currentPosition.x + InputHelper.GetAxis("Horizontal") * _gain;
            float y = currentPosition.y + InputHelper.GetAxis("Vertical") * _gain;
            Vector2 p = new Vector2(x, y);


            if (p.x > _limit)
            {
                p.x = _limit;
            }
            else if (p.x < -_limit)
            {
                p.x = -_limit;
            }
            if (p.y > _limit)
            {
                p.y = _limit;
            }
            else if (p.y < -_limit)
            {
                p.y = -_limit;
            }

            currentPosition = new Vector3(p.x, p.y, transform.position.z);
            _squeezing = InputHelper.GetKey(KeyCode.X);

        }
        else
        {
            // In joint mode the filtered rotation drives x, otherwise the filtered x position
            // does. y stays fixed at this object's height and only x follows the device.
            float x;
            if (isJointMode)
            {
                x = LocationPointer.handMovementScript.filteredRotation;
            }
            else
            {
                x = LocationPointer.handMovementScript.filteredPosition.x;
            }
            // Device input is scaled by _limit, so an input of -1..1 spans -1.5..1.5.
            currentPosition = new Vector3(x * _limit, transform.position.y, 0f);
            _squeezing = LocationPointer.handMovementScript.isForcePressed;
        }

    }


    void SpaceCode()
    {

        // Each level picks a background, an enemy speed and a set of enemy types to keep on
        // screen. For example, level 9 uses background 2 at speed 1.25 and keeps types 1, 3 and 4
        // present. Levels above 11 fall through to only type 1 and keep whatever background and
        // speed the previous frame left.
        if (gameLevel == 1)
        {
            IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[0];
            enemySpeed = 1f;
            if (numberOfEnemies1 == 0)
            {
                newEnemy1();
            }
        }

        else if (gameLevel == 2)
        {
            IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[0];
            enemySpeed = 1f;
            if (numberOfEnemies2 == 0)
            {
                newEnemy2();
            }
        }

        else if (gameLevel == 3)
        {
            IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[0];
            enemySpeed = 1f;
            if (numberOfEnemies3 == 0)
            {
                newEnemy3();
            }
        }

        else if (gameLevel == 4)
        {
            IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[1];
            enemySpeed = 1f;
            if (numberOfEnemies4 == 0)
            {
                newEnemy4();
            }
        }

        else if (gameLevel == 5)
        {
            IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[1];
            enemySpeed = 1.25f;
            if (numberOfEnemies1 == 0)
            {
                newEnemy1();
            }
            if (numberOfEnemies2 == 0)
            {
                newEnemy2();
            }
        }

        else if (gameLevel == 6)
        {
            IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[1];
            enemySpeed = 1.25f;
            if (numberOfEnemies1 == 0)
            {
                newEnemy1();
            }
            if (numberOfEnemies4 == 0)
            {
                newEnemy4();
            }
        }

        else if (gameLevel == 7)
        {
            IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[1];
            enemySpeed = 1f;
            if (numberOfEnemies1 == 0)
            {
                newEnemy1();
            }
            if (numberOfEnemies2 == 0)
            {
                newEnemy2();
            }
            
        }

        else if (gameLevel == 8)
        {
            IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[2];
            enemySpeed = 1f;
            if (numberOfEnemies3 == 0)
            {
                newEnemy3();
            }
            if (numberOfEnemies4 == 0)
            {
                newEnemy4();
            }
        }

        else if (gameLevel == 9)
        {
            IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[2];
            enemySpeed = 1.25f;
            if (numberOfEnemies1 == 0)
            {
                newEnemy1();
            }
            if (numberOfEnemies3 == 0)
            {
                newEnemy3();
            }
            if (numberOfEnemies4 == 0)
            {
                newEnemy4();
            }

        }

        else if (gameLevel == 10)
        {
            IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[2];
            enemySpeed = 1f;
            if (numberOfEnemies1 == 0)
            {
                newEnemy1();
            }
            if (numberOfEnemies2 == 0)
            {
                newEnemy2();
            }
            if (numberOfEnemies3 == 0)
            {
                newEnemy3();
            }
            if (numberOfEnemies4 == 0)
            {
                newEnemy4();
            }
        }

        else if (gameLevel == 11)
        {
            IC_Background.GetComponent<Renderer>().material.mainTexture = backgroundTextures[2];
            enemySpeed = 1.25f;
            if (numberOfEnemies1 == 0)
            {
                newEnemy1();
            }
            if (numberOfEnemies2 == 0)
            {
                newEnemy2();
            }
            if (numberOfEnemies3 == 0)
            {
                newEnemy3();
            }
            if (numberOfEnemies4 == 0)
            {
                newEnemy4();
            }
        }

        else
        {
            if (numberOfEnemies1 == 0)
            {
                newEnemy1();
            }
        }

        // goldTimer counts down in seconds of frame time.
        goldTimer -= Time.deltaTime;
        if (goldTimer < 0)
        {
            newGold();
            goldTimer = Random.Range(10f, 30f);
        }

        // The offset grows by 0.01 per second of play. It is applied as negative y, so the texture
        // scrolls steadily in one direction.
        offsetTexture = Time.time * scrollSpeed;
        IC_Background.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0, -offsetTexture));

        HandleLaser();

        // Each check clears the code, so at most one of the three scores in a frame.
        if (spaceCollisionTrigger == 2)
        {
            AddScore(10);
            spaceCollisionTrigger = 0;
            AudioSource.PlayClipAtPoint(hit, new Vector3(0f, 0f, 0f));
        }
        if (spaceCollisionTrigger == 1)
        {
            AddScore(10);
            spaceCollisionTrigger = 0;
            AudioSource.PlayClipAtPoint(hit, new Vector3(0f, 0f, 0f));
        }
        if (spaceCollisionTrigger == 3)
        {
            AddScore(50);
            spaceCollisionTrigger = 0;
            AudioSource.PlayClipAtPoint(hit, new Vector3(0f, 0f, 0f));
        }

    }
    void HandleLaser()
    {
        // laserReady makes a held squeeze fire only one laser. It is re-armed on the first frame
        // the squeeze is released.
        if (_squeezing && laserReady)
        {
            laser = Instantiate(laserAnimation, hand.transform.position, hand.transform.rotation, this.transform);//spawn the lasers
            //gets the time the squeeze was made
            squeezeTime = Time.time;
            laserReady = false;
        }

        if (!_squeezing && !laserReady)
        {
            //resets the indicator arrows position
            float moveArrow = 0.05f * Mathf.Sin(Time.time * 4f);
            squeezeGreenL.transform.localPosition = EllevikMathf.SetX(-0.25f + moveArrow, squeezeGreenL.transform.localPosition);
            squeezeGreenR.transform.localPosition = EllevikMathf.SetX(0.25f - moveArrow, squeezeGreenR.transform.localPosition);


            laserReady = true;
        }
    }
    void newGold()
    {

        // Gold appears at a random x between -1 and 1, at height 1.8, as a child of this object.
        Instantiate(gold, new Vector3(Random.Range(-1.0f, 1f), 1.8f, 0f), Quaternion.identity, transform);

    }

    void newEnemy1()
    {
        // Above level 6, type 1 enemies spawn higher, at y = 3. Otherwise they appear at y = 1.8
        // with a random x.
        if (gameLevel > 6)
        {
            Instantiate(enemy1, new Vector3(Random.Range(-1.3f, 1.3f), 3f, 0), Quaternion.identity, transform);
            numberOfEnemies1++;
        }
        else
        {
            Instantiate(enemy1, new Vector3(Random.Range(-1.3f, 1.3f), 1.8f, 0), Quaternion.identity, transform);
            numberOfEnemies1++;
        }
    }

    void newEnemy2()
    {
        // Above level 6, type 2 enemies enter from the left edge at x = -3 at a random height,
        // instead of from the top.
        if (gameLevel > 6)
        {
            Instantiate(enemy2, new Vector3(-3f, Random.Range(0.5f, 1.8f), 0), Quaternion.identity, transform);
            numberOfEnemies2++;
        }
        else
        {
            Instantiate(enemy2, new Vector3(Random.Range(-1.3f, 1.3f), 1.8f, 0), Quaternion.identity, transform);
            numberOfEnemies2++;
        }
    }

    void newEnemy3()
    {
        // Above level 6, type 3 enemies enter from the right edge at x = 3 at a random height,
        // mirroring type 2.
        if (gameLevel > 6)
        {
            Instantiate(enemy3, new Vector3(3f, Random.Range(0.5f, 1.8f), 0), Quaternion.identity, transform);
            numberOfEnemies3++;
        }
        else
        {
            Instantiate(enemy3, new Vector3(Random.Range(-1.3f, 1.3f), 1.8f, 0), Quaternion.identity, transform);
            numberOfEnemies3++;
        }
    }

    void newEnemy4()
    {
        // Above level 6, type 4 enemies spawn at y = 3, the same as type 1.
        if (gameLevel > 6)
        {
            Instantiate(enemy4, new Vector3(Random.Range(-1.3f, 1.3f), 3f, 0), Quaternion.identity, transform);
            numberOfEnemies4++;
        }
        else
        {
            Instantiate(enemy4, new Vector3(Random.Range(-1.3f, 1.3f), 1.8f, 0), Quaternion.identity, transform);
            numberOfEnemies4++;
        }
    }
}
}
