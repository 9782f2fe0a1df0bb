using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace Games.BlockBreaker
{
    /// Block automatically destroys when hit by a ball or by an explosion
    public class ThBlockBreaker_BlockObject : MonoBehaviour
    {
        #region Object Colors
        /// 0 - Gray, 1 - Red, 2 - Yellow, 3 - Green, 4 - Blue
        private byte[,] chosenColors = new byte[,]
        {
            {231, 231, 231}, // Normal
            {241, 132, 49}, // Red, kind of
            {254, 217, 58}, // Yellow
            {92, 236, 178}, // Green
            {41, 101, 212} // Blue
        };

        /// Border of the block will change depending on the type
        [SerializeField] private SpriteRenderer[] borderRenderer;
        /// The middle of the block
        [SerializeField] private SpriteRenderer backgroundRenderer;
        #endregion
        
        #region Special Types
        /// Used to detect everything, and to check the size of the block
        [SerializeField] private SpriteRenderer blockSize;
        [SerializeField] private GameObject ballIcon;
        [SerializeField] private GameObject explosionIcon;
        [SerializeField] private GameObject armorIcon;
        [SerializeField] private GameObject brokenArmorIcon;
        [SerializeField] private GameObject ballPrefab;
        [SerializeField] private GameObject blockHolder;
        #endregion

        [SerializeField] private ParticleSystem destructionEffect;
        [SerializeField] private AudioSource soundPlayer;

        [SerializeField] private AudioClip normalBreakSound;
        [SerializeField] private AudioClip explosionSound;
        
        [SerializeField] private AudioMixerGroup blockSoundMixerGroup;

        /// Scales with block size
        public Vector2 size => new Vector2(blockSize.transform.localScale.x * blockSize.sprite.texture.width / 100f,
            blockSize.transform.localScale.y * blockSize.sprite.texture.height / 100f);

        private ThBlockBreaker_BlockSpawner blockSpawner;
        private BlockType type;
        /// Used to inform block spawner when its destroyed
        private int y, x;
        /// To avoid multiple collisions going off before block is actually destroyed
        private bool destroyed;

        /// Used to access the ParticleSystem's MainModule more easily as it changes quite a bit
        private ParticleSystem.MainModule _mainModule;

        /// <summary>
        /// Block volume is scaled by the main sound volume out of 10; the default 5 halves it.
        /// </summary>
        private void Awake()
        {
            if (soundPlayer != null && blockSoundMixerGroup != null)
            {
                soundPlayer.outputAudioMixerGroup = blockSoundMixerGroup;
            }
            
            soundPlayer.volume *= ThBlockBreaker_Pointer.mainScript.soundVolume / 10f;
        }

        private void Update()
        {
            if (InputHelper.GetKeyDown(KeyCode.P))
                destructionEffect.Play();
        }

        /// Set colors for particle system and the block's own sprites
        private void SetColor(int type)
        {
            // The BlockType value is used directly as a row index into chosenColors, so the enum
            // order must match the colour rows.
            var colors = new Color(chosenColors[type, 0] / 255f, chosenColors[type, 1] / 255f, chosenColors[type, 2] / 255f);

            _mainModule = destructionEffect.main;
            // SpawnParticles reads duration from this cached module, so SetColor must run before
            // any destruction.
            _mainModule.startColor = new ParticleSystem.MinMaxGradient(colors);

            for (int i = 0; i < borderRenderer.Length; i++)
            {
                borderRenderer[i].color = colors;
            }

            backgroundRenderer.color = new Color(colors.r, colors.g, colors.b, backgroundRenderer.color.a);
        }
        
        /// Sets the block type to the one the ball block has decided
        private void SetBlockType(BlockType type)
        {
            SetColor((int) type);
            soundPlayer.clip = normalBreakSound;
            
            switch (type)
            {
                case BlockType.ExplosiveBlock:
                    explosionIcon.SetActive(true);
                    soundPlayer.clip = explosionSound;
                    this.type = type;
                    break;
                case BlockType.BallBlock:
                    ballIcon.SetActive(true);
                    this.type = type;
                    break;
                case BlockType.SingleArmoredBlock:
                    brokenArmorIcon.SetActive(true);
                    this.type = type;
                    break;
                case BlockType.DoubleArmoredBlock:
                    armorIcon.SetActive(true);
                    this.type = type;
                    break;
                case BlockType.NormalBlock:
                    this.type = type;
                    break;
                default:
                    Debug.LogError($"{type.ToString()} type does not exist.");
                    this.type = BlockType.NormalBlock;
                    break;
            }
        }

        /// Spawn ball in the object's position
        private void SpawnBall()
        {
            Instantiate(ballPrefab, ballIcon.transform.position, Quaternion.identity, 
                ThBlockBreaker_Pointer.mainScript.ballHolder.transform);
        }
        
        /// If the block is armored, it reduces it's level by a point
        /// and changes the colors by one step
        private void ReduceArmor()
        {
            switch (type)
            {
                case BlockType.SingleArmoredBlock:
                    brokenArmorIcon.SetActive(false);
                    type = BlockType.NormalBlock;
                    break;
                // Double armour steps to single and shows the broken-armour icon; a further hit
                // makes it normal, and only then can a hit destroy it.
                case BlockType.DoubleArmoredBlock:
                    brokenArmorIcon.SetActive(true);
                    armorIcon.SetActive(false);
                    type = BlockType.SingleArmoredBlock;
                    break;
            }
            
            SetColor((int) type);
        }

        /// After the partcile effect has played a little, calls function to explode another block
        private IEnumerator ExecuteExplosion(float endTime)
        {
            while (Time.time < endTime)
            {
                yield return new WaitForFixedUpdate();
            }
            
            blockSpawner.ResolveExplosion(y, x);
        }

        /// Blocks are only destroyed if after a BlockHit that didn't end up in an armor reduction
        /// Instead of doing destruction effect and destroying itself, it turns off itself 
        /// (kinda forgot about the particle effect as an import part) and then does the other methods
        private void DestroyBlock(bool explosion)
        {
            // Sets destroyed first so later hits during the particle wait are ignored; the object
            // stays alive until the effect ends.
            ThBlockBreaker_Pointer.mainScript.AddScore(10);
            destroyed = true;
            blockHolder.SetActive(false);
            StartCoroutine(SpawnParticles(explosion));
        }
        
        /// Coroutine that spawns desctuction effect, creates another explosion and then finally informs spawner
        /// about the block's destruction
        private IEnumerator SpawnParticles(bool explosion)
        {
            destructionEffect.Play();
            
            // Waits for the emission plus the longest particle life before reporting, so the
            // spawner keeps the cell filled until then.
            float duration = _mainModule.duration + _mainModule.startLifetime.constantMax;

            float endTime = Time.time + duration;

            // Explosion hits stay silent so chained blasts do not stack sounds.
            if (!explosion)
                soundPlayer.Play();

            // The neighbouring blast goes off a quarter of the way through the effect.
            if (type == BlockType.ExplosiveBlock)
                StartCoroutine(ExecuteExplosion(Time.time + duration / 4));

            while (Time.time < endTime)
            {
                yield return new WaitForFixedUpdate();
            }
            
            // Reported before Destroy so the spawner clears its array cell and counts the block
            // down.
            blockSpawner.BlockDestroyed(y, x);
            
            Destroy(gameObject);
        }
        
        /// Assigns important variables
        public void Initialize(ThBlockBreaker_BlockSpawner blockSpawner, BlockType type, int y, int x)
        {
            this.blockSpawner = blockSpawner;
            SetBlockType(type);

            this.y = y;
            this.x = x;
        }

        /// When hit (by a ball, explosion is placed here for sounds), calls the method
        /// depending on its type
        public void BlockHit(bool explosion)
        {
            // Guards against a ball and an explosion, or two balls, hitting the same frame.
            if (destroyed)
                return;
            
            switch (type)
            {
                case BlockType.NormalBlock:
                    DestroyBlock(explosion);
                    break;
                case BlockType.ExplosiveBlock:
                    destroyed = true;
                    DestroyBlock(explosion);
                    break;
                case BlockType.BallBlock:
                    SpawnBall();
                    DestroyBlock(explosion);
                    break;
                case BlockType.SingleArmoredBlock:
                    ReduceArmor();
                    break;
                case BlockType.DoubleArmoredBlock:
                    ReduceArmor();
                    break;
                default:
                    Debug.LogError($"{type.ToString()} isn't a valid type.");
                    DestroyBlock(explosion);
                    break;
            }
        }
    }
}
