using UnityEngine;
using System.Collections.Generic;

public class MovingEnemyObject : MovingObject {

    private EnemyData enemyData;
    private List<PathNode> path;
    private GameObject targetBase;
    private bool isDead = false;

    public EnemyData EnemyData {
        get { return this.enemyData; }
    }

    public List<PathNode> Path {
        get { return this.path; }
        set { this.path = value; }
    }

    public GameObject TargetBase {
        get { return this.targetBase; }
        set { this.targetBase = value; }
    }

    public bool IsDead {
        get { return this.isDead; }
    }

    public void InitEnemy(EnemyData enemyData, GameUtils.EGameDifficulty difficulty, EnemyController.EEnemyRank enemyRank, bool isFromWave) {
        this.enemyData = enemyData; // TODO(issue 4)
    }

    public void InitPath() {
        // TODO(issue 4)
    }

    public PathNode GetNextPathNode() {
        return null; // TODO(issue 4)
    }

    public void ReceiveDamage(float damage, bool isClose) {
        // TODO(issue 4)
    }

    public void Heal(float amount) {
        // TODO(issue 4)
    }

    public void CleanUp() {
        // TODO(issue 4)
    }
}
