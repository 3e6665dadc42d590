using UnityEngine;
using UnityEngine.UI;

public class BaseObject : SightRadiusObject {

    protected GameUtils.BaseID baseID;
    protected float health;
    protected bool isDead = false;
    protected Text baseName;

    private float maxHealth;
    private PathNode node;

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

    public virtual bool Update() {
        return true; // TODO(issue 4)
    }

    protected virtual bool InitBase() {
        return true; // TODO(issue 4)
    }

    protected virtual void BaseDestroyed(float value) {
        // TODO(issue 4)
    }
}
