/*
 * Switches on all small enemies at start; ProvokeSmallEnemies and ProvokeBigEnemy hand a group to
 * physics and call Provoked(false).
 */
using UnityEngine;

public class EnemyCreatorPlace : MonoBehaviour 
{
	public  Enemy[] smallEnemies;
	public Enemy bigEnemy;
	
	void Start () 
	{
		for (int i = 0; i < smallEnemies.Length; i++) 
		{
			smallEnemies[i].gameObject.SetActive(true);
		}
	}

	public void ProvokeSmallEnemies ()
	{
		for (int i = 0; i < smallEnemies.Length; i++) 
		{
			// Non-kinematic lets the rigidbody react to gravity and forces.
			smallEnemies[i].GetComponent<Rigidbody>().isKinematic=false;
			smallEnemies[i].Provoked(false);
		}
	}
	public void ProvokeBigEnemy()
	{
		bigEnemy.GetComponent<Rigidbody>().isKinematic=false;
		bigEnemy.Provoked(false);
	}

}
