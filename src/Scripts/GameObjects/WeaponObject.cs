/*
 * A base that acts as a selectable weapon. Awake caches its child icons and UI by name, which
 * InitWeaponData then fills from a WeaponData asset and WeaponController base stats. InitBase
 * registers the weapon with WeaponController, passing WeaponPressed as the press callback, and
 * declines until both BaseController and WeaponController are initialized. When the base is
 * destroyed the weapon unregisters and leaves destroyed-image canvases in its place.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class WeaponObject : BaseObject {
    
    private Texture2D weaponTopDestroyedTexture;
    private Texture2D weaponBottomDestroyedTexture;

    private int currentAmmo = 1;
    private float cooldown;
    
    private AudioClip fireSound;
    private AudioClip emptySound;
    
    private SpriteRenderer weaponImageTop;
    private SpriteRenderer weaponImageBottom;

    private Text ammoText;
    private Image ammoRegenRadialBar;
    private Image cooldownRadialBar;
    

    /// <summary>
    /// Setting through the property also refreshes the ammo label.
    /// </summary>
    public int CurrentAmmo {
        get { return this.currentAmmo; }
        set { 
            this.currentAmmo = value;
            this.ammoText.text = this.currentAmmo.ToString();
        } 
    }

    public float Cooldown {
        get { return this.cooldown; }
        set {
            this.cooldown = value;
        }
    }

    public AudioClip FireSound {
        get { return this.fireSound; }
        set { this.fireSound = value; }
    }
    public AudioClip EmptySound {
        get { return this.emptySound; }
        set { this.emptySound = value; }
    }

    public SpriteRenderer WeaponImageTop {
        get { return this.weaponImageTop;} 
    }

    public SpriteRenderer WeaponImageBottom {
        get { return this.weaponImageBottom; }
    }

    public Image AmmoRegenRadialBar {
        get { return this.ammoRegenRadialBar; }
    }

    public Text AmmoText {
        get { return this.ammoText; }
    }

    public Image CooldownRadialBar {
        get{ return this.cooldownRadialBar; }
    }

    private void Awake() {
        this.weaponImageTop = GameUtils.GetChildGameObject(this.gameObject, "WeaponIconTop",false).GetComponent<SpriteRenderer>();
        this.weaponImageBottom = GameUtils.GetChildGameObject(this.gameObject, "WeaponIconBottom",false).GetComponent<SpriteRenderer>();
        this.ammoText = GameUtils.GetChildGameObject(this.gameObject, "AmmoValue",false).GetComponent<Text>();
        this.ammoRegenRadialBar = GameUtils.GetChildGameObject(this.gameObject, "AmmoRegen",false).GetComponent<Image>();
        this.cooldownRadialBar = GameUtils.GetChildGameObject(this.gameObject, "CooldownRadialBar",false).GetComponent<Image>();
    }

    /// <summary>
    /// Returns false without registering while either controller is uninitialized; the base
    /// initialization runs only after registration.
    /// </summary>
    protected override bool InitBase() {
        // wait until base controller is initialized
        if (UnitySingleton<BaseController>.Instance.Initialized == false) {
            return false;
        }

        // wait for weapon controller to initialize
        if (UnitySingleton<WeaponController>.Instance.Initialized == false) {
            return false;
        }

        UnitySingleton<WeaponController>.Instance.RegisterWeapon(this.baseID, this.gameObject, this.WeaponPressed);
        
        base.InitBase();
        return true;
    }

    /// <summary>
    /// Needs Awake's cached children; sight radius, health and ammo come from base stats looked up
    /// by baseID, the rest from the asset.
    /// </summary>
    public void InitWeaponData(WeaponData weaponData) {
        this.weaponImageTop.sprite = weaponData.weaponImageTop;
        this.weaponImageBottom.sprite = weaponData.weaponImageBottom;
        this.weaponTopDestroyedTexture = weaponData.weaponTopDestroyedTexture;
        this.weaponBottomDestroyedTexture = weaponData.weaponBottomDestroyedTexture;
        this.SightRadius = UnitySingleton<WeaponController>.Instance.GetWeaponBaseStat(this.baseID, GameUtils.EWeaponUpgrade.VISIBILITY_RADIUS);
        float baseHealth = UnitySingleton<WeaponController>.Instance.GetWeaponBaseStat(this.baseID, GameUtils.EWeaponUpgrade.HEALTH);
        // A fresh weapon starts at full health.
        this.MaxHealth = baseHealth;
        this.health = baseHealth;
        // Sets the field directly, so the ammo label is not refreshed here; the stat is truncated
        // to an integer, e.g. 3.9 gives 3.
        this.currentAmmo = (int)UnitySingleton<WeaponController>.Instance.GetWeaponBaseStat(this.baseID, GameUtils.EWeaponUpgrade.RELOAD);
        this.cooldown = weaponData.cooldown;
        this.fireSound = weaponData.fireSound;
        this.emptySound = weaponData.emptySound;

        this.baseName = GameUtils.GetChildGameObject(this.gameObject, "BaseName", false).GetComponent<Text>();
        this.baseName.text = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(weaponData.baseNameID);
    }

    /// <summary>
    /// Presses on a destroyed weapon are ignored.
    /// </summary>
    private void WeaponPressed() {
        if (this.isDead) return;
        UnitySingleton<WeaponController>.Instance.SelectWeapon(baseID);
    }
    
	/// <summary>
	/// Unregisters after the base handles the destruction, then places a destroyed canvas under the
	/// Bases object with the top icon's rotation.
	/// </summary>
	protected override void BaseDestroyed(float value){
        base.BaseDestroyed(value);
        UnitySingleton<WeaponController>.Instance.UnregisterWeapon(baseID);

        GameObject destroyedWeaponObjectTop = (GameObject)GameObject.Instantiate(Resources.Load("BaseDestroyedCanvas"), this.transform.position, this.weaponImageTop.transform.rotation,  GameObject.Find("Bases").transform);
        foreach (RawImage image in destroyedWeaponObjectTop.GetComponentsInChildren<RawImage>()) {
            image.texture = this.weaponTopDestroyedTexture;
        }

        // The bottom canvas is made only when a bottom texture exists, and stays unrotated.
        if (this.weaponBottomDestroyedTexture)
        {
            GameObject destroyedWeaponObjectBottom = (GameObject)GameObject.Instantiate(Resources.Load("BaseDestroyedCanvas"), this.transform.position, Quaternion.identity, GameObject.Find("Bases").transform);
            foreach (RawImage image in destroyedWeaponObjectBottom.GetComponentsInChildren<RawImage>())
            {
                image.texture = this.weaponBottomDestroyedTexture;
            }
        }
	}

    /// <summary>
    /// Shows or hides the canvas, both icons and the sight-radius child together.
    /// </summary>
    public void SetVisibility(bool isVisible) {
        GameUtils.GetChildGameObject(gameObject, "WeaponCanvas", true).gameObject.SetActive(isVisible);
        GameUtils.GetChildGameObject(gameObject, "WeaponIconTop", true).gameObject.SetActive(isVisible);
        GameUtils.GetChildGameObject(gameObject, "WeaponIconBottom", true).gameObject.SetActive(isVisible);
        GameUtils.GetChildGameObject(gameObject, "SightRadius", true).gameObject.SetActive(isVisible);
    }
}
