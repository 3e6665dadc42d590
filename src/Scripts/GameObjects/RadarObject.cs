/*
 * Controls how a radar contact is shown: its sprites, canvas group and child particle systems
 * share one alpha that Reveal raises and UpdateTransparency lets fade. A reveal holds the contact
 * for its duration, then a fade of defaultFadeDuration runs it to zero, where sprites are disabled
 * rather than drawn transparent. While the JamRadar boss special is active, unforced reveals spawn
 * a pooled jammed blip instead of showing the contact, and objects named with "Trail" stay hidden.
 * Awake caches the renderers before Reset so later calls can use them.
 */
using UnityEngine;

public class RadarObject : MonoBehaviour {

    private SpriteRenderer[] spriteRenderers;
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Set by a disabling Reveal on a contact that is not always visible; from then on Reveal does
    /// nothing until Reset.
    /// </summary>
    private bool isDisabled;

    [SerializeField] private float defaultFadeDuration = 1.0f;

    private float revealTimer = 0.0f;
    private float fadeTimer = 0.0f;
    private float halfSecondTimer = 0.0f;
    /// <summary>
    /// These make the jammed blip and the detected sound fire once per reveal cycle; both clear
    /// when a fade finishes.
    /// </summary>
    private bool blipPlayed = false;
    private bool soundPlayed = false;

    private bool isTrail = false;
    private bool isAlwaysVisible = false;
    [SerializeField] private bool alwaysVisible = false;

    public bool SpritesEnabled {
        get {
            for (int i = 0; i < this.spriteRenderers.Length; i++) {
                if (this.spriteRenderers[i].enabled)
                    return true;
            }
            return false;
        }
    }

    public float Transparency {
        get { return this.spriteRenderers[0].material.color.a; }
    }

    public bool isVisible() {
        if (canvasGroup) {
            return this.canvasGroup.alpha > 0.0f;
        }
        return this.spriteRenderers[0].enabled;
    }

    public float GetCanvasGroupAlpha() {
        if (canvasGroup) {
            return this.canvasGroup.alpha;
        } 
        return 0.0f;
    }

    public void Reset() {
        this.isDisabled = false;
        this.revealTimer = 0.0f;
        this.fadeTimer = 0.0f;
        this.halfSecondTimer = 0.5f;
        this.blipPlayed = false;
        this.soundPlayed = false;
        this.isTrail = gameObject.name.Contains("Trail");

        this.isAlwaysVisible = this.alwaysVisible;
        this.SetTransparency(this.isAlwaysVisible ? 1.0f : 0.0f);

        if (!UnitySingleton<EnemyController>.Instance.IsSpecialActive(GameUtils.EBossSpecial.JamRadar) && !this.isAlwaysVisible) {
            this.SetTransparency(0.0f);
        }
    }
    
    public void Awake() {
        this.spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        this.canvasGroup = GetComponentInChildren<CanvasGroup>();
        this.Reset();
    }

    public void Update() {
        if (UnitySingleton<WaveController>.Instance.Paused) return;
        this.UpdateTransparency();
        this.UpdatePhysics();
    }
    
    private void UpdateTransparency() {
        // Alpha stays as Reveal left it until the reveal timer runs out; then the fade starts at
        // its full duration.
        if (this.revealTimer > 0) {
            this.revealTimer -= Time.deltaTime;
            if (this.revealTimer <= 0) {
                this.fadeTimer = this.defaultFadeDuration;
            }
        }

        if (this.fadeTimer > 0) {
            this.fadeTimer -= Time.deltaTime;
            // done fading
            if (this.fadeTimer < 0) {
                this.fadeTimer = 0.0f;
                this.blipPlayed = false;
                this.soundPlayed = false;
            }

            // Under a jam, a contact that already showed a blip, or any trail, is kept hidden
            // through the fade unless disabled; otherwise alpha follows the fade, e.g. 0.25 s into
            // a 1 s fade gives 0.75.
            if (UnitySingleton<EnemyController>.Instance.IsSpecialActive(GameUtils.EBossSpecial.JamRadar) && (this.blipPlayed || this.isTrail) && !this.isDisabled) {
                this.SetTransparency(0.0f);
            }
            else {
                this.SetTransparency(this.fadeTimer / this.defaultFadeDuration);
            }
        }
    }
    
    private void UpdatePhysics() {
        // countdown
        if (this.halfSecondTimer > 0) {
            this.halfSecondTimer -= Time.deltaTime;
        }
        // wakeup physics engine
        else {
            this.halfSecondTimer = 0.5f;
            Rigidbody2D rb = GetComponent<Rigidbody2D>();
            if (rb) {
                rb.WakeUp();
            }
        }
    }
    
    /// <summary>
    /// Values are clamped to 0–1; at 0 sprites are disabled instead of given zero alpha, while the
    /// canvas group and particle start colours take the value directly.
    /// </summary>
    private void SetTransparency(float value) {
        value = Mathf.Clamp01(value);

        // set transparency for sprites
        for (int i = 0; i < this.spriteRenderers.Length; i++) {
            // disable if value is 0
            if (value > 0.0f) {
                this.spriteRenderers[i].enabled = true;
                Color color = this.spriteRenderers[i].material.color;
                color.a = value;
                this.spriteRenderers[i].material.color = color;
            }
            else {
                this.spriteRenderers[i].enabled = false;
            }
        }

        // set transparency for canvas group
        if (this.canvasGroup) {
            this.canvasGroup.alpha = value;
        }  

        // Sets the alpha value of the child ParticleSystems to reflect transparency
        ParticleSystem[] childParticleSystems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < childParticleSystems.Length; i++)
        {
            Color newColor = childParticleSystems[i].startColor;
            newColor.a = value;
            childParticleSystems[i].startColor = newColor;
        }

    }
    
    public void Reveal(float revealDuration, bool alwaysReveal, bool disable) {
        if (this.isDisabled) return;

        // do not restart revealing if longer reveal is active
        if (this.revealTimer < revealDuration) {
            this.revealTimer = revealDuration;
            this.fadeTimer = 0.0f;

            if (alwaysReveal || !UnitySingleton<EnemyController>.Instance.IsSpecialActive(GameUtils.EBossSpecial.JamRadar) || disable) {
                this.SetTransparency(1.0f);
                if (!this.soundPlayed && !this.isTrail) {
                    this.soundPlayed = true;
                    UnitySingleton<RadarController>.Instance.PlayDetectedSound();
                }
            }
            // jammed blip
            else if (!this.blipPlayed && !this.isTrail) {
                this.blipPlayed = true;
                GameObject jammedBlip = UnitySingleton<EnemyController>.Instance.GetJammedBlipFromPool();
                jammedBlip.transform.position = this.transform.position;
                jammedBlip.GetComponent<SpawnJammedBlipObject>().Init();
                UnitySingleton<RadarController>.Instance.PlayJammedDetectedSound();
            }
        }
        if(disable && !this.isAlwaysVisible){
        	this.isDisabled = true;
        }
    }
    
	/// <summary>
	/// Always-visible is cleared first so the disabling reveal takes effect; after that the
	/// jam-hide branch no longer applies and the contact fades once its reveal runs out.
	/// </summary>
	public void Death(float deathDuration) {
		this.isAlwaysVisible = false;
		Reveal(deathDuration, true, true);
	}
    
    /// <summary>
    /// The enabled state is forced to match the source afterwards, since SetTransparency alone
    /// enables sprites for any alpha above zero.
    /// </summary>
    public void Inherit(RadarObject radarObject) {
        this.revealTimer = radarObject.revealTimer;
        this.fadeTimer = radarObject.fadeTimer;

        this.SetTransparency(radarObject.Transparency);
        bool enabled = radarObject.SpritesEnabled;
        for (int i = 0; i < this.spriteRenderers.Length; i++) {
            this.spriteRenderers[i].enabled = enabled;
        }
    }

    /// <summary>
    /// Pulse contacts always force a reveal for PulseDuration; RadarScan enter events reveal only
    /// while JamRadar is active.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D coll) {
        // no reveal for always visible enemies
        if (this.isAlwaysVisible)
            return;

        if (coll.CompareTag("Pulse")) {
            this.Reveal(UnitySingleton<ConsumableController>.Instance.PulseDuration, true, false);
        }

        if (!UnitySingleton<EnemyController>.Instance.IsSpecialActive(GameUtils.EBossSpecial.JamRadar))
            return;
        
        if (coll.CompareTag("RadarScan")) {
            this.Reveal(UnitySingleton<RadarController>.Instance.GetRevealTimer(), false, false);
        }
    }

    /// <summary>
    /// Inside a circular Base collider the one-second reveal repeats every stay, keeping the
    /// contact shown; RadarScan stays reveal only without a jam, the reverse of the enter handler.
    /// </summary>
    public void OnTriggerStay2D(Collider2D coll) {
        if (IsColliderSightRadius(coll)) {
            this.Reveal(1.0f, true, false);
        }

        if (UnitySingleton<EnemyController>.Instance.IsSpecialActive(GameUtils.EBossSpecial.JamRadar))
            return;
        
        if (coll.CompareTag("RadarScan")) {
            this.Reveal(UnitySingleton<RadarController>.Instance.GetRevealTimer(), false, false);
        }
    }

    private bool IsColliderSightRadius(Collider2D coll) {
        return coll.CompareTag("Base") && coll is CircleCollider2D;
    }
}
