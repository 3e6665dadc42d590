using UnityEngine;
using UnityEngine.UI;

public class BaseObject : SightRadiusObject {

    protected GameUtils.BaseID baseID;
    protected float health;
    protected bool isDead = false;
    protected Text baseName;

    private float maxHealth;
    private PathNode node;
    private bool initialized = false;

    public GameUtils.BaseID BaseID {
        get { return this.baseID; }
        set { this.baseID = value; }
    }

    public float Health {
        get { return this.health; }
    }

    public float MaxHealth {
        get { return this.maxHealth; }
        set { this.maxHealth = value; }
    }

    public PathNode Node {
        get { return this.node; }
        set { this.node = value; }
    }

    /// <summary>
    /// False until the base is initialized, and once it is destroyed.
    /// </summary>
    public virtual bool Update() {
        if (!this.initialized) {
            this.initialized = this.InitBase();
        }
        return this.initialized && !this.isDead;
    }

    protected virtual bool InitBase() {
        UnitySingleton<BaseController>.Instance.Bases.Add(this.baseID, this.gameObject);
        return true;
    }

    /// <summary>
    /// An enemy reached the base.
    /// </summary>
    public void ReceiveDamage(float damage) {
        if (this.isDead) return;

        this.health -= damage;
        if (this.health <= 0.0f) {
            this.health = 0.0f;
            this.BaseDestroyed(damage);
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The repair consumable gives health back, up to the base's most.
    /// </summary>
    public void Repair(float amount) {
        this.health = Mathf.Min(this.health + amount, this.maxHealth);
        UnitySingleton<WaveController>.Instance.ShowFlyingText(FlyingTextObject.EFlyingTextType.Heal, "+" + Mathf.RoundToInt(amount), this.transform.position, FlyingTextObject.EFlyingTextDirection.Up);
    }

    /// <summary>
    /// The enemies heading for the base turn to another one.
    /// </summary>
    protected virtual void BaseDestroyed(float value) {
        this.isDead = true;
        UnitySingleton<PathFindingController>.Instance.RemoveEndNode(this.node);
        UnitySingleton<BaseController>.Instance.RemoveBase(this.baseID);
        if (UnitySingleton<BaseController>.Instance.Bases.Count > 0) {
            UnitySingleton<EnemyController>.Instance.RefreshEnemiesDestination(this.gameObject);
        }
    }
}
