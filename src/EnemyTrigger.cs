/*
 * On player entry, provokes creatorPlace's small enemies or, for any other type, its big enemy.
 */
using UnityEngine;

public class EnemyTrigger : MonoBehaviour 
{
	public EnemyCreatorPlace creatorPlace;

	public Constants.EnemyTriggerType type;

	void Start () 
	{
		
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag ("Player")) 
		{
			if(type == Constants.EnemyTriggerType.kEnemyTriggerSmall)
			{
				creatorPlace.ProvokeSmallEnemies();
			}
			else 
			{
				creatorPlace.ProvokeBigEnemy();
			}

			// Disabling the sphere collider stops later entries from firing again.
			GetComponent<SphereCollider>().enabled=false;
		}
	}
}
