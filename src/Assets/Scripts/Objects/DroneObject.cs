/*
 * Shows a drone whose sight-radius circle grows from nothing to full size over DEPLOY_DURATION
 * seconds after Start, while its audio follows the wave pause state.
 */
using UnityEngine;
using UnityEngine.UI;


public class DroneObject : SightRadiusObject
{
    #region CONSTANTS

    /// <summary>
    /// Seconds the sight circle takes to reach full size.
    /// </summary>
    private const float DEPLOY_DURATION = 1;

    #endregion


    #region CLASS MEMBERS

    private GameObject sightRadiusGO;
    private AudioSource droneAudio;

    private float deployTimer;

    #endregion

    private void Awake()
    {
        this.droneAudio = GetComponent<AudioSource>();
        this.sightRadiusGO = GameUtils.GetChildGameObject(this.gameObject, "SightRadius", false);

        this.deployTimer = 0;

        // Starts at zero scale, so nothing shows before the deploy animation.
        this.sightRadiusGO.transform.localScale = Vector3.zero;
    }

    private void Start()
    {
        this.droneAudio.volume = UnitySingleton<AudioManager>.Instance.GetSoundVolume();

        this.deployTimer = DroneObject.DEPLOY_DURATION;

        // Reparented under the scene object named RadarScanMask.
        this.transform.parent = GameObject.Find("RadarScanMask").transform;
    }

    private void Update()
    {
        if (UnitySingleton<WaveController>.Instance.Paused)
        {
            // Audio pauses with the waves and resumes when they do.
            this.droneAudio.Pause();
        }
        else if (!this.droneAudio.isPlaying)
        {
            this.droneAudio.UnPause();
        }

        if (this.deployTimer > 0)
        {
            this.deployTimer -= Time.deltaTime;

            // t falls from 1 to 0 as the timer runs out, and it is clamped to 0 on the last step
            // so the circle lands exactly on full size.
            UpdateScale(this.deployTimer <= 0 ? 0 : this.deployTimer / DroneObject.DEPLOY_DURATION);
        }
    }

    private void UpdateScale(float t)
    {
        float scale = this.sightRadius * 75f;

        Vector3 vectorScale = this.sightRadiusGO.transform.localScale;
        // The diameter grows as (1 - t) times twice the scaled radius; a sight radius of 2 gives
        // 150 at t = 0.5 and 300 when done. Z keeps the zero set in Awake.
        vectorScale.x = vectorScale.y = scale * 2 * (1 - t);

        this.sightRadiusGO.transform.localScale = vectorScale;
    }
}
