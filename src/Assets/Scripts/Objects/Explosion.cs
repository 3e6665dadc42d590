/*
 * Handles one pooled blast. Init sets its ground and air power, radius and visual scale and resets
 * per-use state, and then each enemy collider that enters the trigger is damaged at most once. The
 * first enemy hit swaps the three ring sprites from miss to hit art. Once explosionTime has
 * passed, with paused time not counting, the blast reports how many enemies ended up dead to
 * WaveController and returns itself to WeaponController's pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Explosion : MonoBehaviour
{
    [SerializeField]
    private float explosionTime = 1;

    /// <summary>
    /// Enemies already handled by this blast, so a collider that re-enters does not take damage
    /// twice.
    /// </summary>
    private List<GameObject> receivedDamage = new List<GameObject>();

    private float lifeTimer;

    private float scale;
    private float explosionGroundPower;
    private float explosionAirPower;
    private float explosionRadius;
    private int enemyKillCount;
    private bool explosionHit;
    private Sprite miss00, miss01, miss02, hit00, hit01, hit02;
    private Image image00, image01, image02;

    public void Awake()
    {
        // lifeTimer is an absolute Time.time deadline, not a countdown.
        this.lifeTimer = Time.time + this.explosionTime;
        this.enemyKillCount = 0;
        this.receivedDamage.Clear();

        this.miss00 = (Sprite)Resources.Load("Images/gs_miss00", typeof(Sprite));
        this.miss01 = (Sprite)Resources.Load("Images/gs_miss01", typeof(Sprite));
        this.miss02 = (Sprite)Resources.Load("Images/gs_miss02", typeof(Sprite));
        this.hit00 = (Sprite)Resources.Load("Images/gs_hit00", typeof(Sprite));
        this.hit01 = (Sprite)Resources.Load("Images/gs_hit01", typeof(Sprite));
        this.hit02 = (Sprite)Resources.Load("Images/gs_hit02", typeof(Sprite));

        this.image00 = GameUtils.GetChildGameObject(this.gameObject, "gs_explosionCircle00", false).GetComponent<Image>();
        this.image01 = GameUtils.GetChildGameObject(this.gameObject, "gs_explosionCircle01", false).GetComponent<Image>();
        this.image02 = GameUtils.GetChildGameObject(this.gameObject, "gs_explosionCircle02", false).GetComponent<Image>();
    }

    public void Init(float groundPower, float airPower, float radius)
    {
        // Pooled instances are reused, so every per-blast value is reset here rather than only in
        // Awake.
        this.receivedDamage.Clear();
        this.lifeTimer = Time.time + this.explosionTime;
        this.enemyKillCount = 0;
        this.explosionHit = false;

        //Init boom values
        this.explosionGroundPower = groundPower;
        this.explosionAirPower = airPower;
        this.explosionRadius = radius;

        // Scale is radius / 50, so a radius of 100 gives 2; Z scale is set to 0.
        this.scale = this.explosionRadius / 50;
        this.gameObject.transform.localScale = new Vector3(this.scale, this.scale, 0);
        this.image00.sprite = this.miss00;
        this.image01.sprite = this.miss01;
        this.image02.sprite = this.miss02;

        UnitySingleton<AudioManager>.Instance.PlaySound(AudioManager.ESoundType.Explosion);
    }

    public void Update()
    {
        if (UnitySingleton<WaveController>.Instance.Paused)
        {
            // Pushing the deadline forward by each paused frame keeps the blast alive for its full
            // unpaused duration.
            this.lifeTimer += Time.deltaTime;
            return;
        }

        if (this.lifeTimer < Time.time)
        {
            UnitySingleton<WaveController>.Instance.ManageMultipleKills(this.enemyKillCount, transform.position);

            CleanObject();
        }
    }

    public void OnTriggerEnter2D(Collider2D coll)
    {
        CheckTrigger(coll);
    }

    private void CheckTrigger(Collider2D coll)
    {
        if (coll.CompareTag("Ground") || coll.CompareTag("Air"))
        {
            MovingEnemyObject enemyObject = coll.gameObject.GetComponent<MovingEnemyObject>();

            // Only objects carrying MovingEnemyObject count, and each one at most once per blast.
            if (enemyObject && !this.receivedDamage.Contains(coll.gameObject))
            {
                this.receivedDamage.Add(coll.gameObject);

                if (!this.explosionHit)
                {
                    this.image00.sprite = this.hit00;
                    this.image01.sprite = this.hit01;
                    this.image02.sprite = this.hit02;
                    this.explosionHit = true;
                }

                // Ground-tagged colliders take the ground power and Air-tagged ones take the air
                // power; a power of 0 skips damage for that kind.
                float explosionPower = coll.CompareTag("Ground") ? this.explosionGroundPower : this.explosionAirPower;

                if (explosionPower > 0)
                {
                    float sqrDistance = GameUtils.GetSqrDistanceBetweenVectors(coll.transform.position, transform.position);
                    // The full-damage zone is a quarter of the radius, compared in squared form
                    // and scaled by WidthScale; with radius 100 and WidthScale 1, an enemy closer
                    // than 25 units counts as close.
                    float fullDamageLimit = (this.explosionRadius / 4) * (this.explosionRadius / 4) * UnitySingleton<PlayfieldController>.Instance.WidthScale;
                    bool isClose = sqrDistance < fullDamageLimit;

                    enemyObject.ReceiveDamage(explosionPower, isClose);
                }

                // Checked after any damage, so an enemy counts whether this blast killed it or it
                // was already dead, even when the power was 0.
                if (enemyObject.IsDead)
                {
                    this.enemyKillCount++;
                }
            }
        }
    }

    private void CleanObject()
    {
        UnitySingleton<WeaponController>.Instance.PutExplosionToPool(this.gameObject);
    }
}
