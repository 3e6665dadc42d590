/*
 * Holds an enemy's score, maximum health, power and speed, set in the editor and exposed
 * read-only; health, power and speed default to 1.
 */
using UnityEngine;

[System.Serializable]
public class EnemyAttributes 
{
	#region Exposed in Editor
	[SerializeField]
    private int score;
    [SerializeField]
    private float health = 1;
	[SerializeField]
	private float power = 1;
	[SerializeField]
	private float speed = 1;
	#endregion
	
	public float HealthMax  { get { return this.health; } }
	public float Power 		{ get { return this.power; } }
	public float Speed 		{ get { return this.speed; } }
    public int Score        { get { return this.score; } }
}
