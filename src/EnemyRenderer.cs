/*
 * Drives an enemy's parent from visibility: hidden means try to remove, else disable; visible
 * means enable.
 */
using UnityEngine;

public class EnemyRenderer : MonoBehaviour 
{
	public Enemy parent;

	void OnBecameInvisible ()
	{
		if (!parent)
		{
			return;
		}

		bool freed = parent.Remove ();

		if (freed == false) 
		{
			parent.EnableComponents(false);
		}
	
	}

	void OnBecameVisible ()
	{
		if(parent)
		{
			parent.EnableComponents(true);
		}
	}
}
